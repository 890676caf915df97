/*
 * Plugin entry point. It binds the settings and builds the log, then builds a TrapSession from the
 * game, page and preset-file adapters. It applies patches and ties each group of settings to the
 * session through LiveSettings.Watch. The session's callbacks write the sound modes and the
 * re-bait flag back into their config entries. Sound patching is skipped when Quiet Traps is
 * loaded. Finally it hands the session to the TrapTicker component and starts a background warmup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using ExiledToolkit;
using ExiledToolkit.Game;
using ExiledToolkit.Kit;
using HarmonyLib;
using TrapHub.Adapters;
using TrapHub.Core;
using UnityEngine;

namespace TrapHub;

/// <summary>
/// Quiet Traps is a soft dependency: Trap Hub loads with or without it, and after it when it is
/// present.
/// </summary>
[BepInPlugin(Guid, "Trap Hub", Version)]
[BepInDependency(ToolkitGuid, ToolkitVersion)]
[BepInDependency(QuietTrapsGuid, BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BasePlugin
{
    /// <summary>
    /// Also serves as the Harmony id for every patch applied below.
    /// </summary>
    private const string Guid = "com.dev.lorrinex.traphub";
    private const string Version = "0.6.6";
    private const string ToolkitGuid = "com.dev.lorrinex.exiledtoolkit";
    private const string ToolkitVersion = ">=0.19.0";
    private const string QuietTrapsGuid = "com.dev.lorrinex.quiettraps";
    /// <summary>
    /// Kept in the BepInEx config folder (see the Path.Combine with Paths.ConfigPath below).
    /// </summary>
    private const string PresetFileName = "trap-hub.json";
    private const string LogFileName = "trap-hub.log";
    private const string UiSizeName = "TrapHub";

    public override void Load()
    {
        ModUiSize.Bind(Config, UiSizeName, null, null);

        // KeyCode.None leaves the key unbound until the user sets one.
        ConfigEntry<KeyCode> panelKey = Config.Bind("General", "PanelKey", KeyCode.None,
            "Key that opens and closes the Trap Hub window, used with Shift while PanelKeyShift is true. Unbound by default: the trap button in the HUD's tool column opens the window. Set a key here to open it from the keyboard too.\n打开和关闭 Trap Hub 窗口的按键。PanelKeyShift 为 true 时需同时按住 Shift。默认不绑定：HUD 工具栏中的陷阱按钮可以打开窗口。在这里设置按键后，也可以用键盘打开。");
        ConfigEntry<bool> panelKeyShift = Config.Bind("General", "PanelKeyShift", true,
            "When true, the window opens with Shift and PanelKey together, so PanelKey alone is free for Check traps. Set it to false to open the window with PanelKey alone.\n设为 true 时，需同时按住 Shift 和 PanelKey 才会打开窗口，单按 PanelKey 留给巡查陷阱。设为 false 则单按 PanelKey 即可打开窗口。");
        ConfigEntry<KeyCode> checkKey = Config.Bind("General", "CheckKey", KeyCode.None,
            "Key that checks every trap at once: collects every catch, then baits every empty trap from its preset. Unbound by default: the Check traps button in the HUD's Home Traps list does the same. Set a key here to check traps from the keyboard too.\n一键巡查所有陷阱的按键：先拾取所有猎物，再按预设为空陷阱布饵。默认不绑定：HUD 家中陷阱列表里的巡查按钮可以做同样的事。在这里设置按键后，也可以用键盘巡查。");
        ConfigEntry<bool> rebaitOnCheck = Config.Bind("General", "RebaitOnCheck", true,
            "When true, Check traps also baits every trap it empties, in the same trip. When false, it baits only traps that are already empty. The Re-bait box beside the Check traps button in the HUD's Home Traps list sets this too.\n设为 true 时，巡查陷阱会在同一趟中为拾取后的陷阱补饵。设为 false 时，只为本来就空着的陷阱布饵。HUD 家中陷阱列表里巡查按钮旁的「布饵」勾选框也会修改此项。");

        // The session's sound callback indexes this dictionary by group, so every group it reports
        // must have an entry here.
        Dictionary<SoundGroup, ConfigEntry<string>> sounds = new()
        {
            [SoundGroup.LiveCaptureCage] = BindSound("LiveCaptureCage", "the Live Capture Cage", "「活捉笼」"),
            [SoundGroup.SimpleBirdNet] = BindSound("SimpleBirdNet", "the Simple Bird Net", "「简易捕鸟网」"),
            [SoundGroup.OtherTraps] = BindSound("OtherTraps", "the Simple Mousetrap, Iron Animal Trap and Auto Trap Cage (the game gives all three one sound)", "「简易捕鼠夹」、「铁制捕兽夹」和「自动诱捕笼」（游戏中这三种陷阱使用同一个声音）"),
        };

        ConfigEntry<bool> logToFile = Config.Bind("Diagnostics", "LogToFile", false, new ConfigDescription(
            "When true, what Trap Hub does is also written to BepInEx\\trap-hub.log, which is kept between game starts. Turn it on when reporting a problem.\n设为 true 时，Trap Hub 的操作也会写入 BepInEx\\trap-hub.log，该文件在重启游戏后保留。报告问题时再打开。",
            null, "ModManager.Advanced"));

        ModLog log = new(Log, LogFileName);
        // Turns file logging on or off to follow the setting, without a restart.
        LiveSettings.Watch<bool>(logToFile, isOn => log.IsFileOn = isOn);

        PatchKit patches = new(new Harmony(Guid), log.Write, 1);
        // Checked once at load, and this decides for the whole run whether Trap Hub or Quiet Traps
        // owns the catch sounds.
        bool isSoundsElsewhere = IL2CPPChainloader.Instance.Plugins.ContainsKey(QuietTrapsGuid);

        // The two lambdas write the session's choices into config entries, which BepInEx saves, so
        // they persist between starts.
        TrapSession session = new(
            new GameTraps(log.Write),
            new TrapPage(log.Write),
            new PresetFileOnDisk(Path.Combine(Paths.ConfigPath, PresetFileName), log.Write),
            (group, mode) => sounds[group].Value = Sounds.ModeName(mode),
            isOn => rebaitOnCheck.Value = isOn,
            log.Write);

        log.Write("===== Trap Hub " + Version + " started");
        GameKeys.Apply(patches);
        // When Quiet Traps is present, SoundGate is neither patched here nor given modes in the
        // sound watch below.
        if (isSoundsElsewhere)
        {
            log.Write("Quiet Traps is installed, so it handles the catch sounds and Trap Hub's sound settings are not used");
        }
        else
        {
            SoundGate.Apply(patches);
        }

        // One watch covers all three entries, so a change to any of them reapplies the window key,
        // its Shift flag and the check key together.
        LiveSettings.Watch(() =>
        {
            session.UseControls(panelKey.Value, panelKeyShift.Value, checkKey.Value);
            log.Write($"window key {(panelKeyShift.Value ? "Shift+" : "")}{panelKey.Value}, check key {checkKey.Value}");
        }, new ConfigEntryBase[] { panelKey, panelKeyShift, checkKey });

        LiveSettings.Watch(() =>
        {
            session.UseRebaitOnCheck(rebaitOnCheck.Value);
            log.Write("re-bait on check " + (rebaitOnCheck.Value ? "on" : "off"));
        }, new ConfigEntryBase[] { rebaitOnCheck });

        LiveSettings.Watch(() =>
        {
            // Each stored string is parsed back into a mode. The AcceptableValueList in BindSound
            // limits the entries to known mode names.
            Dictionary<SoundGroup, SoundMode> modes = sounds.ToDictionary(pair => pair.Key, pair => Sounds.ParseMode(pair.Value.Value));
            if (!isSoundsElsewhere)
            {
                SoundGate.Use(modes);
            }

            // The session still receives the modes when Quiet Traps handles the sounds, together
            // with a flag saying they are not in force.
            session.UseSounds(modes, isSoundsElsewhere);
            log.Write("catch sounds: " + string.Join(", ", modes.Select(pair => $"{pair.Key} {Sounds.ModeName(pair.Value)}")));
        }, sounds.Values.Cast<ConfigEntryBase>().ToArray());

        // Static fields let the ticker reach the session and the log even though AddComponent
        // takes no constructor arguments.
        TrapTicker.Session = session;
        TrapTicker.Log = log.Write;
        AddComponent<TrapTicker>();

        // Warmup runs off the main thread. Reading task.Exception in the fault-only continuation
        // marks a failure as observed, so it is not raised as an unobserved task exception.
        Task.Run(() => Warmup.Run())
            .ContinueWith(task => task.Exception, TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// Binds one catch-sound setting under Sounds. It defaults to Normal and accepts only the known
    /// mode names.
    /// </summary>
    private ConfigEntry<string> BindSound(string key, string englishTrap, string chineseTrap)
    {
        return Config.Bind("Sounds", key, Sounds.ModeName(SoundMode.Normal), new ConfigDescription(
            $"The sound {englishTrap} makes while it holds a catch. Normal: plays like it normally does. Once: plays for 3 seconds, then stops. Muted: never plays. Not used while Quiet Traps is installed.\n{chineseTrap}捕获猎物后发出的声音。Normal：正常播放。Once：播放 3 秒后停止。Muted：不播放。安装了 Quiet Traps 时不生效。",
            new AcceptableValueList<string>(Sounds.ModeNames.ToArray())));
    }
}
