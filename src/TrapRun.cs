/*
 * Runs the player's trap actions (rebait, auto rebait, take, check and dismantle) against one read
 * of the game. Every public action goes through WithWorld, which turns a not-ready or missing game
 * into an outcome and otherwise hands the snapshot to the action. WithTrap narrows that snapshot
 * to one trap id and its catalog type. Bulk rebaiting is all done by RebaitWhere, which walks
 * traps in FloorFirst order and passes one shared reserved map to BaitPick.For for the whole pass.
 * Auto keeps its back-off in a retryAt map that the caller owns and keeps between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrapHub.Core;

public static class TrapRun
{
    /// <summary>
    /// Every trap is wanted here, but RebaitWhere still skips traps of unknown type and traps
    /// BaitPick.CanBait rejects.
    /// </summary>
    public static TrapOutcome RebaitAll(ITrapGame game, PresetBook book) =>
        WithWorld(game, world => RebaitWhere(game, book, world, _ => true));

    public static TrapOutcome Auto(ITrapGame game, PresetBook book, float now, IDictionary<long, float> retryAt) =>
        WithWorld(game, world => Auto(game, world, book, now, retryAt));

    /// Rebait only traps whose save has outstanding Auto settings, and back
    /// off per trap after a refusal so a full day doesn't replay every second.
    public static TrapOutcome Auto(ITrapGame game, TrapWorld world, PresetBook book, float now, IDictionary<long, float> retryAt) =>
        RebaitWhere(
            game,
            book,
            world,
            trap =>
            {
                // A trap with no preset counts as Off.
                var mode = book.PresetFor(world.SaveKey, trap)?.Auto ?? AutoRebait.Off;
                // Nearby fires only on the player's current floor: with the player on floor 2, a
                // Nearby trap on floor 3 is skipped.
                var auto = mode is AutoRebait.Always
                    || (mode is AutoRebait.Nearby && trap.Floor == world.PlayerFloor);
                // A trap with no retry entry passes; with an entry of 130 and now at 100 it waits
                // until now reaches 130.
                return auto && (!retryAt.TryGetValue(trap.Id, out var at) || now >= at);
            },
            onRefused: failed => retryAt[failed] = now + 60f);

    /// Cheap gate for the once-a-second poll: is there anything a
    /// rebait could do at all?
    public static bool HasAuto(PresetBook book)
    {
        // Only the presets are checked, not the traps or the stock, so true means a rebait might
        // do something, not that it will.
        for (var index = 0; index < book.Presets.Count; index++)
            if (book.Presets[index].Auto != AutoRebait.Off)
                return true;
        return false;
    }

    public static TrapOutcome Rebait(ITrapGame game, PresetBook book, long trapId) =>
        WithTrap(game, trapId, (world, trap, type) =>
        {
            // The checks run in this order, so a trap that is already baited reports AlreadyBaited
            // even if it has no preset.
            if (trap.BaitId != 0)
                return new TrapOutcome.AlreadyBaited(type.Name);
            if (!BaitPick.CanBait(trap, type))
                return new TrapOutcome.CantBait(type.Name);
            var preset = book.PresetFor(world.SaveKey, trap);
            if (preset is null)
                return new TrapOutcome.NoPreset(type.Name);
            // A fresh empty reserved map is enough, because only one trap is baited.
            var choice = BaitPick.For(type, preset, book.Allowed, world.Stock, world.Catalog, new Dictionary<long, int>());
            if (choice is null)
                return new TrapOutcome.NoBaitLeft(type.Name, preset.Name);
            return game.SetBait(trap.Id, choice.InstanceId, choice.ItemId)
                ? new TrapOutcome.BaitedOne(type.Name, world.Catalog.ItemName(choice.ItemId))
                : new TrapOutcome.Refused(type.Name);
        });

    public static TrapOutcome TakeAll(ITrapGame game, int? onlyFloor) =>
        WithWorld(game, world =>
        {
            // Plan picks and orders the traps to take, using the game's FloorCost; a null
            // onlyFloor means every floor.
            var rows = TakeAllRoute.Plan(
                world.Traps,
                world.PlayerFloor,
                world.PlayerPosition,
                game.FloorCost,
                onlyFloor);
            // With nothing to take, it still counts traps already queued for taking, so the
            // message can tell queued traps apart from having none at all.
            if (rows.Count is 0)
                return new TrapOutcome.NothingToTake(
                    world.Traps.Count(trap => trap.IsTakeQueued && (onlyFloor is null || trap.Floor == onlyFloor)));
            // ToList runs Take exactly once per planned row before the counts below; the last
            // number counts the rows the game refused.
            var taken = rows.Where(trap => game.Take(trap.Id, HasStore(world, trap))).ToList();
            return new TrapOutcome.Taking(taken.Count, taken.Select(trap => trap.Floor).Distinct().Count(), rows.Count - taken.Count);
        });

    /// Take everything, then rebait what was emptied. The verbs also
    /// run one at a time for the buttons that do only one of them.
    public static TrapOutcome CheckAll(ITrapGame game, PresetBook book, int? onlyFloor, bool isRefill = true)
    {
        var took = TakeAll(game, onlyFloor);
        // NothingToTake and Taking both go on to rebait; only a missing or unready game stops
        // here.
        if (took is TrapOutcome.NoGame or TrapOutcome.NotReady)
            return took;
        // The game is read again rather than reusing the take's snapshot.
        var baited = WithWorld(game, world => RebaitWhere(
            game, book, world, trap => CheckPlan.IsBaitWanted(trap, onlyFloor, isRefill)));
        return new TrapOutcome.Checked(took, baited);
    }

    /// <summary>
    /// A trap with no catch reports 1 if it is already queued and 0 otherwise.
    /// </summary>
    public static TrapOutcome Take(ITrapGame game, long trapId) =>
        WithTrap(game, trapId, (_, trap, type) =>
            !TakeAllRoute.HasCatch(trap)
                ? new TrapOutcome.NothingToTake(trap.IsTakeQueued ? 1 : 0)
                : game.Take(trap.Id, type.HasStore)
                    ? new TrapOutcome.Taking(1, 1, 0)
                    : new TrapOutcome.Refused(type.Name));

    /// <summary>
    /// No state checks are made here; the game alone decides whether the dismantle goes ahead.
    /// </summary>
    public static TrapOutcome Dismantle(ITrapGame game, long trapId) =>
        WithTrap(game, trapId, (_, trap, type) =>
            game.Dismantle(trap.Id)
                ? new TrapOutcome.Dismantling(type.Name)
                : new TrapOutcome.Refused(type.Name));

    // The whole of the rebait logic: one chance per bait, taken in
    // floor order so the player's floor wins any contention
    private static TrapOutcome RebaitWhere(ITrapGame game, PresetBook book, TrapWorld world, Func<Trap, bool> isWanted, Action<long>? onRefused = null)
    {
        var reserved = new Dictionary<long, int>();
        int done = 0, empty = 0, failed = 0;
        // Traps on the player's floor come first, so they get the first pick of the shared stock
        // through reserved.
        foreach (var trap in FloorFirst(world))
        {
            // isWanted runs last, so Auto's retry test only sees traps of a known type that can be
            // baited.
            if (!world.Catalog.Types.TryGetValue(trap.TypeId, out var type) || !BaitPick.CanBait(trap, type) || !isWanted(trap))
                continue;
            var preset = book.PresetFor(world.SaveKey, trap);
            // A trap with no preset is counted as empty, the same as one with no bait left, and it
            // also triggers onRefused.
            var choice = preset is null ? null : BaitPick.For(type, preset, book.Allowed, world.Stock, world.Catalog, reserved);
            if (choice is null)
            {
                empty++;
                onRefused?.Invoke(trap.Id);
            }
            else if (game.SetBait(trap.Id, choice.InstanceId, choice.ItemId))
                done++;
            else
            {
                failed++;
                onRefused?.Invoke(trap.Id);
            }
        }
        // All three counts at zero means no trap was even eligible.
        return done + empty + failed is 0 ? new TrapOutcome.NothingToBait() : new TrapOutcome.Baited(done, empty, failed);
    }

    /// <summary>
    /// With the player on floor 2 and traps on floors 1, 2 and 3, the order is floor 2, then 1,
    /// then 3, with ties broken by id.
    /// </summary>
    public static IEnumerable<Trap> FloorFirst(TrapWorld world) =>
        world.Traps.OrderBy(trap => trap.Floor == world.PlayerFloor ? 0 : 1).ThenBy(trap => trap.Floor).ThenBy(trap => trap.Id);

    private static bool HasStore(TrapWorld world, Trap trap) =>
        world.Catalog.Types.TryGetValue(trap.TypeId, out var type) && type.HasStore;

    /// <summary>
    /// An unknown read variant throws rather than producing an outcome.
    /// </summary>
    private static TrapOutcome WithWorld(ITrapGame game, Func<TrapWorld, TrapOutcome> press) => game.Read() switch
    {
        TrapRead.Ready ready => press(ready.World),
        TrapRead.NotReady notReady => new TrapOutcome.NotReady(notReady.Reason),
        TrapRead.NoGame => new TrapOutcome.NoGame(),
        _ => throw new InvalidOperationException("unknown trap read"),
    };

    /// <summary>
    /// Gone covers both a trap id that isn't found and a trap whose type is missing from the
    /// catalog.
    /// </summary>
    private static TrapOutcome WithTrap(ITrapGame game, long trapId, Func<TrapWorld, Trap, TrapType, TrapOutcome> press) =>
        WithWorld(game, world =>
            world.Traps.FirstOrDefault(found => found.Id == trapId) is { } trap
            && world.Catalog.Types.TryGetValue(trap.TypeId, out var type)
                ? press(world, trap, type)
                : new TrapOutcome.Gone());
}
