namespace TrapHub.Core
{
	public abstract record TrapRead
	{
		/// <summary>
		/// Private constructor keeps the three nested records as the only cases.
		/// </summary>
		private TrapRead() { }

		public sealed record NotReady(string Reason, bool IsStillLoading = false) : TrapRead;
		public sealed record NoGame : TrapRead;
		public sealed record Ready(TrapWorld World) : TrapRead;
	}

	/// <summary>The game as the core sees it: a read of the traps, and the three actions.</summary>
	public interface ITrapGame
	{
		TrapRead Read();
		bool SetBait(long trapId, long instanceId, int itemId);
		bool Take(long trapId, bool fromStore);
		bool Dismantle(long trapId);
		int FloorCost(int fromFloor, int toFloor);
	}
}
