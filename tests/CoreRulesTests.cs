/*
 * Pins the pure trap rules against small hand-built catalogues: how a bait unit is picked for a
 * trap, which traps may be baited, the order traps are visited when collecting, what a check
 * takes, skips and baits, and how catch chances are weighed. Every case shares one catalogue. In
 * it, type 1 accepts cheese, grain and carrot, and type 2 stores its catches and accepts no bait.
 */
using TrapHub.Core;
using static TrapHub.Tests.World;

namespace TrapHub.Tests;

public class CoreRulesTests
{
    /// <summary>
    /// Both types share the same prey weights and an empty weight of 50. Only the accepted baits
    /// and the store flag tell them apart, and both cost 10.
    /// </summary>
    private static readonly TrapCatalog Catalog = World.Catalog(Type(1, 10, false, 201, 202, 204), Type(2, 10, true));

    private static BaitPreset Steps(params BaitStep[] steps) => Preset("p1", steps: steps);

    [Fact]
    public void BaitPick_takes_the_first_allowed_accepted_step_above_its_keep_count()
    {
        var stock = new List<BaitUnit> { new(1, 201, 2, true, null), new(2, 202, 5, true, null), new(3, 205, 9, true, null) };
        var allowed = new HashSet<int> { 201, 202, 205 };
        var type = Catalog.Types[1];

        // Cheese is kept at 2, the fish isn't accepted, so grain.
        var pick = BaitPick.For(type, Steps(new(201, 2), new(205, 0), new(202, 0)), allowed, stock, Catalog, new Dictionary<long, int>());
        // Step is the index in the preset's list, so grain in third place reports 2.
        Assert.Equal((202, 2L, 2), (pick!.ItemId, pick.InstanceId, pick.Step));
        // Blocked grain is skipped, and nothing is left.
        Assert.Null(BaitPick.For(type, Steps(new(201, 2), new(202, 0)), new HashSet<int> { 201 }, stock, Catalog, new Dictionary<long, int>()));
    }

    [Fact]
    public void BaitPick_last_resort_takes_the_allowed_universal_bait_it_has_most_of()
    {
        var stock = new List<BaitUnit> { new(1, 201, 2, true, null), new(2, 204, 3, true, null), new(3, 202, 9, true, null) };
        var pick = BaitPick.For(Catalog.Types[1], Preset("p1", lastResort: true), new HashSet<int> { 201, 202, 204 }, stock, Catalog, new Dictionary<long, int>());
        // Cheese and carrot are universal and grain is balanced, so the nine grain don't count.
        // Carrot wins with 3 units over cheese's 2.
        Assert.Equal((204, BaitChoice.LastResortStep), (pick!.ItemId, pick.Step));
        // Without the last-resort flag, an empty step list gives no pick, even with universal bait
        // in stock.
        Assert.Null(BaitPick.For(Catalog.Types[1], Preset("p1"), new HashSet<int> { 201, 204 }, stock, Catalog, new Dictionary<long, int>()));
    }

    [Fact]
    public void BaitPick_reserves_each_unit_once_and_takes_bag_then_spoiling_stacks_first()
    {
        // There are three single cheese units: one at home spoiling in 5 hours, and two in the bag
        // spoiling in 40 and 10 hours.
        var stock = new List<BaitUnit> { new(1, 201, 1, false, 5), new(2, 201, 1, true, 40), new(3, 201, 1, true, 10) };
        var reserved = new Dictionary<long, int>();
        var preset = Steps(new BaitStep(201, 0));
        // The shared reserved map carries each pick into the next call, so a unit of count 1 is
        // handed out once and the fourth call finds nothing.
        var picks = Enumerable.Range(0, 4).Select(_ => BaitPick.For(Catalog.Types[1], preset, Catalog.Baits.Keys.ToHashSet(), stock, Catalog, reserved)?.InstanceId).ToList();
        // Bag comes before home, and within the bag the sooner-spoiling 3 comes before 2. Home
        // unit 1 comes last even though it spoils first.
        Assert.Equal(new long?[] { 3, 2, 1, null }, picks);

        var freshFirst = preset with { SpoilFirst = false, Source = BaitSource.Bag };
        // With spoil-first off, bag unit 2 comes before 3.
        Assert.Equal(2, BaitPick.For(Catalog.Types[1], freshFirst, Catalog.Baits.Keys.ToHashSet(), stock, Catalog, new Dictionary<long, int>())!.InstanceId);
        // Bag-only ignores home unit 1, so once both bag units are reserved there is nothing left.
        Assert.Null(BaitPick.For(Catalog.Types[1], freshFirst, Catalog.Baits.Keys.ToHashSet(), stock, Catalog, new Dictionary<long, int> { [2] = 1, [3] = 1 }));
    }

