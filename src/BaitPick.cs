/*
 * Chooses which bait stack goes into a trap. For first narrows the stock by the preset's source.
 * It then tries the preset's steps in order. If none fits and the preset allows it, it falls back
 * to the most plentiful Universal bait. Every count goes through Free, so units already held in
 * the shared reserved map are not offered again. Each pick adds one unit to that map, so later
 * calls that get the same dictionary see less stock.
 */
using System.Collections.Generic;
using System.Linq;

namespace TrapHub.Core;

public static class BaitPick
{
    /// <summary>
    /// A trap can be baited only if it has no store, holds no bait and accepts some bait. If it
    /// holds prey, its durability must also stay above zero after paying CatchCost. Example:
    /// Durability 3 and CatchCost 3 leave 0, so the trap is not baited.
    /// </summary>
    public static bool CanBait(Trap trap, TrapType type)
    {
        return !type.HasStore
            && trap.BaitId == 0
            && type.AcceptedBait.Count > 0
            && (trap.PreyId <= 0 || trap.Durability - type.CatchCost > 0);
    }

    public static BaitChoice? For(TrapType type, BaitPreset preset, IReadOnlySet<int> allowed, IReadOnlyList<BaitUnit> stock, TrapCatalog catalog, IDictionary<long, int> reserved)
    {
        // With BagThenHome, units kept at home count too; any other source keeps only units in the
        // bag.
        List<BaitUnit> inScope = stock
            .Where(unit => preset.Source == BaitSource.BagThenHome || unit.IsInBag)
            .ToList();
        BaitChoice? choice = FromSteps(type, preset, allowed, inScope, reserved)
            ?? (preset.LastResort ? LastResort(type, allowed, inScope, catalog, reserved) : null);
        if (choice != null)
        {
            // Reserves one unit of the chosen stack, so a later call that shares this dictionary
            // cannot hand the same unit out again.
            reserved[choice.InstanceId] = Reserved(reserved, choice.InstanceId) + 1;
        }

        return choice;
    }

    /// <summary>
    /// Adds up the free units across all stacks of the item. Example: stacks of 5 and 3 with 2
    /// reserved on the first give 3 + 3 = 6.
    /// </summary>
    public static int Available(int itemId, IEnumerable<BaitUnit> inScope, IDictionary<long, int> reserved)
    {
        return inScope
            .Where(unit => unit.ItemId == itemId)
            .Sum(unit => Free(unit, reserved));
    }

    private static BaitChoice? FromSteps(TrapType type, BaitPreset preset, IReadOnlySet<int> allowed, IReadOnlyList<BaitUnit> inScope, IDictionary<long, int> reserved)
    {
        for (int step = 0; step < preset.Steps.Count; step++)
        {
            int itemId = preset.Steps[step].ItemId;
            // The check is strict, so KeepAtLeast units always stay behind. With KeepAtLeast 2, 3
            // available is enough, but 2 is not.
            if (allowed.Contains(itemId)
                && type.AcceptedBait.Contains(itemId)
                && Available(itemId, inScope, reserved) > preset.Steps[step].KeepAtLeast)
            {
                return new BaitChoice(itemId, Stack(itemId, inScope, preset.SpoilFirst, reserved), step);
            }
        }

        return null;
    }

    /// <summary>
    /// Looks only at allowed, accepted items that the catalog lists as Universal and that have free
    /// units. It takes the item with the most free units, and on a tie the lowest item id. The
    /// stack is always chosen spoil-first.
    /// </summary>
    private static BaitChoice? LastResort(TrapType type, IReadOnlySet<int> allowed, IReadOnlyList<BaitUnit> inScope, TrapCatalog catalog, IDictionary<long, int> reserved)
    {
        (int ItemId, int Count) best = inScope
            .Select(unit => unit.ItemId)
            .Distinct()
            .Where(itemId => allowed.Contains(itemId)
                && type.AcceptedBait.Contains(itemId)
                && catalog.Baits.TryGetValue(itemId, out BaitItem? bait)
                && bait.Kind == BaitKind.Universal)
            .Select(itemId => (ItemId: itemId, Count: Available(itemId, inScope, reserved)))
            .Where(item => item.Count > 0)
            .OrderByDescending(item => item.Count)
            .ThenBy(item => item.ItemId)
            .FirstOrDefault();
        // On an empty sequence, FirstOrDefault gives (0, 0), so a count of zero means nothing
        // qualified.
        if (best.Count <= 0)
        {
            return null;
        }

        return new BaitChoice(best.ItemId, Stack(best.ItemId, inScope, true, reserved), BaitChoice.LastResortStep);
    }

    /// <summary>
    /// Bag stacks come before home stacks. Then, with spoilFirst, stacks with the fewest HoursLeft
    /// come first; otherwise the most come first. A null HoursLeft counts as int.MaxValue. The
    /// lowest InstanceId breaks any remaining tie.
    /// </summary>
    private static long Stack(int itemId, IEnumerable<BaitUnit> inScope, bool spoilFirst, IDictionary<long, int> reserved)
    {
        IOrderedEnumerable<BaitUnit> bagFirst = inScope
            .Where(unit => unit.ItemId == itemId && Free(unit, reserved) > 0)
            .OrderByDescending(unit => unit.IsInBag);
        IOrderedEnumerable<BaitUnit> byFreshness = spoilFirst
            ? bagFirst.ThenBy(unit => unit.HoursLeft ?? int.MaxValue)
            : bagFirst.ThenByDescending(unit => unit.HoursLeft ?? int.MaxValue);
        return byFreshness
            .ThenBy(unit => unit.InstanceId)
            .First()
            .InstanceId;
    }

    private static int Free(BaitUnit unit, IDictionary<long, int> reserved)
    {
        return unit.Count - Reserved(reserved, unit.InstanceId);
    }

    private static int Reserved(IDictionary<long, int> reserved, long instanceId)
    {
        return reserved.TryGetValue(instanceId, out int count) ? count : 0;
    }
}
