/*
 * Makes sure the window page and the HUD script, read from the adapter assembly's embedded
 * resources, quote every page word and send every command verb. A word or verb renamed on only one
 * side is caught here.
 */
using TrapHub.Adapters;
using TrapHub.Core;

namespace TrapHub.Tests;

public class PageTests
{
    private static string Page(string name)
    {
        using var reader = new StreamReader(typeof(TrapPage).Assembly.GetManifestResourceStream(name)!);
        return reader.ReadToEnd();
    }

    [Fact]
    public void The_pages_show_every_word_and_send_every_command()
    {
        // A verb counts as sent if the page calls send with it or writes it after the full prefix.
        var page = Page("window.html") + Page("hud.js");
        Assert.All(Texts.Page, word => Assert.Contains($"'{word.Name}'", page));
        var verbs = new[] { "toggle", "close", "ready", "noscript", "diag|", "focus|1", "focus|0", "takeall", "takefloor", "rebaitall",
            "checkall", "checkfloor", "checkrebait|", "rebait|", "take|", "dismantle|", "assign|", "savepreset|", "deletepreset|", "allow|", "sound|" };
        Assert.All(verbs, verb => Assert.True(page.Contains("send('" + verb) || page.Contains(PageCommand.Prefix + verb), verb));
    }
}
