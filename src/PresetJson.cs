using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TrapHub.Core;

/// <summary>Serialization of presets: the book and the web page's add-form posts.</summary>
/// <remarks>The book is handled as one JSON text in and out; the reader returns <c>null</c> for
/// text it cannot read.</remarks>
public static class PresetJson
{
    /// <summary>The longest preset name kept.</summary>
    private const int MaxNameLength = 40;

    /// <summary>The largest keep count kept.</summary>
    private const int MaxKeep = 9999;

    /// <summary>Reads the book; <c>null</c> when the text is not a JSON book.</summary>
    /// <remarks>One malformed field does not sink the book: steps with an item id that is not a
    /// positive number, or that repeats an earlier step's, are dropped, keeps are clamped to
    /// <c>0..9999</c>, and names are cut to 40 characters.</remarks>
    public static PresetBook? ReadBook(string text)
    {
        // Only a top-level object with a presets array is required. The other sections read as
        // empty when they are absent or mistyped.
        if (Parse(text) is not JsonObject root || root["presets"] is not JsonArray presets)
        {
            return null;
        }

        var defaults = new Dictionary<int, string>();
        var saves = new Dictionary<string, IReadOnlyDictionary<long, string>>();

        if (root["typeDefaults"] is JsonObject byType)
        {
            foreach (var pair in byType)
            {
                // Integer style also accepts surrounding whitespace, so keys "1" and " 1" name the
                // same type and the later one overwrites.
                if (int.TryParse(pair.Key, NumberStyles.Integer, CultureInfo.InvariantCulture, out var type) &&
                    Text(pair.Value) is { Length: > 0 } id)
                {
                    defaults[type] = id;
                }
            }
        }

        if (root["saves"] is JsonObject bySave)
        {
            foreach (var pair in bySave)
            {
                if (pair.Value is JsonObject overrides)
                {
                    saves[pair.Key] = ReadOverrides(overrides);
                }
            }
        }

        // Non-object entries and presets with an empty id are dropped, and the rest keep file
        // order. Allowed keeps each positive int once.
        return new PresetBook(
            presets
                .Select(node => node is JsonObject preset ? ReadPreset(preset) : null)
                .Where(preset => preset is { Id.Length: > 0 })
                .Select(preset => preset!)
                .ToList(),
            Ints(root["allowed"]).ToHashSet(),
            defaults,
            saves);
    }

