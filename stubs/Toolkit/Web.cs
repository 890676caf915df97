// Working replacement for the parts of ExiledToolkit.Web that the plug-in calls, written from its
// callers: safe script text, the game's icons on disk, and the page host that shows a mod's window
// in the game's web UI, runs scripts in it or in the HUD, and hands over the page's chat lines.
using System.Text.Json;
using BepInEx;
using ExiledToolkit.Kit;
using GameCore.HotUpdate;
using GameCore.HotUpdate.UI;

namespace ExiledToolkit.Web;

public static class JsText
{
    /// <summary>A JavaScript string literal of the text, safe inside a script tag.</summary>
    public static string Literal(string? text) => JsonSerializer.Serialize(text ?? "");
}

/// <summary>The game's icon files by name.</summary>
public sealed class IconIndex(IReadOnlyDictionary<string, string> files)
{
    public static readonly IconIndex Empty = new(new Dictionary<string, string>());

    /// <summary>The address of the icon a game path names, by its file name; null when there is none.</summary>
    public string? Resolve(string? name) => name == null ? null : files.GetValueOrDefault(Path.GetFileNameWithoutExtension(name));
}

public static class WebIcons
{
    /// <summary>Scans the game's icon folder off the main thread; the note says what it found.</summary>
    public static Task<(IconIndex Icons, string Note)> StartScan() => Task.Run(() =>
    {
        var folder = Path.Combine(Paths.GameRootPath, "icons");
        if (!Directory.Exists(folder))
            return (IconIndex.Empty, $"no icons at {folder}, so pages show names only");
        var files = new Dictionary<string, string>();
        foreach (var file in Directory.EnumerateFiles(folder, "*.png", SearchOption.AllDirectories))
            files.TryAdd(Path.GetFileNameWithoutExtension(file), new Uri(file).AbsoluteUri);
        return (new IconIndex(files), $"{files.Count} icons found at {folder}");
    });
}

/// <summary>A mod's page: its window in the game's web UI, its script in the HUD, and the chat
/// lines its pages send that start with the mod's prefix.</summary>
public sealed class PageHost
{
    private readonly string _sizeName;
    private WebView? _hud;

    public PageHost(string sizeName, string prefix, Action<string> onLine)
    {
        _sizeName = sizeName;
        ChatManager.MessageSent += line =>
        {
            if (line.StartsWith(prefix, StringComparison.Ordinal))
                onLine(line);
        };
    }

    public bool IsShown => WebUi.Window.Document != null;

    public void Show(string html)
    {
        WebUi.Window.Load(html);
        WebUi.Window.RunScript($"document.documentElement.style.zoom='{ModUiSize.Percent(_sizeName)}%';");
    }

    public void Hide() => WebUi.Window.Unload();

    public void Run(string script) => WebUi.Window.RunScript(script);

    /// <summary>Runs the script in the HUD, once in each HUD the game makes; true when it ran now.</summary>
    public bool EnsureInHud(string script)
    {
        if (_hud == WebUi.Hud)
            return false;
        _hud = WebUi.Hud;
        _hud.RunScript(script);
        return true;
    }

    public void RunInHud(string script) => WebUi.Hud.RunScript(script);
}
