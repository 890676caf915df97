using System.Globalization;

namespace TrapHub.Core;

/// <summary>
/// A command the in-game Traps Page sends as a prefixed chat message, parsed back into one of these.
/// </summary>
public abstract record PageCommand
{
    /// <summary>Marks a chat message as a Traps Page command – everything after it is the arg.</summary>
    public const string Prefix = "slmod|traphub|";

    /// <summary>
    /// The private constructor means only the records nested here can derive, so every command the
    /// page can send is listed in this file.
    /// </summary>
    private PageCommand()
    {
    }

    /// <summary>Whether a chat message is one of our commands at all.</summary>
    public static bool IsOurs(string message) =>
        message != null && message.StartsWith(Prefix, StringComparison.Ordinal);

    /// <summary>Parse a chat message into a command, or null when it isn't ours or is malformed.</summary>
    public static PageCommand Parse(string message)
    {
        if (!IsOurs(message))
        {
            return null;
        }

        // The prefix is removed, so "slmod|traphub|take|42" leaves "take|42".
        string body = message[Prefix.Length..];

        // `savepreset` carries a JSON document whose own characters would clash with any separator we
        // could pick, so it's everything after its own marker, whole – like a `diag` line below.
        if (body.StartsWith("savepreset|", StringComparison.Ordinal))
        {
            // The JSON is not checked here, so a bare "savepreset|" still yields a SavePreset with
            // an empty string.
            return new SavePreset(body["savepreset|".Length..]);
        }

        // Diagnostics are free text, so they run from their marker to the end rather than being split on `|`.
        if (body.StartsWith("diag|", StringComparison.Ordinal))
        {
            // An empty diagnostic ("diag|") is still a Note.
            return new Note(body["diag|".Length..]);
        }

        // Empty segments are kept, so a trailing "|" adds a part. "take|42|" splits into three
        // parts, matches no arm and returns null.
        string[] parts = body.Split('|');

        // Each arm needs both the name and the exact part count, so a missing or extra segment
        // gives null rather than a partial command.
        return (parts[0], parts.Length) switch
        {
            ("toggle", 1) => new Toggle(),
            ("close", 1) => new Close(),
            ("ready", 1) => new Ready(),
            ("noscript", 1) => new NoScript(),
            ("focus", 2) when parts[1] is "0" or "1" => new Focus(parts[1] == "1"),
            ("takeall", 1) => new TakeAll(),
            ("takefloor", 1) => new TakeFloor(),
            ("rebaitall", 1) => new RebaitAll(),
            ("checkall", 1) => new CheckAll(IsThisFloor: false),
            ("checkfloor", 1) => new CheckAll(IsThisFloor: true),
            ("checkrebait", 2) when parts[1] is "0" or "1" => new RebaitOnCheck(parts[1] == "1"),
            ("rebait", 2) when TryId(parts[1], out long trap) => new Rebait(trap),
            ("take", 2) when TryId(parts[1], out long trap) => new Take(trap),
            ("dismantle", 2) when TryId(parts[1], out long trap) => new Dismantle(trap),
            ("assign", 3) when TryIds(parts[2], out IReadOnlyList<long> traps) => new Assign(parts[1], traps),
            ("deletepreset", 2) when parts[1].Length > 0 => new DeletePreset(parts[1]),
            ("allow", 3) when parts[1] is "0" or "1" && TryItems(parts[2], out IReadOnlyList<int> items) =>
                new Allow(parts[1] == "1", items),
            ("sound", 3) when Sounds.TryParseGroup(parts[1], out SoundGroup group) =>
                new Sound(group, Sounds.ParseMode(parts[2])),
            _ => null,
        };
    }

