// Stand-in for the Il2Cpp interop: the game's object pointers and its generic collections, here
// plain .NET ones.
namespace Il2CppInterop.Runtime
{
    /// <summary>A game object; its pointer tells one instance from another.</summary>
    public abstract class Il2CppObjectBase
    {
        private static nint _next;
        public nint Pointer { get; } = ++_next;
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T>
    {
        public List() { }
        public List(System.Collections.Generic.IEnumerable<T> items) : base(items) { }
    }

    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> where TKey : notnull;
}
