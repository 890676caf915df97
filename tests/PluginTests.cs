/*
 * Drives each player-facing job end to end through Host: chat commands, key presses on frames,
 * setting changes and waits. Each test then reads back the window and HUD scripts, the tip shown,
 * trap and item state and the preset file. The trap ids 1001 to 1008 refer to the same traps,
 * catches, floors and durability in every test. Many tests first send AllBait, since what a check,
 * a bait pass or the HUD offers depends on which baits are allowed.
 */
using GameCore;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.UI;
using GameCore.StandIn;
using TrapHub.Adapters;
using TrapHub.Core;
using ExiledToolkit.Web;
using UnityEngine;

namespace TrapHub.Tests;

/// <summary>The jobs, driven as the player drives them: commands through the game's chat, keys,
/// frames and settings, over the plug-in as Plugin.Load joins it.</summary>
public class PluginTests
{
    /// <summary>
    /// Allows five bait ids at once, so later steps aren't held back by the allow list.
    /// </summary>
    private const string AllBait = "allow|1|201,202,203,204,206";

    [Fact]
    public void J2_the_trap_button_the_key_and_close_open_and_close_the_window()
    {
        var host = new Host();
        host.Chat("toggle");
        Assert.NotNull(WebUi.Window.Document);
        host.Chat("toggle");
        Assert.Null(WebUi.Window.Document);

        // With the panel key set to F7, F7 alone leaves the window closed, and F7 with left shift
        // opens it.
        host.Set("General", "PanelKey", "F7");
        host.Frame(KeyCode.F7);
        Assert.Null(WebUi.Window.Document);
        host.Frame(KeyCode.F7, KeyCode.LeftShift);
        Assert.NotNull(WebUi.Window.Document);
        host.Chat("close");
        Assert.Null(WebUi.Window.Document);
    }

    [Fact]
    public void J3_the_window_shows_the_traps_or_why_it_cannot()
    {
        var host = new Host();
        host.Chat("toggle");
        Assert.Contains(WebUi.Window.Scripts, script => script.Contains("__sltraphubCatalog({\"types\":[{\"id\":1,\"name\":\"Simple Mousetrap\""));
        // Of eight traps, four hold prey, four lack bait, two are worn and one is halted. Four
        // have a catch to take, one of them on the player's floor.
        Assert.Contains("\"counts\":{\"total\":8,\"prey\":4,\"noBait\":4,\"worn\":2,\"halted\":1,\"take\":4,\"takeFloor\":1,\"rebait\":0}", Host.Window);

        WorldFile.Move(7, 0, 0, 0);
        // The window is refreshed over time, so the test waits just over a second before the away
        // note shows. The HUD only says it isn't ready.
        host.Wait(1.1f);
        Assert.Contains("{\"ready\":false,\"note\":\"Can\\u0027t manage traps right now: you are away from home.\"", Host.Window);
        Assert.Contains("{\"ready\":false}", Host.Hud);
    }

    [Fact]
    public void J4_check_collects_every_catch_then_baits_and_refills()
    {
        var host = new Host();
        host.Chat(AllBait);
        host.Chat("checkall");

        // Every trap holding a catch is queued for taking, whatever its floor.
        Assert.All(new long[] { 1001, 1003, 1006, 1007 }, id => Assert.True(host.IsQueued(id)));
        // The cellar's trap is refilled with cheese; the kitchen's would break on its next catch;
        // the first preset takes universal bait only, which nets don't take.
        Assert.Equal(new[] { 201, 201, 0, 0, 0 }, new long[] { 1001, 1002, 1003, 1006, 1008 }.Select(id => host.Trap(id).BaitItemConfigId));
        // One cheese unit is left after the two baits.
        Assert.Equal(1, host.Count(201));
        // The two traps left without bait are the nets 1006 and 1008. The kitchen trap is skipped
        // for wear, not for bait.
        Assert.Equal("Check x6 2 traps had no allowed bait left.", host.Tip);
    }