    /// <summary>Serializes the book indented, so the file stays hand-editable. Presets keep their
    /// order; allowed ids, type defaults and saves are sorted, and saves without overrides are
    /// left out.</summary>
    public static string WriteBook(PresetBook book)
    {
        using var stream = new MemoryStream();
        using (var json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
        {
            json.WriteStartObject();
            json.WriteNumber("version", 1);

            json.WriteStartArray("presets");
            foreach (var preset in book.Presets)
            {
                WritePreset(json, preset);
            }
            json.WriteEndArray();

            json.WriteStartArray("allowed");
            foreach (var id in book.Allowed.OrderBy(id => id))
            {
                json.WriteNumberValue(id);
            }
            json.WriteEndArray();

            json.WriteStartObject("typeDefaults");
            foreach (var (type, id) in book.TypeDefaults.OrderBy(pair => pair.Key))
            {
                // Invariant digits keep these keys parseable by the invariant TryParse in
                // ReadBook, whatever the machine culture.
                json.WriteString(type.ToString(CultureInfo.InvariantCulture), id);
            }
            json.WriteEndObject();

            json.WriteStartObject("saves");
            // Ordinal ordering gives the same save order under every culture. Empty saves are
            // dropped here even though ReadBook keeps them.
            foreach (var (save, traps) in book.Overrides.Where(save => save.Value.Count > 0).OrderBy(save => save.Key, StringComparer.Ordinal))
            {
                json.WriteStartObject(save);
                foreach (var (trap, id) in traps.OrderBy(pair => pair.Key))
                {
                    json.WriteString(trap.ToString(CultureInfo.InvariantCulture), id);
                }
                json.WriteEndObject();
            }
            json.WriteEndObject();

            json.WriteEndObject();
        }

        // GetBuffer may be longer than what was written, so only Length bytes are decoded. The
        // writer's using block has flushed it by this point.
        return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
    }

    /// <summary>Reads an add-form body: a preset plus its distinct <c>types</c>. An empty name
    /// becomes <paramref name="fallbackName"/>. <c>null</c> when the text is not a JSON
    /// object.</summary>
    public static PresetEdit? ReadEdit(string text, string fallbackName)
    {
        if (Parse(text) is not JsonObject node)
        {
            return null;
        }

        var preset = ReadPreset(node);
        if (preset is null)
        {
            return null;
        }

        if (preset.Name.Length == 0)
        {
            // An all-whitespace name trims to empty and also takes the fallback, which is neither
            // trimmed nor cut.
            preset = preset with { Name = fallbackName };
        }

        // Types keep only positive ints, deduplicated in first-seen order: [2, 0, 2, 5] gives [2,
        // 5].
        return new PresetEdit(preset, Ints(node["types"]).Distinct().ToList());
    }

    /// <summary>Writes one preset's JSON object: its id, name, ordered steps and the options —
    /// the same shape <c>ReadPreset</c> reads.</summary>
    public static void WritePreset(Utf8JsonWriter json, BaitPreset preset)
    {
        json.WriteStartObject();
        json.WriteString("id", preset.Id);
        json.WriteString("name", preset.Name);
        json.WriteStartArray("steps");
        foreach (var step in preset.Steps)
        {
            json.WriteStartObject();
            json.WriteNumber("item", step.ItemId);
            json.WriteNumber("keep", step.KeepAtLeast);
            json.WriteEndObject();
        }
        json.WriteEndArray();
        json.WriteBoolean("lastResort", preset.LastResort);
        // Every source other than Bag is written as home, matching the reader, which treats every
        // value but "bag" as BagThenHome.
        json.WriteString("source", preset.Source == BaitSource.Bag ? "bag" : "home");
        json.WriteBoolean("spoilFirst", preset.SpoilFirst);
        // An undefined AutoRebait value throws here and aborts the whole WriteBook.
        json.WriteString("auto", AutoName(preset.Auto));
        json.WriteEndObject();
    }

    /// <summary>The JSON spelling of <see cref="AutoRebait"/>.</summary>
    public static string AutoName(AutoRebait auto) =>
        auto switch
        {
            AutoRebait.Off => "off",
            AutoRebait.Nearby => "nearby",
            AutoRebait.Always => "always",
            _ => throw new ArgumentOutOfRangeException(nameof(auto), auto, "unknown auto re-bait mode"),
        };

    /// <summary>One preset's node, with defaults for missing fields.</summary>
    private static BaitPreset? ReadPreset(JsonObject node)
    {
        // The name is trimmed before the 40-character cut, so surrounding spaces do not count
        // toward the limit.
        var name = (Text(node["name"]) ?? "").Trim();

        var steps = new List<BaitStep>();
        if (node["steps"] is JsonArray stepNodes)
        {
            foreach (var step in stepNodes.OfType<JsonObject>())
            {
                // A step needs a positive item id, and a repeated id is dropped so the first step
                // wins: items 7, 7, 3 keep 7 and 3.
                if (Int(step["item"]) is { } itemId and > 0 && steps.All(existing => existing.ItemId != itemId))
                {
                    // A missing keep reads as 0, and out-of-range counts are clamped: 12000
                    // becomes 9999 and -5 becomes 0.
                    steps.Add(new BaitStep(itemId, Math.Clamp(Int(step["keep"]) ?? 0, 0, MaxKeep)));
                }
            }
        }

        // Missing or non-boolean options default to true for LastResort and SpoilFirst, and
        // unknown auto values become Off.
        return new BaitPreset(
            Id: Text(node["id"]) ?? "",
            Name: name.Length > MaxNameLength ? name[..MaxNameLength] : name,
            Steps: steps,
            LastResort: Bool(node["lastResort"]) ?? true,
            Source: Text(node["source"]) == "bag" ? BaitSource.Bag : BaitSource.BagThenHome,
            SpoilFirst: Bool(node["spoilFirst"]) ?? true,
            Auto: Text(node["auto"]) switch
            {
                "nearby" => AutoRebait.Nearby,
                "always" => AutoRebait.Always,
                _ => AutoRebait.Off,
            });
    }

    /// <summary>One save's overrides: trap id to the preset held on it.</summary>
    private static IReadOnlyDictionary<long, string> ReadOverrides(JsonObject traps)
    {
        var overrides = new Dictionary<long, string>();
        foreach (var trap in traps)
        {
            // Only a leading sign is allowed, so negative trap ids parse, but a key with spaces is
            // skipped, unlike type keys.
            if (long.TryParse(trap.Key, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var trapId) &&
                Text(trap.Value) is { Length: > 0 } presetId)
            {
                overrides[trapId] = presetId;
            }
        }
        return overrides;
    }

    private static JsonNode? Parse(string text)
    {
        try
        {
            // Malformed text throws JsonException, which is turned into null.
            return JsonNode.Parse(text);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>The positive integers of an array; nothing when the node is not an array.</summary>
    private static IEnumerable<int> Ints(JsonNode? node) =>
        node is not JsonArray array
            ? Enumerable.Empty<int>()
            : array.Select(Int).Where(id => id is > 0).Select(id => id!.Value);

    /// <summary>A number in <c>int</c> range, truncated; <c>null</c> for anything else.</summary>
    private static int? Int(JsonNode? node) =>
        node is JsonValue value &&
        value.TryGetValue<double>(out var d) &&
        d >= int.MinValue && d <= int.MaxValue
            ? (int)d
            : null;

    private static bool? Bool(JsonNode? node) =>
        node is JsonValue value && value.TryGetValue<bool>(out var b) ? b : null;

    /// <summary>A JSON string's text; <c>null</c> for any other token kind.</summary>
    private static string? Text(JsonNode? node) =>
        node is JsonValue value && value.TryGetValue<string>(out var text) ? text : null;
}
