using BepInEx;
using BepInEx.Logging;
using GameCore;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.UI;
using TrapHub.Core;
using UnityEngine;

namespace TrapHub.Tests;

/// <summary>The plug-in as BepInEx loads it, once for the whole run, over the world file loaded
/// afresh for each test; the player's notices and the log as they come.</summary>
internal sealed class Host
{
    public static readonly string Root = Directory.CreateTempSubdirectory("traphub-").FullName;
    public static string PresetPath => Path.Combine(Paths.ConfigPath, "trap-hub.json");
    private static readonly List<string> AllTips = [], AllLogs = [];

    private static readonly Lazy<Plugin> Loaded = new(() =>
    {
        Paths.BepInExRootPath = Path.Combine(Root, "BepInEx");
        NoticeManager.Shown += (_, text) => AllTips.Add(text);
        ManualLogSource.Logged += AllLogs.Add;
        var plugin = new Plugin();
        plugin.Load();
        return plugin;
    });

    public readonly BattleLogicWorld Game;

    /// <summary>A fresh world, a fresh preset file, the plug-in's settings as they load, and the
    /// catalogue read.</summary>
    public Host(string? presets = null)
    {
        Game = World.Load();
        var plugin = Loaded.Value;
        foreach (var (section, key, value) in new[] { ("General", "PanelKey", "None"), ("General", "CheckKey", "None"),
            ("General", "PanelKeyShift", "true"), ("General", "RebaitOnCheck", "true"), ("Diagnostics", "LogToFile", "false") })
            Set(section, key, value);
        foreach (var key in new[] { "LiveCaptureCage", "SimpleBirdNet", "OtherTraps" })
            Set("Sounds", key, "Normal");
        if (WebUi.Window.Document != null)
            Chat("close");
        // A fresh file, read by the session at an edit.
        File.Delete(PresetPath);
        Chat("allow|0|1");
        if (presets != null)
            File.WriteAllText(PresetPath, presets);
        for (var tries = 0; tries < 400 && !Hud.Contains("\"ready\":true"); tries++)
        {
            Frame();
            Thread.Sleep(2);
        }
        AllTips.Clear();
        AllLogs.Clear();
    }

    public static Plugin Plugin => Loaded.Value;
    public IReadOnlyList<string> Tips => AllTips;
    public IReadOnlyList<string> Logs => AllLogs;
    public string Tip => AllTips.Count > 0 ? AllTips[^1] : "";

    /// <summary>The last script the HUD and the window were handed.</summary>
    public static string Hud => WebUi.Hud.Scripts.LastOrDefault() ?? "";
    public static string Window => WebUi.Window.Scripts.LastOrDefault() ?? "";

    public void Set(string section, string key, string value) => Plugin.Config[section, key].SetSerializedValue(value);

    /// <summary>A line the page sends through the game's chat, then a frame.</summary>
    public void Chat(string command)
    {
        ChatManager.SendChatMessage(PageCommand.Prefix + command);
        Frame();
    }

    public void Frame(params KeyCode[] keys) => PlayerLoop.Frame(0.1f, keys);

    public void Wait(float seconds)
    {
        for (var time = 0f; time < seconds; time += 0.1f)
            Frame();
    }

    public PlacedTrap Trap(long id) => Game._TrapManager.GetTrapById(id)!;

    public int Count(int itemId) => Game._ItemManager.Items.Where(item => item.ItemConfigId == itemId).Sum(item => item.ItemCount);

    public bool IsQueued(long trapId, int action = TrapManager.PickupPrey) => Game._ActionManager.HasActionInQueue(1, action, trapId);
}