    /// <summary>
    /// A leading sign is accepted, so "-5" parses. Whitespace, group separators and values outside
    /// the long range fail.
    /// </summary>
    private static bool TryId(string text, out long id) =>
        long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out id);

    private static bool TryIds(string text, out IReadOnlyList<long> ids)
    {
        List<long> list = new();
        // Empty entries are skipped, so "1,,2" gives [1, 2], while "" or "," gives no ids and
        // fails.
        foreach (string part in text.Split(',').Where(part => part.Length > 0))
        {
            if (!TryId(part, out long id))
            {
                // On failure the partial list is still handed out, but the switch guard rejects
                // the arm, so it is never used.
                ids = list;
                return false;
            }

            list.Add(id);
        }

        ids = list;
        // A list that is valid but empty counts as failure, which is why Assign always carries at
        // least one trap.
        return list.Count > 0;
    }

    // Item ids are positive; the `.item` catalog is the authority on which exist.
    private static bool TryItems(string text, out IReadOnlyList<int> items)
    {
        List<int> list = new();
        foreach (string part in text.Split(',').Where(part => part.Length > 0))
        {
            // NumberStyles.None rejects signs and whitespace, so "+3" fails. Zero is refused here,
            // and anything above int.MaxValue fails to parse.
            if (!int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out int id) || id <= 0)
            {
                items = list;
                return false;
            }

            list.Add(id);
        }

        items = list;
        // As with trap ids, an empty list fails, so Allow always names at least one bait.
        return list.Count > 0;
    }

    // ---- the commands ------------------------------------------------------------------------

    /// <summary>`slmod|traphub|toggle` – show/hide the in-game panel.</summary>
    public sealed record Toggle : PageCommand;

    /// <summary>`slmod|traphub|close` – the panel's own close button.</summary>
    public sealed record Close : PageCommand;

    /// <summary>`slmod|traphub|ready` – the Page is loaded.</summary>
    public sealed record Ready : PageCommand;

    /// <summary>`slmod|traphub|noscript` – the page reports that its script did not run.</summary>
    public sealed record NoScript : PageCommand;

    /// <summary>`slmod|traphub|diag|{text}` – a free-text diagnostic line from the page.</summary>
    public sealed record Note(string Text) : PageCommand;

    /// <summary>`slmod|traphub|focus|{0|1}` – whether the player is typing in one of the page's fields.</summary>
    public sealed record Focus(bool IsTyping) : PageCommand;

    /// <summary>`slmod|traphub|takeall` – every trap's catch collected.</summary>
    public sealed record TakeAll : PageCommand;

    /// <summary>`slmod|traphub|takefloor` – the same, but only on the player's current floor.</summary>
    public sealed record TakeFloor : PageCommand;

    /// <summary>`slmod|traphub|rebaitall` – every rebaitable trap rebaited.</summary>
    public sealed record RebaitAll : PageCommand;

    /// <summary>`slmod|traphub|checkall` – check every trap; `slmod|traphub|checkfloor` – the same, one floor only.</summary>
    public sealed record CheckAll(bool IsThisFloor) : PageCommand;

    /// <summary>`slmod|traphub|checkrebait|{0|1}` – whether checking a trap also rebaits it.</summary>
    public sealed record RebaitOnCheck(bool IsOn) : PageCommand;

    /// <summary>`slmod|traphub|rebait|{id}` – one trap rebaited.</summary>
    public sealed record Rebait(long TrapId) : PageCommand;

    /// <summary>`slmod|traphub|take|{id}` – one trap's catch collected.</summary>
    public sealed record Take(long TrapId) : PageCommand;

    /// <summary>`slmod|traphub|dismantle|{id}` – one trap dismantled.</summary>
    public sealed record Dismantle(long TrapId) : PageCommand;

    /// <summary>
    /// `slmod|traphub|assign|{presetId}|{a,b,c}` – assigns a set of traps to a preset; the parse
    /// requires a non-empty list of trap ids.
    /// </summary>
    public sealed record Assign(string PresetId, IReadOnlyList<long> TrapIds) : PageCommand;

    /// <summary>`slmod|traphub|savepreset|{json}` – create or update a preset.</summary>
    public sealed record SavePreset(string Json) : PageCommand;

    /// <summary>`slmod|traphub|deletepreset|{id}` – remove a preset.</summary>
    public sealed record DeletePreset(string PresetId) : PageCommand;

    /// <summary>
    /// `slmod|traphub|allow|{0|1}|{id,id,...}` – allows (`1`) or disallows (`0`) a set of baits,
    /// given by their `.item` catalog ids.
    /// </summary>
    public sealed record Allow(bool IsAllowed, IReadOnlyList<int> ItemIds) : PageCommand;

    /// <summary>`slmod|traphub|sound|{group}|{mode}` – how a sound group plays.</summary>
    public sealed record Sound(SoundGroup Group, SoundMode Mode) : PageCommand;
}
