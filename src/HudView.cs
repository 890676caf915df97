/*
 * Builds the one JSON line the HUD reads back for a world that is ready. It plans a check or
 * rebait with CheckPlan.For over all floors, then writes each trap whose type the catalog knows,
 * grouped take, bait, refill and fill lists, run counts and the first few skipped traps. The
 * plan's bait choices, keyed by trap id, also give each trap its "next" field. The writer fills a
 * memory stream, which is decoded as UTF-8 once the writer is disposed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace TrapHub.Core;

/// <summary>The answer the HUD reads back: one JSON line.</summary>
public static class HudView
{
    /// <summary>Named traps per group before the rest collapse into a count.</summary>
    public const int NamedSkips = 3;

    /// <summary>The answer with no world behind it yet.</summary>
    public static string NotReady() => "{\"ready\":false}";

    /// <summary>
    /// A null floor plans for every floor, and isRebait is passed as isRefill, so a rebait also
    /// plans bait for traps that already hold prey.
    /// </summary>
    public static string Ready(TrapWorld world, PresetBook book, Func<int, int, int> floorCost, bool isRebait, string checkKey)
    {
        CheckPlan run = CheckPlan.For(world, book, floorCost, null, isRebait);
        // A null value means the trap wanted bait but got no choice; a trap missing from this map
        // gets no "next" field at all.
        var next = run.Bait.ToDictionary(pair => pair.Trap.Id, pair => pair.Bait);
        var touched = run.Touched().ToList();
        using var stream = new MemoryStream();
        using (var json = new Utf8JsonWriter(stream)) {
            json.WriteStartObject();
            json.WriteBoolean("ready", true);
            json.WriteBoolean("rebait", isRebait);
            json.WriteString("key", checkKey);

            json.WriteStartArray("traps");
            // Traps whose type is not in the catalog are left out, because WriteTrap indexes the
            // catalog directly; ordering by id keeps the array stable between answers.
            foreach (Trap trap in world.Traps.Where(trap => world.Catalog.Types.ContainsKey(trap.TypeId)).OrderBy(trap => trap.Id)) {
                WriteTrap(json, world, trap, next);
            }

            json.WriteEndArray();

            json.WriteStartArray("take");
            // n counts stored catches, or one for a trap with an empty store: in one room, a trap
            // storing 3 and another storing 0, both holding the same prey, give n = 4.
            foreach (var group in run.Take.GroupBy(trap => (trap.PreyId, Room: world.Catalog.RoomName(trap.RoomId)))) {
                json.WriteStartObject();
                json.WriteNumber("prey", Math.Max(0, group.Key.PreyId));
                json.WriteString("room", group.Key.Room);
                json.WriteNumber("n", group.Sum(trap => trap.StoreCount > 0 ? trap.StoreCount : 1));
                json.WriteEndObject();
            }

            json.WriteEndArray();

            json.WriteStartArray("bait");
            // Only traps without prey that got a bait count here; traps with prey go to "refill"
            // below, grouped by item alone with no room.
            foreach (var group in run.Bait.Where(pair => pair.Bait is not null && pair.Trap.PreyId <= 0).GroupBy(pair => (Item: pair.Bait!.ItemId, Room: world.Catalog.RoomName(pair.Trap.RoomId)))) {
                json.WriteStartObject();
                json.WriteNumber("bait", group.Key.Item);
                json.WriteString("room", group.Key.Room);
                json.WriteNumber("n", group.Count());
                json.WriteEndObject();
            }

            json.WriteEndArray();

            json.WriteStartArray("refill");
            foreach (var group in run.Bait.Where(pair => pair.Bait is not null && pair.Trap.PreyId > 0).GroupBy(pair => pair.Bait!.ItemId)) {
                json.WriteStartObject();
                json.WriteNumber("bait", group.Key);
                json.WriteNumber("n", group.Count());
                json.WriteEndObject();
            }

            json.WriteEndArray();

            json.WriteNumber("touched", touched.Count);
            json.WriteNumber("floors", touched.Select(trap => trap.Floor).Distinct().Count());
            json.WriteNumber("preyCount", run.Take.Count);
            json.WriteNumber("baitCount", run.Bait.Count(pair => pair.Bait is not null));
            // Counts worn traps across the whole world, not only those the run touches.
            json.WriteNumber("worn", world.Traps.Count(trap => world.Catalog.Types.TryGetValue(trap.TypeId, out TrapType? type) && TrapView.IsWorn(trap, type)));

            json.WriteStartArray("skips");
            // With 5 skipped traps, the first 3 are named here and skipMore below is 2.
            foreach ((Trap skipped, CheckSkip why) in run.Skipped.Take(NamedSkips)) {
                json.WriteStartObject();
                json.WriteNumber("type", skipped.TypeId);
                json.WriteString("room", world.Catalog.RoomName(skipped.RoomId));
                json.WriteString("why", why is CheckSkip.Breaks ? "breaks" : "nobait");
                json.WriteEndObject();
            }

            json.WriteEndArray();
            json.WriteNumber("skipMore", Math.Max(0, run.Skipped.Count - NamedSkips));

            // A rebait reuses its own bait list; a check runs a separate RebaitAll pass, so the
            // fill fields describe what a rebait would do in either case.
            WriteRebaitAll(json, world, isRebait ? run.Bait : CheckPlan.RebaitAll(world, book));

            json.WriteEndObject();
        }

        // GetBuffer can return more bytes than were written, so only Length bytes are decoded; the
        // using block above has already disposed the writer, which flushes its output.
        return System.Text.Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
    }

    private static void WriteRebaitAll(Utf8JsonWriter json, TrapWorld world, IReadOnlyList<(Trap Trap, BaitChoice? Bait)> rebait)
    {
        json.WriteStartArray("fill");
        foreach (var group in rebait.Where(pair => pair.Bait is not null).GroupBy(pair => (Bait: pair.Bait!.ItemId, Room: world.Catalog.RoomName(pair.Trap.RoomId)))) {
            json.WriteStartObject();
            json.WriteNumber("bait", group.Key.Bait);
            json.WriteString("room", group.Key.Room);
            json.WriteNumber("n", group.Count());
            json.WriteEndObject();
        }

        json.WriteEndArray();
        json.WriteNumber("fillCount", rebait.Count(pair => pair.Bait is not null));
        // Traps that want bait but have none to choose from.
        json.WriteNumber("fillNone", rebait.Count(pair => pair.Bait is null));
    }

    private static void WriteTrap(Utf8JsonWriter json, TrapWorld world, Trap trap, IReadOnlyDictionary<long, BaitChoice?> next)
    {
        TrapType type = world.Catalog.Types[trap.TypeId];
        json.WriteStartObject();
        json.WriteString("id", trap.Id.ToString(CultureInfo.InvariantCulture));
        json.WriteNumber("bait", trap.BaitId);
        if (next.TryGetValue(trap.Id, out BaitChoice? choice)) {
            json.WriteNumber("next", choice?.ItemId ?? 0);
        }

        json.WriteNumber("prey", Math.Max(0, trap.PreyId));
        json.WriteNumber("store", trap.StoreCount);
        json.WriteBoolean("halted", trap.State == TrapState.Halted);
        int? catches = TrapView.CatchesLeft(trap, type);
        if (catches is { } left) {
            json.WriteNumber("catches", left);
            // Integer division gives how many catches full durability allows, at least 1:
            // MaxDurability 10 with CatchCost 3 gives 3.
            json.WriteNumber("total", Math.Max(1, trap.MaxDurability / type.CatchCost));
        }

        json.WriteEndObject();
    }
}
