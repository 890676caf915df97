// The host's part: plays BepInEx and the game for the plug-in. Loads a world file into the game
// stand-in, makes the plug-in with its config under ./run, calls Load, runs frames, and carries out
// the lines typed on standard input. Prints what the player would see, and keeps the window's and
// the last document each of the window and the HUD showed, with the scripts run in them, as
// run/window.html and run/hud.html.
using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using GameCore;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.UI;
using GameCore.StandIn;
using UnityEngine;

if (args.Length == 0 || !File.Exists(args[0]))
{
    Console.Error.WriteLine("usage: dotnet run --project example -- stubs/<world file> [--quiet-traps]");
    return 2;
}

const float FrameSeconds = 0.1f;
var run = Path.GetFullPath("run");
Paths.BepInExRootPath = Path.Combine(run, "BepInEx");
if (args.Contains("--quiet-traps"))
    IL2CPPChainloader.Instance.Plugins["com.dev.lorrinex.quiettraps"] = new("com.dev.lorrinex.quiettraps", "Quiet Traps");

ManualLogSource.Logged += line => Console.WriteLine("log: " + line);
NoticeManager.Shown += (source, text) => Console.WriteLine($"tip: {source}: {text}");
AudioManager.Started += sound => Console.WriteLine($"sound: {sound.Path} plays");
AudioManager.Stopped += sound => Console.WriteLine($"sound: {sound.Path} stops at {Time.time:0.0} s");
WebView.Changed += (view, what) =>
{
    Console.WriteLine($"{view.Name}: {(what.Length > 160 ? what[..160] + "…" : what)}");
    if (view.Document != null)
        File.WriteAllText(Path.Combine(run, view.Name + ".html"), view.Page());
};

Directory.CreateDirectory(run);
WorldFile.Load(args[0]);
var plugin = new TrapHub.Plugin();
plugin.Load();
Frames(20);

while (Console.ReadLine() is { } line)
{
    var (verb, rest) = line.Trim().Split(' ', 2) is [var first, .. var others] ? (first, others.FirstOrDefault() ?? "") : ("", "");
    var keys = new List<KeyCode>();
    switch (verb)
    {
        case "chat":
            ChatManager.SendChatMessage(rest);
            break;
        case "key":
            foreach (var name in rest.Split('+'))
                keys.Add(name.Trim() == "Shift" ? KeyCode.LeftShift : Enum.Parse<KeyCode>(name.Trim(), true));
            break;
        case "typing":
            Singleton<HotKeyManager>.Instance!._isTextInputActive = rest == "on";
            break;
        case "set" when rest.Split(' ', 2) is [var entry, var value] && entry.Split('.', 2) is [var section, var key]:
            plugin.Config[section, key].SetSerializedValue(value);
            break;
        case "wait":
            Frames((int)Math.Round(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) / FrameSeconds));
            continue;
        case "sound":
            if (AudioManager.PlaySound(rest) == null)
                Console.WriteLine($"sound: {rest} does not play");
            break;
        case "move" when rest.Split(' ') is [var map, var x, var y, var z]:
            WorldFile.Move(int.Parse(map), float.Parse(x), float.Parse(y), float.Parse(z));
            break;
        case "" or "#":
            continue;
        default:
            Console.WriteLine("? chat <text> | key [Shift+]<KeyCode> | typing on|off | set <Section>.<Key> <value> | wait <seconds> | sound <event path> | move <map> <x> <y> <z>");
            continue;
    }
    PlayerLoop.Frame(FrameSeconds, [.. keys]);
}
return 0;

// Frames of game time, with a moment of real time each for the work off the main thread.
static void Frames(int count)
{
    for (var frame = 0; frame < count; frame++)
    {
        PlayerLoop.Frame(FrameSeconds);
        Thread.Sleep(5);
    }
}
