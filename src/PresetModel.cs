using System.Collections.Generic;

namespace TrapHub.Core;

/// <summary>One preset step: an item id and how many of it a trap keeps at least.</summary>
public sealed record BaitStep(int ItemId, int KeepAtLeast);

/// <summary>
/// One bait preset: what a trap should hold. Pure data — an id and name, the ordered steps, and
/// the options for stocking the trap.
/// </summary>
public sealed record BaitPreset(
    string Id,
    string Name,
    IReadOnlyList<BaitStep> Steps,
    bool LastResort,
    BaitSource Source,
    bool SpoilFirst,
    AutoRebait Auto);

/// <summary>Where a preset takes bait from: the bag only, or the bag, then home storage.</summary>
public enum BaitSource { Bag, BagThenHome }

/// <summary>When a preset baits empty traps by itself: never, on the player's floor, or always.</summary>
public enum AutoRebait { Off, Nearby, Always }
