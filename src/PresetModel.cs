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