    [Fact]
    public void J4_this_floor_only_and_the_check_key_stay_on_the_players_floor_or_go_everywhere()
    {
        var host = new Host();
        host.Chat(AllBait);
        // This floor only queues just the catch on the player's floor. The check key then reaches
        // the cellar's trap too, because it has no floor limit.
        host.Chat("checkfloor");
        Assert.True(host.IsQueued(1003));
        Assert.False(host.IsQueued(1001));
        Assert.Equal("Check x1", host.Tip);

        host.Set("General", "CheckKey", "F8");
        host.Frame(KeyCode.F8);
        Assert.True(host.IsQueued(1001));
    }

    [Fact]
    public void J5_collect_only_takes_without_baiting()
    {
        var host = new Host();
        host.Chat("takefloor");
        Assert.Equal("Collecting from 1 trap.", host.Tip);
        // Trap 1003 is already queued by takefloor, so takeall reports only the other three. A
        // second takeall finds every catch queued and reports the four already waiting.
        host.Chat("takeall");
        Assert.Equal("Collecting from 3 traps on 2 floors.", host.Tip);
        Assert.True(host.IsQueued(1007));
        host.Chat("takeall");
        Assert.Equal("No new catches to collect. Already queued: 4.", host.Tip);
        // Collecting never baits, so the empty trap 1002 stays at bait 0.
        Assert.Equal(0, host.Trap(1002).BaitItemConfigId);
    }

    [Fact]
    public void J6_bait_only_baits_every_trap_that_can_take_bait()
    {
        var host = new Host();
        host.Chat("allow|1|201");
        host.Chat("rebaitall");
        // Only cheese is allowed, so net 1008 stays empty.
        Assert.Equal((201, 201, 0), (host.Trap(1001).BaitItemConfigId, host.Trap(1002).BaitItemConfigId, host.Trap(1008).BaitItemConfigId));
        Assert.Equal("Baited 2 traps. 2 traps had no allowed bait left.", host.Tip);
        host.Chat("allow|0|201");
        // Once cheese is blocked again there is nothing to bait with, and the tip only reports the
        // traps left without bait.
        host.Chat("rebaitall");
        Assert.Equal("2 traps had no allowed bait left.", host.Tip);
    }

    [Fact]
    public void J7_one_trap_is_taken_rebaited_or_dismantled()
    {
        var host = new Host();
        host.Chat(AllBait);
        host.Chat("take|1001");
        Assert.True(host.IsQueued(1001));
        Assert.Equal("Collecting from 1 trap.", host.Tip);
        host.Chat("rebait|1002");
        Assert.Equal("Simple Mousetrap baited with Cheese.", host.Tip);
        // A second rebait on the same trap is refused because its bait is now set.
        host.Chat("rebait|1002");
        Assert.Equal("Simple Mousetrap already has bait.", host.Tip);
        host.Chat("dismantle|1004");
        // Dismantle queues the trap under the game's own dismantle action rather than as a take.
        Assert.True(host.IsQueued(1004, TrapManager.Dismantle));
        Assert.Equal("Dismantling Iron Animal Trap.", host.Tip);
        // An id that no trap has gives the gone message.
        host.Chat("take|999");
        Assert.Equal("That trap is gone.", host.Tip);
    }

    [Fact]
    public void J7_an_action_the_game_refuses_is_told()
    {
        var host = new Host();
        host.Chat(AllBait);
        // The game stops taking cheese in mousetraps after the catalogue was read.
        Singleton<ConfigManager>.Instance!._Config_Trap_Dict![1].Bait_id!.Remove(201);
        // The plug-in's catalogue still lists cheese for type 1, so the request reaches the game,
        // which refuses it. The tip names the trap type and the trap stays unbaited.
        host.Chat("rebait|1002");
        Assert.Equal("The game would not do that for Simple Mousetrap.", host.Tip);
        Assert.Equal(0, host.Trap(1002).BaitItemConfigId);
    }

