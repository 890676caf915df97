/*
 * Holds helpers shared by the tests. They load the world file into the game singletons, poll the
 * adapter until its catalogue is ready, and build trap types, traps, catalogues, presets and books
 * with fixed defaults that the tests' numbers depend on. Parallel runs are switched off for the
 * assembly because the tests share game singletons and files on disk.
 */
using GameCore.HotUpdate.Battle.Logic;
using GameCore.StandIn;
using TrapHub.Adapters;
using TrapHub.Core;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrapHub.Tests;

/// <summary>The world file of stubs/ loaded into the game stand-in, and small worlds built by hand.</summary>
internal static class World
{
    /// <summary>
    /// The world file is read from the test output directory.
    /// </summary>
    public static BattleLogicWorld Load() => WorldFile.Load(Path.Combine(AppContext.BaseDirectory, "world.json"));

    /// <summary>Reads until the catalogue is built.</summary>
    public static TrapRead ReadSettled(ITrapGame game)
    {
        var read = game.Read();
        // Polls at most 500 times, 2 ms apart, while the answer is still loading. Any other
        // answer, or a still-loading one after the last try, is returned as it is.
        for (var tries = 0; read is TrapRead.NotReady { IsStillLoading: true } && tries < 500; tries++)
        {
            Thread.Sleep(2);
            read = game.Read();
        }
        return read;
    }

    public static TrapWorld Ready(ITrapGame game) => Assert.IsType<TrapRead.Ready>(ReadSettled(game)).World;

    /// <summary>
    /// Every type gets an empty weight of 50, rats at 30 and mice at 20, so plain chances are 0.3,
    /// 0.2 and 0.5.
    /// </summary>
    public static TrapType Type(int id, int cost = 10, bool store = false, params int[] baits) =>
        new(id, "Type " + id, "", store, cost, 50f, [new PreyRate(301, 30f), new PreyRate(302, 20f)], baits.ToHashSet());

    /// <summary>
    /// Every trap sits in room 11. Its state follows from its contents: prey first, then bait,
    /// otherwise no bait.
    /// </summary>
    public static Trap Trap(long id, int type = 1, int floor = 1, float x = 0, int prey = 0, int bait = 0, int store = 0, int durability = 30, bool queued = false) =>
        new(id, type, 11, floor, new Spot(x, 0, 0), prey > 0 ? TrapState.Prey : bait > 0 ? TrapState.Armed : TrapState.NoBait,
            prey, bait, store, durability, 30, queued);

    public static TrapCatalog Catalog(params TrapType[] types) => new(
        types.ToDictionary(type => type.Id),
        new Dictionary<int, BaitItem>
        {
            [201] = new(201, "Cheese", "", BaitKind.Universal, new Dictionary<int, float> { [301] = 2f }),
            [202] = new(202, "Grain", "", BaitKind.Balanced, new Dictionary<int, float>()),
            [204] = new(204, "Carrot", "", BaitKind.Universal, new Dictionary<int, float>()),
        },
        new Dictionary<int, PreyItem> { [301] = new(301, "Rat", "", false), [302] = new(302, "Mouse", "", true) },
        new Dictionary<int, string> { [11] = "Cellar" },
        new Dictionary<int, IReadOnlyDictionary<int, float>>());

    public static BaitPreset Preset(string id, AutoRebait auto = AutoRebait.Off, BaitSource source = BaitSource.BagThenHome,
        bool lastResort = false, bool spoilFirst = true, params BaitStep[] steps) =>
        new(id, "Preset " + id, steps, lastResort, source, spoilFirst, auto);

    /// <summary>
    /// Both type defaults point at the first preset, so at least one preset must be given. Allowed
    /// holds cheese, grain and carrot.
    /// </summary>
    public static PresetBook Book(params BaitPreset[] presets) => new(presets, new HashSet<int> { 201, 202, 204 },
        new Dictionary<int, string> { [1] = presets[0].Id, [2] = presets[0].Id },
        new Dictionary<string, IReadOnlyDictionary<long, string>>());
}
