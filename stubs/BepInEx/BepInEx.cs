// Stand-in for BepInEx 6 (IL2CPP loader): only the members the plug-in calls. The host program
// (example/) sets the folders, fills the chainloader and calls Load, as BepInEx would.
using System.ComponentModel;
using System.Globalization;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public static class Paths
    {
        public static string BepInExRootPath { get; set; } = "BepInEx";
        public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
        public static string GameRootPath => Path.GetDirectoryName(Path.GetFullPath(BepInExRootPath))!;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin(string guid, string name, string version) : Attribute
    {
        /// <summary>
        /// The version argument is kept nowhere in this stub, whereas BepInEx stores it as the
        /// plug-in's Version.
        /// </summary>
        public string GUID { get; } = guid;
        public string Name { get; } = name;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        /// <summary>
        /// Both constructors discard their arguments in this stub, unlike BepInEx, which keeps the
        /// dependency's GUID, flags and version range.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags = DependencyFlags.HardDependency) { }
        public BepInDependency(string guid, string versionRange) { }
    }

    public sealed record PluginInfo(string Guid, string Name);
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource(string sourceName)
    {
        public string SourceName { get; } = sourceName;

        /// <summary>Every line logged, for the host to show.</summary>
        public static event Action<string>? Logged;

        public void LogInfo(object data) => Logged?.Invoke($"[Info   :{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// The description text and tags are dropped in this stub, while BepInEx keeps them as
    /// Description and Tags.
    /// </summary>
    public sealed class ConfigDescription(string description, AcceptableValueBase? acceptableValues = null, params object[] tags)
    {
        public AcceptableValueBase? AcceptableValues { get; } = acceptableValues;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    /// <summary>A value outside the list becomes the list's first value.</summary>
    public sealed class AcceptableValueList<T>(params T[] acceptableValues) : AcceptableValueBase where T : IEquatable<T>
    {
        public T[] AcceptableValues { get; } = acceptableValues;
        public override object Clamp(object value) => AcceptableValues.Contains((T)value) ? value : AcceptableValues[0]!;
    }

    public abstract class ConfigEntryBase(ConfigFile file, string section, string key, ConfigDescription description)
    {
        public string Section { get; } = section;
        public string Key { get; } = key;
        public ConfigDescription Description { get; } = description;
        public abstract object BoxedValue { get; set; }
        public event EventHandler? SettingChanged;

        public void SetSerializedValue(string text)
        {
            var type = BoxedValue.GetType();
            BoxedValue = type.IsEnum ? Enum.Parse(type, text, true) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text)!;
        }

        public string GetSerializedValue() => Convert.ToString(BoxedValue, CultureInfo.InvariantCulture) ?? "";

        protected void OnChanged()
        {
            file.Save();
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class ConfigEntry<T>(ConfigFile file, string section, string key, T value, ConfigDescription description)
        : ConfigEntryBase(file, section, key, description)
    {
        private T _value = value;

        public T Value
        {
            get => _value;
            set
            {
                value = Description.AcceptableValues is { } list ? (T)list.Clamp(value!) : value;
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                OnChanged();
            }
        }

        public override object BoxedValue { get => _value!; set => Value = (T)value; }
    }

    /// <summary>Entries kept as "[Section]" and "Key = value" lines; values already in the file win over defaults.</summary>
    public sealed class ConfigFile(string path)
    {
        private readonly Dictionary<(string, string), ConfigEntryBase> _entries = [];
        private readonly Dictionary<(string, string), string> _read = Read(path);

        public ConfigEntryBase this[string section, string key] => _entries[(section, key)];

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription? description)
        {
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description ?? new ConfigDescription(""));
            // Binding a section and key a second time replaces the entry here, whereas BepInEx
            // returns the entry already bound.
            _entries[(section, key)] = entry;
            if (_read.TryGetValue((section, key), out var text))
                try { entry.SetSerializedValue(text); } catch (Exception) { }
            Save();
            return entry;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            // Only "[Section]" headers and "Key = value" lines are written in this stub, whereas
            // BepInEx also writes each entry's description and type as comment lines.
            File.WriteAllLines(path, _entries.Values.GroupBy(entry => entry.Section).SelectMany(section =>
                section.Select(entry => $"{entry.Key} = {entry.GetSerializedValue()}").Prepend($"[{section.Key}]")));
        }

        private static Dictionary<(string, string), string> Read(string path)
        {
            var values = new Dictionary<(string, string), string>();
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
                if (line.StartsWith('['))
                    section = line.Trim('[', ']', ' ');
                else if (line.Split('=', 2) is [var key, var value])
                    values[(section, key.Trim())] = value.Trim();
            return values;
        }
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin()
        {
            var info = GetType().GetCustomAttributes(typeof(BepInPlugin), false).Cast<BepInPlugin>().Single();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
            Log = new ManualLogSource(info.Name);
        }

        public ConfigFile Config { get; }
        public ManualLogSource Log { get; }

        public abstract void Load();

        /// <summary>Makes the behaviour, which the player loop then updates every frame.</summary>
        public T AddComponent<T>() where T : UnityEngine.MonoBehaviour, new() => new();
    }

    public sealed class IL2CPPChainloader
    {
        public static IL2CPPChainloader Instance { get; } = new();
        public Dictionary<string, PluginInfo> Plugins { get; } = [];
    }
}