    [Fact]
    public void J8_traps_get_their_own_preset_or_their_types_but_not_without_a_save()
    {
        var host = new Host();
        // With no id given, the new preset takes the next free one, p2, which the assign below
        // relies on.
        host.Chat("savepreset|{\"name\":\"Meat\",\"steps\":[{\"item\":203}],\"types\":[]}");
        host.Chat("assign|p2|1003,1004");
        Assert.Equal("2 traps now use Meat.", host.Tip);
        // Overrides are written to the preset file keyed by trap id.
        Assert.Contains("\"1003\": \"p2\"", File.ReadAllText(Host.PresetPath));
        // An empty preset id puts the trap back on its type's default.
        host.Chat("assign||1003");
        Assert.Equal("1 trap now uses its type\u0027s default.", host.Tip);

        // Without a save key there is nowhere to hang an override, so the assign is refused with
        // the no-save wording.
        host.Game.SaveKey = null;
        host.Chat("assign|p2|1003");
        Assert.Equal(Texts.NoSave.Pick(false), host.Tip);
    }

    [Fact]
    public void J9_presets_are_saved_and_deleted_in_the_file_and_hand_edits_count()
    {
        var host = new Host();
        host.Chat("savepreset|{\"name\":\"Cheese first\",\"steps\":[{\"item\":201,\"keep\":1}],\"source\":\"bag\",\"auto\":\"nearby\",\"types\":[1]}");
        Assert.Equal("Preset Cheese first saved.", host.Tip);
        var book = PresetJson.ReadBook(File.ReadAllText(Host.PresetPath))!;
        Assert.Equal(new[] { "Any universal bait", "Cheese first" }, book.Presets.Select(preset => preset.Name));
        // Listing type 1 in the saved preset made p2 type 1's default.
        Assert.Equal("p2", book.TypeDefaults[1]);

        // The name is changed on disk outside the plug-in. The delete message then uses the new
        // name, so the file is read again before the edit.
        File.WriteAllText(Host.PresetPath, File.ReadAllText(Host.PresetPath).Replace("Cheese first", "By hand"));
        host.Chat("deletepreset|p2");
        Assert.Equal("Preset By hand deleted.", host.Tip);
        Assert.Single(PresetJson.ReadBook(File.ReadAllText(Host.PresetPath))!.Presets);

        // Text that isn't a preset object is refused with a message.
        host.Chat("savepreset|[not a preset");
        Assert.Equal("That preset could not be read.", host.Tip);
    }

    [Fact]
    public void J9_a_file_that_cannot_be_read_or_written_is_told()
    {
        // The file is seeded with text that isn't JSON.
        var host = new Host("{ broken");
        host.Chat(AllBait);
        Assert.Equal(Texts.NotRead.Pick(false), host.Tip);
        // The unreadable file is left exactly as it was rather than being overwritten.
        Assert.Equal("{ broken", File.ReadAllText(Host.PresetPath));

        // A file under a file can't be written: the change lasts in memory.
        var blocked = new PresetFileOnDisk(Path.Combine(Host.PresetPath, "trap-hub.json"), _ => { });
        // The edit's own message is returned with the not-saved wording appended.
        Assert.Equal("1 bait allowed. " + Texts.NotSaved.Pick(false), blocked.Edit(book => new BookEdit(book.Allow([201], true), "1 bait allowed."), false));
        // The book still shows cheese allowed, read from memory.
        Assert.Contains(201, blocked.Book(false).Allowed);
    }

    [Fact]
    public void J10_baits_are_allowed_and_blocked()
    {
        var host = new Host();
        host.Chat("allow|1|201,204");
        Assert.Equal("2 baits allowed.", host.Tip);
        host.Chat("allow|0|204");
        Assert.Equal("1 bait blocked.", host.Tip);
        // Cheese was allowed and carrot allowed then blocked, so the file ends with cheese alone.
        Assert.Equal(new[] { 201 }, PresetJson.ReadBook(File.ReadAllText(Host.PresetPath))!.Allowed);
    }

