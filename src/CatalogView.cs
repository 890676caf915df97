/*
 * Serializes a trap catalog into one UTF-8 JSON object with three arrays, types, baits and prey,
 * each sorted by ID. Write builds the object in a memory stream, while WriteType and WriteBait add
 * the per-item objects. Bait "draws" entries are checked against the catalog's prey.
 */
using System.IO;
using System.Text.Json;
using static System.Linq.Enumerable;

namespace TrapHub.Core;

/// <summary>
/// Renders the catalog as JSON for the UI. Output is deterministic:
/// every list is ordered by ID, never by file order.
/// </summary>
public static class CatalogView
{
    public static string Write(TrapCatalog catalog)
    {
        using var stream = new MemoryStream();
        using var json = new Utf8JsonWriter(stream);

        json.WriteStartObject();

        json.WriteStartArray("types");
        foreach (var type in catalog.Types.Values.OrderBy(type => type.Id))
        {
            WriteType(json, type);
        }
        json.WriteEndArray();

        json.WriteStartArray("baits");
        foreach (var bait in catalog.Baits.Values.OrderBy(bait => bait.Id))
        {
            WriteBait(json, catalog, bait);
        }
        json.WriteEndArray();

        json.WriteStartArray("prey");
        foreach (var prey in catalog.Prey.Values.OrderBy(prey => prey.Id))
        {
            json.WriteStartObject();
            json.WriteNumber("id", prey.Id);
            json.WriteString("name", prey.Name);
            json.WriteString("icon", prey.Icon);
            json.WriteBoolean("rare", prey.IsRare);
            json.WriteEndObject();
        }
        json.WriteEndArray();

        json.WriteEndObject();
        // The writer buffers its output, so it must be flushed before the stream is read;
        // otherwise the returned text could be cut short.
        json.Flush();
        // GetBuffer exposes the whole backing array, which can be longer than the data, so only
        // the first Length bytes are decoded.
        return System.Text.Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
    }

    private static void WriteType(Utf8JsonWriter json, TrapType type)
    {
        json.WriteStartObject();
        json.WriteNumber("id", type.Id);
        json.WriteString("name", type.Name);
        json.WriteString("icon", type.Icon);
        json.WriteBoolean("store", type.HasStore);
        json.WriteStartArray("accepts");
        foreach (var baitId in type.AcceptedBait.OrderBy(id => id)) json.WriteNumberValue(baitId);
        json.WriteEndArray();
        json.WriteStartArray("catches");
        // Only the prey IDs from the type's rates are written; the rate values themselves are left
        // out.
        foreach (var rate in type.Prey.OrderBy(rate => rate.PreyId)) json.WriteNumberValue(rate.PreyId);
        json.WriteEndArray();
        json.WriteEndObject();
    }

    private static void WriteBait(Utf8JsonWriter json, TrapCatalog catalog, BaitItem bait)
    {
        json.WriteStartObject();
        json.WriteNumber("id", bait.Id);
        json.WriteString("name", bait.Name);
        json.WriteString("icon", bait.Icon);
        // The enum name is lowercased, so BaitKind.Universal becomes "universal".
        json.WriteString("kind", bait.Kind.ToString().ToLowerInvariant());
        json.WriteStartArray("draws");
        // Lists only prey with a coefficient above 1, strongest first and ties by ID; for example
        // {5: 1.5, 3: 2, 7: 1} yields [3, 5].
        foreach (var (preyId, _) in bait.Coefficients
                     .Where(pair => pair.Value > 1f)
                     .OrderByDescending(pair => pair.Value)
                     .ThenBy(pair => pair.Key))
        {
            // Coefficients for prey IDs missing from the catalog are skipped.
            if (!catalog.Prey.ContainsKey(preyId)) continue;
            json.WriteNumberValue(preyId);
        }
        json.WriteEndArray();
        json.WriteEndObject();
    }
}
