/*
 * Checks how a chat line carrying the plug-in's prefix is parsed into a page command: every verb
 * with its arguments, the id-list forms, and the malformed lines that must parse to null.
 */
using TrapHub.Core;

namespace TrapHub.Tests;

public class PageCommandTests
{
    /// <summary>
    /// Text after the verb's bar is kept whole for notes and saved presets, so bars inside it
    /// survive. Focus and checkrebait read 1 and 0 as true and false, and rebait accepts a negative
    /// id.
    /// </summary>
    public static TheoryData<string, PageCommand> Commands => new()
    {
        { "toggle", new PageCommand.Toggle() },
        { "close", new PageCommand.Close() },
        { "ready", new PageCommand.Ready() },
        { "noscript", new PageCommand.NoScript() },
        { "diag|a|b", new PageCommand.Note("a|b") },
        { "focus|1", new PageCommand.Focus(true) },
        { "takeall", new PageCommand.TakeAll() },
        { "takefloor", new PageCommand.TakeFloor() },
        { "rebaitall", new PageCommand.RebaitAll() },
        { "checkall", new PageCommand.CheckAll(false) },
        { "checkfloor", new PageCommand.CheckAll(true) },
        { "checkrebait|0", new PageCommand.RebaitOnCheck(false) },
        { "rebait|-5", new PageCommand.Rebait(-5) },
        { "take|42", new PageCommand.Take(42) },
        { "dismantle|7", new PageCommand.Dismantle(7) },
        { "deletepreset|p2", new PageCommand.DeletePreset("p2") },
        { "savepreset|{\"a\":\"|\"}", new PageCommand.SavePreset("{\"a\":\"|\"}") },
        { "sound|net|once", new PageCommand.Sound(SoundGroup.SimpleBirdNet, SoundMode.Once) },
    };

    [Theory]
    [MemberData(nameof(Commands))]
    public void Parse_reads_each_command(string body, PageCommand expected) =>
        Assert.Equal(expected, PageCommand.Parse(PageCommand.Prefix + body));

    [Fact]
    public void Parse_reads_id_lists()
    {
        // Empty entries between commas are skipped, and an empty preset id is kept as empty, which
        // the assign command treats as going back to the type's default.
        var assign = Assert.IsType<PageCommand.Assign>(PageCommand.Parse(PageCommand.Prefix + "assign||1,,2"));
        Assert.Equal("", assign.PresetId);
        Assert.Equal(new long[] { 1, 2 }, assign.TrapIds);
        var allow = Assert.IsType<PageCommand.Allow>(PageCommand.Parse(PageCommand.Prefix + "allow|1|201,204"));
        Assert.True(allow.IsAllowed);
        Assert.Equal(new[] { 201, 204 }, allow.ItemIds);
    }

    /// <summary>
    /// Each of these lines is rejected: one not starting with the prefix, a trailing bar, a
    /// non-numeric or missing id, a focus value other than 0 or 1, and an empty id list. So are a
    /// zero or signed item id, an empty preset id, a sound group in the wrong case, and an unknown
    /// verb.
    /// </summary>
    [Theory]
    [InlineData("chat slmod|traphub|toggle")]
    [InlineData("slmod|traphub|toggle|")]
    [InlineData("slmod|traphub|take|4x")]
    [InlineData("slmod|traphub|take")]
    [InlineData("slmod|traphub|focus|2")]
    [InlineData("slmod|traphub|assign|p1|")]
    [InlineData("slmod|traphub|allow|1|0")]
    [InlineData("slmod|traphub|allow|1|+3")]
    [InlineData("slmod|traphub|deletepreset|")]
    [InlineData("slmod|traphub|sound|Cage|once")]
    [InlineData("slmod|traphub|jump")]
    public void Parse_gives_nothing_for_malformed_lines(string line) => Assert.Null(PageCommand.Parse(line));
}