    [Fact]
    public void J11_catch_sounds_play_normally_once_or_not_at_all()
    {
        var host = new Host();
        const string Cage = "event:/UI/xianjing_bushoulong", Net = "event:/UI/xianjing_buniaolong";
        host.Chat("sound|cage|once");
        host.Chat("sound|net|muted");
        // The net group is named Simple Bird Net in the tip, and cage is stored as the
        // LiveCaptureCage setting.
        Assert.Equal("Simple Bird Net: Muted.", host.Tip);
        Assert.Equal("Once", Host.Plugin.Config["Sounds", "LiveCaptureCage"].BoxedValue);

        // Playing a muted group's event returns null, while a once group still returns a playing
        // sound.
        var cage = AudioManager.PlaySound(Cage);
        var other = AudioManager.PlaySound("event:/UI/click");
        Assert.Null(AudioManager.PlaySound(Net));
        // The once sound is still playing at 2.5 seconds and has stopped by 3.5, while the
        // unrelated click keeps playing.
        host.Wait(2.5f);
        Assert.True(cage.IsPlaying);
        host.Wait(1);
        Assert.False(cage.IsPlaying);
        Assert.True(other.IsPlaying);
    }

    [Fact]
    public void J11_sounds_are_left_to_Quiet_Traps_when_it_is_there()
    {
        var host = new Host();
        // Marking sounds as handled elsewhere makes a sound command answer with that wording.
        TrapTicker.Session!.UseSounds(new Dictionary<SoundGroup, SoundMode>(), isElsewhere: true);
        host.Chat("sound|cage|muted");
        Assert.Equal(Texts.SoundsElsewhere.Pick(false), host.Tip);
    }

    [Fact]
    public void J12_the_rebait_box_sets_whether_a_check_refills()
    {
        var host = new Host();
        host.Chat(AllBait);
        host.Chat("checkrebait|0");
        // The box writes the RebaitOnCheck setting.
        Assert.Equal(false, Host.Plugin.Config["General", "RebaitOnCheck"].BoxedValue);
        host.Chat("checkall");
        // With refill off, cellar trap 1001 keeps no bait after its catch is queued, while the
        // empty 1002 is still baited.
        Assert.Equal((0, 201), (host.Trap(1001).BaitItemConfigId, host.Trap(1002).BaitItemConfigId));
        // The HUD mirrors the setting.
        Assert.Contains("\"rebait\":false", Host.Hud);
    }

    [Fact]
    public void J13_auto_rebait_baits_empty_traps_and_backs_off_from_refused_ones()
    {
        var host = new Host();
        host.Chat(AllBait);
        // Giving id p1 replaces the first preset. With auto set to always on types 1 and 4, traps
        // are baited without any command.
        host.Chat("savepreset|{\"id\":\"p1\",\"name\":\"Auto\",\"steps\":[{\"item\":202}],\"lastResort\":false,\"auto\":\"always\",\"types\":[1,4]}");
        // Just over a second is enough for one pass.
        host.Wait(1.1f);
        Assert.All(new long[] { 1001, 1002, 1006, 1008 }, id => Assert.Equal(202, host.Trap(id).BaitItemConfigId));
        Assert.Equal("Auto re-bait: baited 4 traps.", host.Tip);

        // Out of grain: the cellar trap's bait is used up, it is refused, and left alone for a minute.
        host.Game._ItemManager.Items.RemoveAll(item => item.ItemConfigId == 202);
        host.Trap(1001).BaitItemConfigId = 0;
        host.Wait(1.1f);
        host.Game._ItemManager.Items.Add(new ItemEntity { InstanceId = 6000, ItemConfigId = 202, ItemCount = 5, OwnerId = 1 });
        // The grain is back, yet 30 seconds later the refused trap is still skipped.
        host.Wait(30);
        Assert.Equal(0, host.Trap(1001).BaitItemConfigId);
        // After 61 seconds in all the back-off has passed, and the trap is baited again.
        host.Wait(31);
        Assert.Equal(202, host.Trap(1001).BaitItemConfigId);
    }

