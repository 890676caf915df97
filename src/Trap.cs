namespace TrapHub.Core;

/// <summary>
/// Positional record: equality compares all twelve fields; change state through with-expressions.
/// </summary>
public sealed record Trap(long Id, int TypeId, int RoomId, int Floor, Spot Position, TrapState State, int PreyId, int BaitId,
    int StoreCount, int Durability, int MaxDurability, bool IsTakeQueued);

/// <summary>What the game's HUD shows for a placed trap.</summary>
public enum TrapState { Armed, Prey, NoBait, Halted }
