// Working replacement for the parts of ExiledToolkit.Game that the plug-in calls, written from its
// callers: patches through Harmony, the game's singletons and the game's names.
using GameCore;
using GameCore.HotUpdate;
using HarmonyLib;

namespace ExiledToolkit.Game;

/// <summary>Patches a game method; a patch that fails is logged with what it costs the player.</summary>
public sealed class PatchKit(Harmony harmony, Action<string> log, int priority)
{
    public bool Patch(Type patches, Type target, string method, Type[]? parameters, string? prefix, string? postfix,
        string? finalizer, string gives, string losesWithout)
    {
        try
        {
            var original = AccessTools.Method(target, method, parameters) ?? throw new MissingMethodException(target.FullName, method);
            harmony.Patch(original, Hook(patches, prefix), Hook(patches, postfix), null, Hook(patches, finalizer));
            log($"patched {target.Name}.{method}: {gives}");
            return true;
        }
        catch (Exception ex)
        {
            log($"could not patch {target.Name}.{method}, so {losesWithout}: {ex.Message}");
            return false;
        }
    }

    private HarmonyMethod? Hook(Type patches, string? name) =>
        name == null ? null : new HarmonyMethod(AccessTools.Method(patches, name)) { priority = priority };
}

public static class GameSingleton
{
    /// <summary>The game's instance of T, or null while it has none.</summary>
    public static T? Existing<T>() where T : class => Singleton<T>.Instance;
}

public static class GameNames
{
    /// <summary>Whether the game is set to Chinese.</summary>
    public static bool IsChinese() => GameSingleton.Existing<ConfigManager>()?.Language.StartsWith("zh", StringComparison.Ordinal) == true;

    /// <summary>The game's text for a key in its language; null when the key is empty or has none.</summary>
    public static string? Translate(ConfigManager config, string? key) => NonEmpty(key) is { } found ? NonEmpty(config.GetText(found)) : null;

    public static string? NonEmpty(string? text) => string.IsNullOrWhiteSpace(text) ? null : text;

    public static string? ItemName(ConfigManager config, Config_Item? item) =>
        item == null ? null : Translate(config, item.Name) ?? NonEmpty(item.Name_Local);
}