    [Fact]
    public void J14_the_HUD_hints_what_the_next_check_does()
    {
        var host = new Host();
        host.Chat(AllBait);
        // The HUD lists catches by prey and room, baits by bait and room, refills by bait alone,
        // and skips by type, room and reason.
        Assert.Contains("{\"prey\":304,\"room\":\"Kitchen\",\"n\":1}", Host.Hud);
        Assert.Contains("\"bait\":[{\"bait\":201,\"room\":\"Storeroom\",\"n\":1}],\"refill\":[{\"bait\":201,\"n\":1}]", Host.Hud);
        Assert.Contains("\"skips\":[{\"type\":2,\"room\":\"Kitchen\",\"why\":\"breaks\"},{\"type\":4,\"room\":\"Attic\",\"why\":\"nobait\"}", Host.Hud);
        // The last argument is 6, the same count the check in J4 reports after the same bait
        // allowance.
        Assert.EndsWith(",6);", Host.Hud);
    }

    [Fact]
    public void J15_keys_wait_while_the_player_types()
    {
        var host = new Host();
        host.Set("General", "CheckKey", "F8");
        // While the game's text input is active, the check key is ignored.
        Singleton<HotKeyManager>.Instance!._isTextInputActive = true;
        host.Frame();
        host.Frame(KeyCode.F8);
        Assert.False(host.IsQueued(1001));

        Singleton<HotKeyManager>.Instance!._isTextInputActive = false;
        // The page reports its own input focus. While it is focused the key is ignored too, and
        // after focus|0 it works.
        host.Chat("focus|1");
        host.Frame(KeyCode.F8);
        Assert.False(host.IsQueued(1001));

        host.Chat("focus|0");
        host.Frame(KeyCode.F8);
        Assert.True(host.IsQueued(1001));
    }

    [Fact]
    public void J16_the_log_file_follows_LogToFile_and_takes_the_pages_lines()
    {
        var host = new Host();
        var file = Path.Combine(Host.Root, "BepInEx", "trap-hub.log");
        // The log file is deleted first so that only this test's lines are read.
        File.Delete(file);
        // A diag sent before logging is switched on never reaches the file.
        host.Chat("diag|before");
        host.Set("Diagnostics", "LogToFile", "true");
        host.Chat("diag|boom at line 3");
        host.Chat("noscript");
        host.Chat("jump|high");
        host.Set("Diagnostics", "LogToFile", "false");
        host.Chat("diag|after");

        var text = File.ReadAllText(file);
        Assert.Contains("page: boom at line 3", text);
        Assert.Contains("the window's script could not run", text);
        // Unknown verbs are logged with the whole line, prefix included.
        Assert.Contains("can't read: slmod|traphub|jump|high", text);
        Assert.DoesNotContain("before", text);
        Assert.DoesNotContain("after", text);
        // None of these lines shows as a tip.
        Assert.Empty(host.Tips);
    }

    [Fact]
    public void J17_words_messages_and_names_follow_the_games_language()
    {
        var host = new Host();
        Singleton<ConfigManager>.Instance!.Language = "zh";
        host.Chat("toggle");
        // The window gets the new names only once the catalogue is rebuilt, so up to 200 frames
        // are pumped until a script holds the Chinese name.
        for (var tries = 0; tries < 200 && !WebUi.Window.Scripts.Any(script => script.Contains(JsText.Literal("简易捕鼠夹"))); tries++)
            host.Frame();
        Assert.Contains(WebUi.Window.Scripts, script => script.Contains("\"tabTraps\":" + JsText.Literal("陷阱")));
        host.Chat("take|1001");
        // Messages use the Chinese wording as well.
        Assert.Equal("正在从 1 个陷阱拾取猎物。", host.Tip);
    }
}
