using System;
using System.Collections.Generic;
using System.Linq;

namespace TrapHub.Core;

/// <summary>The run of a CHECK or a rebait: what it collects, what it sets, what it leaves alone.</summary>
public sealed record CheckPlan(
    IReadOnlyList<Trap> Take,                           // collected, in route order
    IReadOnlyList<(Trap Trap, BaitChoice? Bait)> Bait,  // visited in order
    IReadOnlyList<(Trap Trap, CheckSkip Why)> Skipped)  // a named reason, kept as a data to be shown
{
    /// <summary>What a CHECK or a rebait would do in these conditions.</summary>
    public static CheckPlan For(TrapWorld world, PresetBook book, Func<int, int, int> floorCost, int? onlyFloor, bool isRefill)
    {
        IReadOnlyList<Trap> take = TakeAllRoute.Plan(world.Traps, world.PlayerFloor, world.PlayerPosition, floorCost, onlyFloor);
        // Without refill only traps holding no prey (PreyId of 0 or less) get bait; a refill also
        // tops up traps that hold prey.
        IReadOnlyDictionary<long, BaitChoice?> next = TrapView.NextBait(world, book, trap => IsBaitWanted(trap, onlyFloor, isRefill));
        List<(Trap, BaitChoice?)> order = InOrder(world, next);
        var skipped = new List<(Trap, CheckSkip)>();
        foreach (Trap trap in TrapRun.FloorFirst(world)) {
            // A trap whose type is missing from the catalog is never reported as skipped.
            if (!world.Catalog.Types.TryGetValue(trap.TypeId, out TrapType? type)) {
                continue;
            }

            // Only traps the filter wanted are in next; a null pick means the trap was wanted but
            // no bait was found for it.
            if (next.TryGetValue(trap.Id, out BaitChoice? pick)) {
                if (pick is null) {
                    skipped.Add((trap, CheckSkip.NoBait));
                }
            } else if (isRefill && IsBreaking(trap, type) && take.Contains(trap)) {
                skipped.Add((trap, CheckSkip.Breaks));
            }
        }

        return new CheckPlan(take, order, skipped);
    }

    /// <summary>What REBAIT would fill, for every trap.</summary>
    public static IReadOnlyList<(Trap, BaitChoice?)> RebaitAll(TrapWorld world, PresetBook book)
        => InOrder(world, TrapView.NextBait(world, book, null));

    /// <summary>Whether a trap is on the asked floor and wants bait for this kind of run.</summary>
    public static bool IsBaitWanted(Trap trap, int? onlyFloor, bool isRefill)
        => (onlyFloor is null || trap.Floor == onlyFloor) && (isRefill || trap.PreyId <= 0);

    /// <summary>Every trap the run goes to, each once.</summary>
    public IEnumerable<Trap> Touched()
        => Take.Concat(Bait.Where(pair => pair.Bait is not null).Select(pair => pair.Trap))
               .GroupBy(trap => trap.Id)
               .Select(group => group.First());

    /// <summary>
    /// Keeps the FloorFirst order and drops traps missing from next; traps with a null pick stay in
    /// the list.
    /// </summary>
    private static List<(Trap, BaitChoice?)> InOrder(TrapWorld world, IReadOnlyDictionary<long, BaitChoice?> next)
        => TrapRun.FloorFirst(world)
               .Where(trap => next.ContainsKey(trap.Id))
               .Select(trap => (trap, next[trap.Id]))
               .ToList();

    /// <summary>Collecting from it would wear it out.</summary>
    private static bool IsBreaking(Trap trap, TrapType type)
        => !type.HasStore && type.AcceptedBait.Count > 0 && trap.PreyId > 0
           && trap.BaitId == 0 && trap.Durability - type.CatchCost <= 0;
}

/// <summary>Why a check leaves a trap alone.</summary>
public enum CheckSkip { NoBait, Breaks }
