using System.Collections.Generic;

namespace TrapHub.Core;

/// <summary>
/// A synthetic warm-up <see cref="TrapWorld"/>: one trap type, four traps and
/// a bait stock of two. Its game never carries out an action.
/// </summary>
public static class Warmup
{
    /// <summary>
    /// TypeId and RoomId share the value 1; they key different dictionaries, so they never collide.
    /// </summary>
    private const int TypeId = 1, PreyId = 100, BaitId = 200, RoomId = 1;

    private static TrapWorld World()
    {
        var types = new Dictionary<int, TrapType> { [TypeId] = new(TypeId, "Cage", null,
            false, 10, 50f, new[] { new PreyRate(PreyId, 50f) }, new HashSet<int> { BaitId }) };
        // The carrot has no coefficients, so its "draws" list is always empty.
        var baits = new Dictionary<int, BaitItem> { [BaitId] = new(BaitId, "Carrot", null,
            BaitKind.Universal, new Dictionary<int, float>()) };
        var prey = new Dictionary<int, PreyItem> { [PreyId] = new(PreyId, "Rabbit", null, false) };
        // Room 1 gives the rabbit a factor of 2.
        var catalog = new TrapCatalog(types, baits, prey,
            new Dictionary<int, string> { [RoomId] = "Pantry" },
            new Dictionary<int, IReadOnlyDictionary<int, float>> { [RoomId] = new Dictionary<int, float> { [PreyId] = 2f } });
        // One trap per state: Prey, NoBait, Armed and Halted, on floors 1, 1, 2 and -1.
        var traps = new List<Trap>
        {
            new(1, TypeId, RoomId, 1, new Spot(1, 0, 0), TrapState.Prey, PreyId, 0, 0, 10, 100, false),
            new(2, TypeId, RoomId, 1, new Spot(2, 0, 0), TrapState.NoBait, 0, 0, 0, 100, 100, false),
            new(3, TypeId, RoomId, 2, new Spot(3, 0, 0), TrapState.Armed, 0, BaitId, 0, 100, 100, false),
            new(4, TypeId, RoomId, -1, new Spot(4, 0, 0), TrapState.Halted, 0, 0, 0, 0, 100, false),
        };
        var stock = new List<BaitUnit>
        {
            new(1, BaitId, 3, true, 12),
            new(2, BaitId, 5, false, null),
        };
        return new TrapWorld(catalog, traps, stock, OddsBonus.None, 1, new Spot(0, 0, 0),
            "warm-up");
    }

    /// <summary>Runs the core once over the warm-up world, so the first real read, check and
    /// drawing don't wait for it to load and compile.</summary>
    public static void Run()
    {
        var world = World();
        var game = new Home(world);
        var book = PresetBook.First("warm-up").Allow(new[] { BaitId }, true);
        TrapView.Ready(world, book, new ViewSettings(new Dictionary<SoundGroup, SoundMode>(), false, ""));
        HudView.Ready(world, book, game.FloorCost, true, "");
        CatalogView.Write(world.Catalog);
        PresetJson.ReadBook(PresetJson.WriteBook(book));
        PageCommand.Parse(PageCommand.Prefix + "checkall");
        TrapRun.CheckAll(game, book, null);
        TrapRun.Auto(game, book, 0f, new Dictionary<long, float>());
    }

    /// <summary>
    /// Read always returns Ready, and every action returns false, so nothing in the game changes.
    /// </summary>
    private sealed class Home : ITrapGame
    {
        private readonly TrapWorld _world;

        public Home(TrapWorld world) => _world = world;
        public TrapRead Read() => new TrapRead.Ready(_world);
        public bool SetBait(long trapId, long instanceId, int itemId) => false;
        public bool Take(long trapId, bool fromStore) => false;
        public bool Dismantle(long trapId) => false;
        public int FloorCost(int fromFloor, int toFloor) => Floors.Steps(fromFloor, toFloor);
    }
}
