/*
 * Checks the game adapter against the loaded world file. It covers what Read reports while the
 * catalogue builds, and the traps, floors, stock and bonuses it reports once ready. It also covers
 * the reasons Read gives when traps can't be managed, and that a change of language builds the
 * catalogue again.
 */
using GameCore.HotUpdate;
using TrapHub.Adapters;
using TrapHub.Core;

namespace TrapHub.Tests;

public class GameTrapsTests
{
    [Fact]
    public void Read_is_loading_while_the_catalogue_builds_then_ready_with_the_worlds_traps_floors_and_stock()
    {
        World.Load();
        // The callback passed in is left empty; nothing here depends on it.
        var game = new GameTraps(_ => { });

        // The first read comes back before the catalogue is built, so it is a still-loading
        // NotReady carrying the English loading text.
        var first = Assert.IsType<TrapRead.NotReady>(game.Read());
        Assert.True(first.IsStillLoading);
        Assert.Equal(Texts.Loading.Pick(false), first.Reason);

        var world = World.Ready(game);
        Assert.Equal(8, world.Traps.Count);
        Assert.Equal("Slot 1", world.SaveKey);
        Assert.Equal(1, world.PlayerFloor);
        var cellar = world.Traps.Single(trap => trap.Id == 1001);
        Assert.Equal((-1, 11, TrapState.Prey, 301), (cellar.Floor, cellar.RoomId, cellar.State, cellar.PreyId));
        Assert.Equal(2, world.Traps.Single(trap => trap.Id == 1006).Floor);
        Assert.Equal(TrapState.Halted, world.Traps.Single(trap => trap.Id == 1005).State);
        Assert.Equal(3, world.Traps.Single(trap => trap.Id == 1007).StoreCount);
        // The fish of an excluded owner is left out; the bag's meat has 8 hours left.
        Assert.DoesNotContain(world.Stock, unit => unit.ItemId == 205);
        // HoursLeft is nullable, so it is folded to 0 before the comparison.
        Assert.Equal((true, 8), world.Stock.Where(unit => unit.InstanceId == 5003).Select(unit => (unit.IsInBag, unit.HoursLeft ?? 0)).Single());
        Assert.Equal("Balcony", world.Catalog.RoomName(33));
        Assert.True(world.Catalog.Prey[304].IsRare);
        Assert.Equal(BaitKind.Preference, world.Catalog.Baits[203].Kind);
        Assert.Equal(0.1f, world.Bonus.BaitTalent);
    }

    [Fact]
    public void Read_says_why_it_cannot_manage_traps()
    {
        World.Load();
        var game = new GameTraps(_ => { });
        World.Ready(game);

        // Each step leaves the state for the next. Moving the player to world 7 gives the away
        // reason, and back home with the world still loading gives the no-world reason. Only a
        // missing battle world yields NoGame instead of NotReady.
        GameCore.StandIn.WorldFile.Move(7, 0, 0, 0);
        Assert.Equal(Texts.Away.Pick(false), Assert.IsType<TrapRead.NotReady>(game.Read()).Reason);

        GameCore.StandIn.WorldFile.Move(1, 0, 0, 0);
        GameCore.Singleton<GameCore.HotUpdate.Battle.Logic.BattleLogicWorld>.Instance!._GameTimeManager.WorldStateType =
            GameCore.HotUpdate.Battle.Logic.WorldStateType.Loading;
        Assert.Equal(Texts.NoWorld.Pick(false), Assert.IsType<TrapRead.NotReady>(game.Read()).Reason);

        GameCore.Singleton<GameCore.HotUpdate.Battle.Logic.BattleLogicWorld>.Instance = null;
        Assert.IsType<TrapRead.NoGame>(game.Read());
    }

    [Fact]
    public void Read_builds_the_catalogue_again_in_the_new_language()
    {
        World.Load();
        var game = new GameTraps(_ => { });
        Assert.Equal("Simple Mousetrap", World.Ready(game).Catalog.Types[1].Name);

        // After switching the language to Chinese, the next settled read returns the type names in
        // that language, so the catalogue is rebuilt rather than reused.
        GameCore.Singleton<ConfigManager>.Instance!.Language = "zh";
        Assert.Equal("简易捕鼠夹", World.Ready(game).Catalog.Types[1].Name);
    }
}
