/*
 * Turns a TrapWorld snapshot and the preset book into the JSON string the screen shows. Write
 * wraps one root object around a body. NotReady writes only a note and the settings, while Ready
 * writes counts, trap rows, presets, owned bait, allowed ids and the settings. Ready computes
 * NextBait once and shares it between the counts and each row, so the rebait count and every row's
 * next bait come from the same pass. NextBait chooses bait with the same FloorFirst order and the
 * same shared reserved map as TrapRun's rebait, but sets nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace TrapHub.Core;

/// <summary>
/// CheckKey defaults to an empty string and is written out as it is.
/// </summary>
public sealed record ViewSettings(IReadOnlyDictionary<SoundGroup, SoundMode> Sounds, bool SoundsElsewhere, string Key, string CheckKey = "");

/// One JSON document per screen refresh. Every number the screen
/// needs arrives computed: chances, next baits, counts.
public static class TrapView
{
    /// <summary>
    /// The most prey odds listed for each trap.
    /// </summary>
    private const int TopPrey = 6;

    public static string NotReady(string note, ViewSettings settings) =>
        Write(json =>
        {
            json.WriteBoolean("ready", false);
            json.WriteString("note", note);
            WriteSettings(json, settings);
        });

    public static string Ready(TrapWorld world, PresetBook book, ViewSettings settings) =>
        Write(json =>
        {
            var next = NextBait(world, book);
            // Traps of unknown type are dropped here because WriteCounts and WriteTrap index
            // Catalog.Types directly and would throw on them. The display order (floor, room, id)
            // differs from the FloorFirst order used to choose bait.
            var rows = world.Traps
                .Where(trap => world.Catalog.Types.ContainsKey(trap.TypeId))
                .OrderBy(trap => trap.Floor).ThenBy(trap => trap.RoomId).ThenBy(trap => trap.Id)
                .ToList();

            json.WriteBoolean("ready", true);
            // saved is false when the world has no SaveKey.
            json.WriteBoolean("saved", world.SaveKey is not null);
            json.WriteNumber("floor", world.PlayerFloor);
            WriteCounts(json, world, rows, next);

            json.WriteStartArray("traps");
            foreach (var trap in rows)
                WriteTrap(json, world, book, trap, next);
            json.WriteEndArray();

            json.WriteStartArray("presets");
            foreach (var preset in book.Presets)
                WritePreset(json, book, preset);
            json.WriteEndArray();

            json.WriteStartObject("owned");
            // Item ids become invariant-culture strings because JSON property names must be
            // strings.
            foreach (var (item, count) in Owned(world.Stock))
                json.WriteNumber(item.ToString(CultureInfo.InvariantCulture), count);
            json.WriteEndObject();

            json.WriteStartArray("allowed");
            foreach (var id in book.Allowed.OrderBy(id => id))
                json.WriteNumberValue(id);
            json.WriteEndArray();

            WriteSettings(json, settings);
        });

    /// <summary>
    /// Counts traps with a catch or that can be baited; presets and stock are not considered, and
    /// traps of unknown type are skipped.
    /// </summary>
    public static int NeedsYou(TrapWorld world) =>
        world.Traps.Count(trap =>
            world.Catalog.Types.TryGetValue(trap.TypeId, out var type)
            && (TakeAllRoute.HasCatch(trap) || BaitPick.CanBait(trap, type)));

    /// How many more prey a trap can take. Types without a per-catch
    /// cost show nothing.
    public static int? CatchesLeft(Trap trap, TrapType type) =>
        type.CatchCost > 0 ? Math.Max(0, trap.Durability) / type.CatchCost : null;

    /// True when the next catch would be the last one the trap can
    /// actually make, so the table can say so rather than show "1".
    public static bool IsWorn(Trap trap, TrapType type) =>
        CatchesLeft(trap, type) is { } left && left <= 1;

    /// <summary>
    /// Every baitable trap that passes isWanted gets an entry. A null value means no preset or no
    /// bait left, and WriteTrap tells a null value apart from a missing key.
    /// </summary>
    public static IReadOnlyDictionary<long, BaitChoice?> NextBait(TrapWorld world, PresetBook book, Func<Trap, bool>? isWanted = null)
    {
        // Shared across traps, so each later trap's choice sees the earlier picks.
        var reserved = new Dictionary<long, int>();
        var result = new Dictionary<long, BaitChoice?>();
        foreach (var trap in TrapRun.FloorFirst(world))
        {
            if (!world.Catalog.Types.TryGetValue(trap.TypeId, out var type) || !BaitPick.CanBait(trap, type))
                continue;
            if (isWanted is not null && !isWanted(trap))
                continue;
            var preset = book.PresetFor(world.SaveKey, trap);
            result[trap.Id] = preset is null ? null : BaitPick.For(type, preset, book.Allowed, world.Stock, world.Catalog, reserved);
        }
        return result;
    }

    private static void WriteCounts(Utf8JsonWriter json, TrapWorld world, IReadOnlyList<Trap> rows, IReadOnlyDictionary<long, BaitChoice?> nextBait)
    {
        var taken = rows.Where(TakeAllRoute.HasCatch).ToList();
        json.WriteStartObject("counts");
        json.WriteNumber("total", rows.Count);
        // A trap counts as holding prey if it has a prey id or any stored items.
        json.WriteNumber("prey", rows.Count(trap => trap.PreyId > 0 || trap.StoreCount > 0));
        // noBait counts every trap CanBait accepts, whether or not a preset or stock exists for
        // it.
        json.WriteNumber("noBait", rows.Count(trap => BaitPick.CanBait(trap, world.Catalog.Types[trap.TypeId])));
        json.WriteNumber("worn", rows.Count(trap => IsWorn(trap, world.Catalog.Types[trap.TypeId])));
        json.WriteNumber("halted", rows.Count(trap => trap.State == TrapState.Halted));
        json.WriteNumber("take", taken.Count);
        json.WriteNumber("takeFloor", taken.Count(trap => trap.Floor == world.PlayerFloor));
        // Only traps with a real choice count, and those are a subset of the noBait traps, so
        // rebait never exceeds noBait.
        json.WriteNumber("rebait", nextBait.Values.Count(choice => choice is not null));
        json.WriteEndObject();
    }

    private static void WriteTrap(Utf8JsonWriter json, TrapWorld world, PresetBook book, Trap trap, IReadOnlyDictionary<long, BaitChoice?> nextBait)
    {
        var type = world.Catalog.Types[trap.TypeId];
        // own is this trap's override preset, if Find resolves one; otherwise the trap's preset
        // comes from PresetFor.
        var own = book.Find(book.OverrideFor(world.SaveKey, trap.Id));
        var preset = own ?? book.PresetFor(world.SaveKey, trap);
        var haveNext = nextBait.TryGetValue(trap.Id, out var choice);
        // The odds use the current bait, else the planned next bait, else 0: an empty trap with
        // item 5 planned shows odds for item 5.
        var bait = trap.BaitId is not 0 ? trap.BaitId : choice?.ItemId ?? 0;

        json.WriteStartObject();
        // A 64-bit id can go beyond the range a double holds exactly (2^53), so it is written as a
        // string.
        json.WriteString("id", trap.Id.ToString(CultureInfo.InvariantCulture));
        json.WriteNumber("type", trap.TypeId);
        json.WriteNumber("floor", trap.Floor);
        json.WriteString("room", world.Catalog.RoomName(trap.RoomId));
        json.WriteString("state", StateName(trap.State));
        json.WriteNumber("prey", trap.PreyId);
        json.WriteNumber("bait", trap.BaitId);
        json.WriteNumber("store", trap.StoreCount);
        json.WriteNumber("dur", trap.Durability);
        json.WriteNumber("max", trap.MaxDurability);
        // catches is null for types with no per-catch cost.
        if (CatchesLeft(trap, type) is { } left)
            json.WriteNumber("catches", left);
        else
            json.WriteNull("catches");
        json.WriteBoolean("worn", IsWorn(trap, type));
        json.WriteBoolean("queued", trap.IsTakeQueued);
        json.WriteBoolean("canTake", TakeAllRoute.HasCatch(trap));
        // canBait depends only on whether the key is present, so it is true even when no choice
        // was found; next is then written as 0.
        json.WriteBoolean("canBait", haveNext);
        if (haveNext)
            json.WriteNumber("next", choice?.ItemId ?? 0);
        json.WriteString("preset", preset?.Id ?? "");
        json.WriteBoolean("own", own is not null);
        WriteOdds(json, world, type, trap, bait);
        json.WriteEndObject();
    }

    private static void WriteOdds(Utf8JsonWriter json, TrapWorld world, TrapType type, Trap trap, int baitId)
    {
        var result = Odds.For(type, baitId, trap.RoomId, world.Catalog, world.Bonus);
        json.WriteNumber("chance", Percent(result.Catch));
        json.WriteStartArray("odds");
        // Only the first TopPrey entries, in the order Odds.For returns them, are written.
        foreach (var (prey, chance) in result.Prey.Take(TopPrey))
        {
            json.WriteStartObject();
            json.WriteNumber("prey", prey);
            json.WriteNumber("pct", Percent(chance));
            json.WriteEndObject();
        }
        json.WriteEndArray();
    }

    private static void WritePreset(Utf8JsonWriter json, PresetBook book, BaitPreset preset)
    {
        // Objects spliced: the preset shape lives in PresetJson, once
        using var memory = new MemoryStream();
        // Disposing the inner writer at the end of this using flushes it before the buffer is
        // parsed.
        using (var writer = new Utf8JsonWriter(memory))
            PresetJson.WritePreset(writer, preset);
        // GetBuffer returns the whole backing array, which can be longer than the data, so it is
        // sliced to Length.
        using var document = JsonDocument.Parse(new ReadOnlyMemory<byte>(memory.GetBuffer(), 0, (int)memory.Length));

        json.WriteStartObject();
        // Every property of the preset is copied, then a types array listing the types that
        // default to this preset is added.
        foreach (var property in document.RootElement.EnumerateObject())
            property.WriteTo(json);
        json.WriteStartArray("types");
        foreach (var type in book.TypesDefaultingTo(preset.Id))
            json.WriteNumberValue(type);
        json.WriteEndArray();
        json.WriteEndObject();
    }

    private static void WriteSettings(Utf8JsonWriter json, ViewSettings settings)
    {
        json.WriteStartObject("sounds");
        // Every group is written, and a group missing from the settings shows as Normal.
        foreach (var group in Enum.GetValues<SoundGroup>())
            json.WriteString(Sounds.GroupKey(group), Sounds.ModeName(settings.Sounds.TryGetValue(group, out var mode) ? mode : SoundMode.Normal));
        json.WriteEndObject();
        json.WriteBoolean("soundsElsewhere", settings.SoundsElsewhere);
        json.WriteString("key", settings.Key);
        json.WriteString("checkKey", settings.CheckKey);
    }

    /// Bait stacks summed per item, in item order
    private static IEnumerable<(int Item, int Count)> Owned(IEnumerable<BaitUnit> stock) =>
        stock.GroupBy(unit => unit.ItemId)
            .Select(group => (group.Key, group.Sum(unit => unit.Count)))
            .OrderBy(item => item.Key);

    /// <summary>
    /// Rounds half away from zero: 0.125 gives 12.5, which becomes 13, where the default rounding
    /// would give 12.
    /// </summary>
    private static int Percent(double chance) => (int)Math.Round(chance * 100, MidpointRounding.AwayFromZero);

    /// <summary>
    /// An unknown state throws, which fails the whole refresh.
    /// </summary>
    private static string StateName(TrapState state) => state switch
    {
        TrapState.Armed => "armed",
        TrapState.Prey => "prey",
        TrapState.NoBait => "nobait",
        TrapState.Halted => "halted",
        _ => throw new ArgumentOutOfRangeException(nameof(state), state, "unknown trap state"),
    };

    /// <summary>
    /// body writes inside a single root object.
    /// </summary>
    private static string Write(Action<Utf8JsonWriter> body)
    {
        using var memory = new MemoryStream();
        using (var json = new Utf8JsonWriter(memory))
        {
            json.WriteStartObject();
            body(json);
            json.WriteEndObject();
        }
        // The writer was disposed and flushed above, so the buffer up to Length holds the complete
        // document.
        return Encoding.UTF8.GetString(memory.GetBuffer(), 0, (int)memory.Length);
    }
}
