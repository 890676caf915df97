using ExiledToolkit.Game;
using ExiledToolkit.Web;
using GameCore.HotUpdate;
using TrapHub.Core;

namespace TrapHub.Adapters;

/// <summary>The host side of the window and the HUD: shows the window's document in the game's web
/// UI and hands it words, catalogue and state; keeps the HUD's additions in the game's HUD and hands
/// them the hint; tells the player; and hands on each command the pages send.</summary>
internal sealed class TrapPage
{
    /// <summary>The name the window's size is bound under.</summary>
    private const string UiSizeName = "TrapHub";

    private static readonly string Window = Resource("window.html");
    private static readonly string HudScript = Resource("hud.js");

    private readonly Action<string> _log;
    private readonly PageHost _host;

    /// <summary>The language of the words and the catalogue last handed to the HUD.</summary>
    private bool? _hudChinese;
    private TrapCatalog? _hudCatalog;

    public TrapPage(Action<string> log)
    {
        _log = log;
        _host = new PageHost(UiSizeName, PageCommand.Prefix, Hand);
    }

    /// <summary>Gets each command the pages send.</summary>
    public Action<PageCommand>? OnCommand { get; set; }

    public bool IsShown => _host.IsShown;

    public bool IsChinese => GameNames.IsChinese();

    public void Show() => _host.Show(Window);

    public void Hide() => _host.Hide();

    /// <summary>The window's words (a script from <see cref="PageWords"/>) and the catalogue's JSON.</summary>
    public void Catalog(string words, string catalog) =>
        _host.Run($"{words}window.__sltraphubCatalog&&__sltraphubCatalog({catalog});");

    /// <summary>The JSON of <see cref="TrapView"/>.</summary>
    public void State(string state) => _host.Run($"window.__sltraphubState&&__sltraphubState({state});");

    /// <summary>The JSON of <see cref="HudView"/> and how many traps need the player. The HUD's
    /// script goes in first where the HUD lacks it, and with it, or when they change, the words and
    /// the catalogue's names.</summary>
    public void Hud(string hint, int needs, TrapCatalog? catalog, bool isChinese)
    {
        if (_host.EnsureInHud(HudScript) || _hudChinese != isChinese || catalog != null && !ReferenceEquals(catalog, _hudCatalog))
        {
            _hudChinese = isChinese;
            _host.RunInHud(PageWords.Script(isChinese));
            _hudCatalog = catalog;
            if (catalog != null)
                _host.RunInHud($"window.__sltraphubCatalog&&__sltraphubCatalog({CatalogView.Write(catalog)});");
        }
        _host.RunInHud($"window.__sltraphubHud&&__sltraphubHud({hint},{needs});");
    }

    /// <summary>A notice to the player, from Trap Hub.</summary>
    public void Tell(string text) => NoticeManager.ShowTip(Texts.Source.Pick(IsChinese), text);

    private void Hand(string line)
    {
        if (PageCommand.Parse(line) is { } command)
            OnCommand?.Invoke(command);
        else
            _log("the page sent a line Trap Hub can't read: " + line);
    }

    private static string Resource(string name)
    {
        using var reader = new StreamReader(typeof(TrapPage).Assembly.GetManifestResourceStream(name)!);
        return reader.ReadToEnd();
    }
}