    [Fact]
    public void BaitPick_can_bait_only_empty_storeless_traps_that_survive_their_catch()
    {
        Assert.True(BaitPick.CanBait(Trap(1), Catalog.Types[1]));
        // A trap already baited and a type that stores catches are both refused.
        Assert.False(BaitPick.CanBait(Trap(1, bait: 201), Catalog.Types[1]));
        Assert.False(BaitPick.CanBait(Trap(1, type: 2), Catalog.Types[2]));
        // A trap holding prey can be refilled only while its durability of 11 stays above the
        // type's cost of 10. At exactly 10 it would wear out, so it is refused.
        Assert.True(BaitPick.CanBait(Trap(1, prey: 301, durability: 11), Catalog.Types[1]));
        Assert.False(BaitPick.CanBait(Trap(1, prey: 301, durability: 10), Catalog.Types[1]));
    }

    [Fact]
    public void TakeAllRoute_goes_nearest_first_on_this_floor_then_to_the_cheapest_floor()
    {
        // Trap 5 is already queued and trap 6 holds nothing, so neither is routed. Trap 3 counts
        // through its two stored catches.
        var traps = new[]
        {
            Trap(1, floor: 2, x: 1, prey: 301), Trap(2, floor: 1, x: 9, prey: 301), Trap(3, floor: 1, x: 2, store: 2, type: 2),
            Trap(4, floor: -1, x: 0, prey: 301), Trap(5, floor: 1, x: 1, prey: 301, queued: true), Trap(6, floor: 1, x: 3),
        };
        // Reaching floor 2 costs 5 and any other floor costs 1, so floor -1 is visited before
        // floor 2.
        int Cost(int from, int to) => to == 2 ? 5 : 1;

        // On the player's floor 1 the route runs by distance from x 0: trap 3 at 2, then trap 2 at
        // 9, then the other floors by cost.
        Assert.Equal(new long[] { 3, 2, 4, 1 }, TakeAllRoute.Plan(traps, 1, new Spot(0, 0, 0), Cost, null).Select(trap => trap.Id));
        // Naming a floor limits the plan to that floor alone.
        Assert.Equal(new long[] { 1 }, TakeAllRoute.Plan(traps, 1, new Spot(0, 0, 0), Cost, 2).Select(trap => trap.Id));
    }

    [Fact]
    public void CheckPlan_skips_traps_without_bait_and_on_refill_traps_it_would_wear_out()
    {
        // Trap 1 is empty, trap 2 holds prey at durability 10, which the type cost of 10 would use
        // up, and trap 3 holds prey at 30. Only one cheese unit exists.
        var world = new TrapWorld(Catalog, [Trap(1), Trap(2, prey: 301, durability: 10), Trap(3, prey: 301, durability: 30)],
            [new BaitUnit(1, 201, 1, true, null)], OddsBonus.None, 1, new Spot(0, 0, 0), "save");
        var book = Book(Preset("p1", steps: new BaitStep(201, 0)));

        var refill = CheckPlan.For(world, book, Floors.Steps, null, isRefill: true);
        Assert.Equal(new long[] { 2, 3 }, refill.Take.Select(trap => trap.Id));
        // On refill, trap 2 is skipped because it would break, and trap 3 because the only cheese
        // already went to empty trap 1.
        Assert.Equal(new[] { (2L, CheckSkip.Breaks), (3L, CheckSkip.NoBait) }, refill.Skipped.Select(skip => (skip.Item1.Id, skip.Why)));
        // Bait pairs can carry a null bait, so the test looks only for the one pair that got
        // something.
        Assert.Equal(1L, refill.Bait.Single(pair => pair.Bait is not null).Trap.Id);

        var plain = CheckPlan.For(world, book, Floors.Steps, null, isRefill: false);
        // Without refill, no catch-holding trap is considered for bait, so nothing is skipped and
        // only the empty trap is baited.
        Assert.Empty(plain.Skipped);
        Assert.Equal(new long[] { 1 }, plain.Bait.Select(pair => pair.Trap.Id));
    }

    [Fact]
    public void Odds_weigh_prey_by_bait_talent_room_and_rarity_against_the_empty_weight()
    {
        var plain = Odds.For(Catalog.Types[1], 0, 11, Catalog, OddsBonus.None);
        // With no bait and no bonus, the chances are the raw weights over their sum: 30, 20 and
        // the empty 50 out of 100.
        Assert.Equal(new[] { (301, 0.3), (302, 0.2) }, plain.Prey.Select(p => (p.Id, Math.Round(p.Chance, 3))));
        Assert.Equal(0.5, plain.Nothing, 3);

        // Cheese doubles the rat, the talent adds a half to baited weights, the mouse is rare.
        var catalog = Catalog with { RoomBias = new Dictionary<int, IReadOnlyDictionary<int, float>> { [11] = new Dictionary<int, float> { [302] = 0.5f } } };
        var baited = Odds.For(Catalog.Types[1], 201, 11, catalog, new OddsBonus(0.5f, 0.2f, 2f));
        // rat 30*2*1.5 = 90, mouse 20*1.5*0.5*2 = 30, empty 50*0.8 = 40.
        Assert.Equal(new[] { (301, 0.5625), (302, 0.1875) }, baited.Prey.Select(p => (p.Id, Math.Round(p.Chance, 4))));
    }
}
