// Working replacement for the parts of ExiledToolkit.Kit (the toolkit the plug-in depends on) that
// the plug-in calls, written from its callers: texts in two languages, the mod's log, live
// settings, the UI size setting and work sliced over frames.
using System.Diagnostics;
using System.Globalization;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace ExiledToolkit.Kit;

/// <summary>One text in English and Chinese; <c>{0}</c>, <c>{1}</c>… are filled by <see cref="Say"/>.</summary>
public sealed class Phrase(string english, string chinese)
{
    public string Pick(bool isChinese) => isChinese ? chinese : english;

    public string Say(bool isChinese, params object[] args) => string.Format(CultureInfo.InvariantCulture, Pick(isChinese), args);
}

/// <summary>A text with a one-item and a many-item wording; the count is always <c>{0}</c>.</summary>
public sealed class Counted(Phrase one, Phrase many)
{
    public string Say(bool isChinese, int count, params object[] more) => (count == 1 ? one : many).Say(isChinese, [count, .. more]);
}

/// <summary>The mod's log: BepInEx's, and while <see cref="IsFileOn"/> also a file in the BepInEx folder.</summary>
public sealed class ModLog(ManualLogSource source, string fileName)
{
    private readonly object _file = new();

    public bool IsFileOn { get; set; }

    public void Write(string line)
    {
        source.LogInfo(line);
        if (!IsFileOn)
            return;
        try
        {
            lock (_file)
                File.AppendAllText(Path.Combine(Paths.BepInExRootPath, fileName), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
        }
        catch (IOException ex) { source.LogInfo($"could not write {fileName}: {ex.Message}"); }
    }
}

public static class LiveSettings
{
    /// <summary>Applies the entry's value now and on every change.</summary>
    public static void Watch<T>(ConfigEntry<T> entry, Action<T> apply) => Watch(() => apply(entry.Value), [entry]);

    /// <summary>Runs now and whenever any of the entries changes.</summary>
    public static void Watch(Action apply, ConfigEntryBase[] entries)
    {
        apply();
        foreach (var entry in entries)
            entry.SettingChanged += (_, _) => apply();
    }
}

/// <summary>The size of a mod's window, in percent, kept in the mod's config.</summary>
public static class ModUiSize
{
    private static readonly Dictionary<string, ConfigEntry<int>> Sizes = [];

    public static ConfigEntry<int> Bind(ConfigFile config, string name, string? section, int? defaultPercent) =>
        Sizes[name] = config.Bind(section ?? "UI", name + "Size", defaultPercent ?? 100,
            $"How large the {name} window is, in percent of its usual size.");

    public static int Percent(string name) => Sizes.TryGetValue(name, out var size) ? size.Value : 100;
}

/// <summary>Steps run a slice at a time: a step yields true when it did work, false when it must wait for a later frame.</summary>
public sealed class SlicedJob(IEnumerable<bool> steps, double sliceMilliseconds)
{
    private readonly IEnumerator<bool> _steps = steps.GetEnumerator();

    public bool IsDone { get; private set; }

    /// <summary>Runs steps until the slice is spent or a step waits; true once every step has run.</summary>
    public bool Run()
    {
        var clock = Stopwatch.StartNew();
        while (!IsDone && clock.Elapsed.TotalMilliseconds < sliceMilliseconds)
        {
            if (!_steps.MoveNext())
                IsDone = true;
            else if (!_steps.Current)
                break;
        }
        return IsDone;
    }
}
