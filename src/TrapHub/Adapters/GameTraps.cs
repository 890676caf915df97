using ExiledToolkit.Game;
using ExiledToolkit.Kit;
using ExiledToolkit.Web;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using TrapHub.Core;

namespace TrapHub.Adapters;

/// <summary>The game's traps in the shapes TrapHub.Core works with: the catalogue of trap types,
/// baits and prey, the placed traps, and the bait the player can use. Reads the game and writes
/// only for the three actions that ask for it: bait, taking, dismantling.</summary>
internal sealed class GameTraps(Action<string> log) : ITrapGame
{
    /// <summary>The action id the game queues when prey is picked up from a trap.</summary>
    private const int PickupPreyAction = 1802;

    /// <summary>The count an action's settle takes as "everything".</summary>
    private const int TakeEverything = -1;

    /// <summary>The rarity from which prey counts as rare.</summary>
    private const int RarePrey = 2;

    /// <summary>The talent whose effect ratio scales bait.</summary>
    private const string BaitTalent = "Buff/AE_TrapBaitMultiplier";

    /// <summary>How long one slice of the catalogue build may run in a frame, milliseconds.</summary>
    private const double SliceMilliseconds = 2.0;

    private readonly Action<string> _log = log;

    /// <summary>The scan of icons while it runs — null before it starts and once it has ended.</summary>
    private Task<(IconIndex Icons, string Note)>? _iconScan;

    /// <summary>The icons on disk. Null until the scan completes.</summary>
    private IconIndex? _icons;

    /// <summary>What this catalogue was read from, so a changed file or language reads itself again.</summary>
    private (nint Config, bool Chinese) _catalogKey;

    /// <summary>The catalogue last completed.</summary>
    private TrapCatalog? _catalog;

    /// <summary>The catalogue being read in slices over frames.</summary>
    private SlicedJob? _build;

    /// <summary>What the building is being read against, since a changed file or language is a new one.</summary>
    private (nint Config, bool Chinese) _buildKey;

    /// <summary>The trap manager the build reads catch costs from.</summary>
    private TrapManager? _buildTraps;

    /// <summary>The catalogue the building is being read into.</summary>
    private TrapCatalog? _built;

    /// <summary>Each slot's map and room, by slot name.</summary>
    private Dictionary<string, (int MapId, int RoomId)> _slots = [];

    /// <summary>The slot table of the build in progress — installed when its job completes.</summary>
    private Dictionary<string, (int MapId, int RoomId)> _builtSlots = [];

    /// <summary>What the file is loaded from, so a new game loads it again.</summary>
    private (nint Config, nint World) _loadKey;

    /// <summary>Where each slot's prop sits. Fixed map geometry, so read at most once per slot and
    /// kept until a new load.</summary>
    private readonly Dictionary<string, Spot> _positions = [];

    /// <summary>What the route between two floors costs, read from the game once per pair and
    /// kept until a new load.</summary>
    private readonly Dictionary<(int From, int To), int> _floorCosts = [];

    /// <summary>The traps as they stand: NoGame without a game; NotReady, with the reason in the
    /// game's language, while no world is loaded, the survivor is away from home, the catalogue is
    /// still being built or the read failed; otherwise Ready.</summary>
    public TrapRead Read()
    {
        var isChinese = GameNames.IsChinese();
        try
        {
            if (GameSingleton.Existing<BattleLogicWorld>() == null)
                return new TrapRead.NoGame();
            if (LoadedGame() is not { } game || game.World._TrapManager is not { } traps)
                return NotReady(Texts.NoWorld, isChinese);
            var (world, config, agents, role) = game;
            ForgetIfNewLoad(config, world);
            if (!IsHome(agents))
                return NotReady(Texts.Away, isChinese);

            var key = (config.Pointer, isChinese);
            if (_catalog == null || _catalogKey != key)
            {
                // A build read against another file or language starts over.
                if (_build == null || _buildKey != key)
                {
                    _buildKey = key;
                    _buildTraps = traps;
                    _build = new SlicedJob(CatalogSteps(config), SliceMilliseconds);
                }
                if (!_build.Run())
                    return NotReady(Texts.Loading, isChinese, isStillLoading: true);
                (_catalog, _catalogKey, _slots) = (_built, key, _builtSlots);
                _build = null;
                _buildTraps = null;
            }

            var catalog = WithCatchCosts(_catalog!, config, traps);
            var roleId = role.InstanceId;
            return new TrapRead.Ready(new TrapWorld(
                catalog,
                ReadTraps(world, config, traps, catalog, roleId),
                ReadStock(world._ItemManager, catalog, roleId, world._GameTimeManager?.TotalHours ?? 0),
                ReadBonus(world),
                Floors.Level(ExploreSearchStateManager.GetCurrentMapId()),
                PositionOf(role),
                world.SaveKey));
        }
        catch (Exception ex)
        {
            ReportOnce("read", ex);
            return NotReady(Texts.ReadFailed, isChinese);
        }
    }

    private static TrapRead NotReady(Phrase reason, bool isChinese, bool isStillLoading = false) =>
        new TrapRead.NotReady(reason.Pick(isChinese), isStillLoading);

    /// <summary>Put bait on a trap that has none — true when the game shows the trap baited with
    /// that item afterwards.</summary>
    public bool SetBait(long trapId, long instanceId, int itemId)
    {
        try
        {
            var traps = Traps();
            var trap = traps?.GetTrapById(trapId);
            if (traps == null || trap == null)
                return false;
            // A trap that already has bait is left alone. Bait is only ever put on an empty trap,
            // never swapped.
            if (trap.BaitItemConfigId != 0)
                return false;
            traps.OnSetTrapBait(trapId, instanceId, itemId);
            // Read the trap back after the call, so true means the game really holds this item as
            // bait. A call that returns without writing gives false.
            var written = traps.GetTrapById(trapId)?.BaitItemConfigId == itemId;
            _log(written
                ? $"baited trap {trapId} with item {itemId}"
                : $"the game did not bait trap {trapId} with item {itemId}");
            return written;
        }
        catch (Exception ex) { ReportOnce("set bait", ex); return false; }
    }

    /// <summary>Queue taking the trap's prey — or, from the store, everything the trap's store holds.</summary>
    public bool Take(long trapId, bool fromStore)
    {
        try
        {
            var traps = Traps();
            if (traps?.GetTrapById(trapId) == null)
                return false;

            // Both queue the prey to be taken: everything in the store when asked for the store,
            // otherwise the trap's own prey.
            if (fromStore)
                traps.OnStartTakeStoredPrey(trapId, TakeEverything);
            else
                traps.OnStartPickupTrapPrey(trapId);
            // This only queues the action. True means the game accepted the call, not that
            // anything has been taken yet.
            _log($"lined up taking from trap {trapId}{(fromStore ? " (store)" : "")}");
            return true;
        }
        catch (Exception ex) { ReportOnce("take", ex); return false; }
    }

    /// <summary>Queue dismantling the trap.</summary>
    public bool Dismantle(long trapId)
    {
        try
        {
            var traps = Traps();
            if (traps?.GetTrapById(trapId) == null)
                return false;

            // Queued like taking. The trap is still listed until the game acts on it.
            traps.OnStartTrapDismantle(trapId);
            _log($"lined up dismantling trap {trapId}");
            return true;
        }
        catch (Exception ex) { ReportOnce("dismantle", ex); return false; }
    }

    public int FloorCost(int fromFloor, int toFloor)
    {
        // The same floor costs nothing and is neither read nor cached.
        if (fromFloor == toFloor)
            return 0;
        // Keyed on the ordered pair, so (a, b) and (b, a) are read and kept separately.
        if (_floorCosts.TryGetValue((fromFloor, toFloor), out var cached))
            return cached;

        // The length of the game's own route between the two floors; the step count from the
        // layout stands when no route answers.
        var cost = Floors.Steps(fromFloor, toFloor);
        try
        {
            var route = FloorRouteHelper.GetRoute(Floors.MapId(fromFloor), Floors.MapId(toFloor));
            // A null or empty route keeps the step count. A route of 4 entries gives a cost of 4.
            if (route != null && route.Count > 0)
                cost = route.Count;
        }
        catch (Exception ex) { ReportOnce("floor route", ex); }
        // The step-count fallback is cached too, so a failing route lookup is tried once per pair
        // until a new load.
        _floorCosts[(fromFloor, toFloor)] = cost;
        return cost;
    }

    /// <summary>A different game is a different file and usually different geometry — keyed on
    /// the config and the world, so a new load clears the positions and floor costs kept for the
    /// old one.</summary>
    private void ForgetIfNewLoad(ConfigManager config, BattleLogicWorld world)
    {
        // A change in either pointer counts as a new load and clears both memos.
        var key = (config.Pointer, world.Pointer);
        if (key == _loadKey)
            return;
        _loadKey = key;
        _positions.Clear();
        _floorCosts.Clear();
    }

    /// <summary>The battle world, config, agent manager and leading role when a game is loaded and
    /// in the battle state; null otherwise, so nothing reads or acts before the game's tables are
    /// filled.</summary>
    internal static (BattleLogicWorld World, ConfigManager Config, AgentManager Agents, LeadingRole Role)? LoadedGame()
    {
        var battle = GameSingleton.Existing<BattleLogicWorld>();
        var config = GameSingleton.Existing<ConfigManager>();
        var agents = battle?._AgentManager;
        var role = agents?.GetLeadingRole();
        // The managers exist as soon as the battle world does, the tables only once loading has
        // finished — so the world's state is what says the game is ready.
        if (battle == null || config == null || agents == null || role == null ||
            battle._GameTimeManager is { WorldStateType: not WorldStateType.Battle })
            return null;
        return (battle, config, agents, role);
    }

    /// <summary>Every trap the game lists as placed; a trap that fails to read is reported and
    /// skipped.</summary>
    private List<Trap> ReadTraps(BattleLogicWorld world, ConfigManager config, TrapManager traps, TrapCatalog catalog, long roleId)
    {
        var result = new List<Trap>();
        // No placed table gives an empty list.
        var placed = traps._placedTraps;
        if (placed == null)
            return result;

        // The action manager once for the lot.
        var actions = world._ActionManager;
        foreach (var trap in placed.Values)
        {
            if (trap == null)
                continue;
            // A trap that throws is skipped without losing the rest. The report is made once per
            // kind, not once per trap.
            try { result.Add(ReadTrap(config, actions, catalog, trap, roleId)); }
            catch (Exception ex) { ReportOnce("trap read", ex); }
        }
        return result;
    }

    private Trap ReadTrap(ConfigManager config, ActionManager? actions, TrapCatalog catalog, PlacedTrap trap, long roleId)
    {
        // A null slot name becomes "", so it can still key the slot table and the position memo.
        var slotName = trap.SlotNodeName ?? "";
        // A slot name missing from the table falls back to floor 1, room 0. Room 0 never gets a
        // name, because the catalogue skips ids of zero or below.
        (int MapId, int RoomId) slot = _slots.TryGetValue(slotName, out var home) ? home : (Floors.GroundMap, 0);
        return new(
            trap.InstanceId, trap.TrapConfigId, slot.RoomId, Floors.Level(slot.MapId),
            SlotPosition(config, slotName), StateOf(trap),
            trap.HasPrey ? trap.PreyItemConfigId : 0,
            trap.BaitItemConfigId,
            // Only a type that keeps a store has a store count.
            catalog.Types.TryGetValue(trap.TrapConfigId, out var type) && type.HasStore ? TrapManager.GetStoreItemCount(trap) : 0,
            trap.CurrentDurability, trap.MaxDurability,
            // Whether picking up this trap's prey is already queued for the role.
            actions != null && actions.HasActionInQueue(roleId, PickupPreyAction, trap.InstanceId));
    }

    /// <summary>Where a slot's prop sits in the base. Fixed geometry, read at most once per
    /// slot.</summary>
    private Spot SlotPosition(ConfigManager config, string slotName)
    {
        if (_positions.TryGetValue(slotName, out var cached))
            return cached;
        // A slot whose prop won't answer is kept anyway, at the origin.
        var spot = new Spot(0, 0, 0);
        try
        {
            var point = config.GetBuildingPositionAndRotation(slotName).Item1;
            spot = new(point.x, point.y, point.z);
        }
        catch (Exception ex) { ReportOnce("trap position", ex); }
        _positions[slotName] = spot;
        return spot;
    }

    /// <summary>
    /// Any status other than these three, including ones not listed, reads as Armed.
    /// </summary>
    private static TrapState StateOf(PlacedTrap trap) => TrapManager.GetTrapHudStatus(trap) switch
    {
        1 => TrapState.Prey,
        2 => TrapState.NoBait,
        3 => TrapState.Halted,
        _ => TrapState.Armed
    };

    /// <summary>The bait items available to the role that the catalogue knows, each with its
    /// count, whether the role owns it, and the hours it has left. Items of other owners that are
    /// excluded from the cost pool are left out.</summary>
    private List<BaitUnit> ReadStock(ItemManager items, TrapCatalog catalog, long roleId, int hourNow)
    {
        var stock = new List<BaitUnit>();
        var all = items?.GetAllAvailableItems(roleId);
        // A null item list gives an empty stock.
        for (var i = 0; all != null && i < all.Count; i++)
        {
            var item = all[i];
            // Empty or negative stacks are skipped, as are items the catalogue does not list as
            // bait.
            if (item == null || item.ItemCount <= 0 || !catalog.Baits.ContainsKey(item.ItemConfigId))
                continue;
            // The role's own items are always kept. Another owner's are kept only when not
            // excluded from the cost pool.
            if (item.OwnerId != roleId && ItemManager.IsExcludedFromCostPool(item.OwnerId))
                continue;
            stock.Add(new(item.InstanceId, item.ItemConfigId, item.ItemCount, item.OwnerId == roleId, BaitUnit.HoursLeftAt(item.StartTime, item.TimeLeft, hourNow)));
        }
        return stock;
    }

    /// <summary>The bonuses the game applies to catching: the bait talent's effect ratio, the
    /// proficiency's reduction of the empty weight, and the rare prey bonus, at least one.</summary>
    private OddsBonus ReadBonus(BattleLogicWorld battle)
    {
        try
        {
            var proficiency = battle._ProficiencyManager;
            // Without a proficiency manager the rare bonus is 1 and the weight reduction 0.
            var rare = proficiency?.GetRarePreyBonus() ?? 1f;
            return new(
                TrapManager.GetTalentEffectRatio(BaitTalent),
                proficiency?.GetTrapEmptyWeightReduction() ?? 0f,
                Math.Max(1f, rare));
        }
        catch (Exception ex) { ReportOnce("odds bonus", ex); return OddsBonus.None; }
    }

    /// <summary>True when the scan of icons has ended, starting it on the first call. The scan's
    /// note goes to the log.</summary>
    private bool AreIconsIn()
    {
        if (_icons != null)
            return true;
        // Started once. Later calls before it ends poll the same task.
        _iconScan ??= WebIcons.StartScan();
        if (!_iconScan.IsCompleted)
            return false;
        // Result is read only after IsCompleted, so this never waits on the scan.
        var (icons, note) = _iconScan.Result;
        _icons = icons;
        // Dropping the task leaves _icons as the only record, which short-circuits later calls.
        _iconScan = null;
        _log(note);
        return true;
    }

    /// <summary>The catalogue read as a sequence of steps, one yield per step so the work can be
    /// spread over frames: it waits for the icon scan, then reads the slots, the trap types, the
    /// room bias, each bait, each prey and each room's name, and leaves the result in _built and
    /// _builtSlots.</summary>
    private IEnumerable<bool> CatalogSteps(ConfigManager config)
    {
        // No reads until the icon scan has ended, so the icons resolve against it.
        while (!AreIconsIn())
            yield return false;

        var slots = ReadSlots(config);

        var types = new Dictionary<int, TrapType>();
        var rows = config._Config_Trap_Dict;
        if (rows != null)
            foreach (var row in rows.Values)
                if (row != null)
                    types[row.ID] = ReadType(config, _buildTraps!, row);
        // The slots and every trap type are read in one step.
        yield return true;

        var bias = ReadRoomBias(config);
        yield return true;

        // The baits, then the prey, that any type names — one step each.
        var baits = new Dictionary<int, BaitItem>();
        // The set reads a bait once, even when several types accept it.
        foreach (var id in types.Values.SelectMany(type => type.AcceptedBait).ToHashSet())
        {
            baits[id] = ReadBait(config, id);
            yield return true;
        }

        var prey = new Dictionary<int, PreyItem>();
        foreach (var id in types.Values.SelectMany(type => type.Prey.Select(rate => rate.PreyId)).ToHashSet())
        {
            prey[id] = ReadPrey(config, id);
            yield return true;
        }

        // Then the rooms the slots and the bias name, one step each.
        var names = new Dictionary<int, string>();
        // Room ids from the slots and from the bias are merged and duplicates dropped. For
        // example, slots naming 3 and 4 and bias naming 4 and 0 give 3 and 4.
        var wanted = slots.Values.Select(slot => slot.RoomId).Concat(bias.Keys).Distinct().Where(id => id > 0).ToList();
        foreach (var roomId in wanted)
        {
            var name = RoomName(config, roomId, bias.TryGetValue(roomId, out var preference) ? preference.Name : null);
            if (name != null)
                names[roomId] = name;
            yield return true;
        }

        // Both results are assigned only after every step has run. A build dropped partway leaves
        // the previous values in place.
        _builtSlots = slots;
        _built = new(types, baits, prey, names, bias.ToDictionary(pair => pair.Key, pair => (IReadOnlyDictionary<int, float>)pair.Value.Rates));
    }

    /// <summary>A trap type from the game's row: its name, icon, whether it keeps a store, its
    /// catch cost, its empty weight, the prey with their base rates by position, and the baits it
    /// accepts.</summary>
    private TrapType ReadType(ConfigManager config, TrapManager traps, Config_Trap row)
    {
        // The name falls back from translated to local to a numbered label. For example, row 12
        // with neither becomes "Trap 12".
        var name = GameNames.Translate(config, row.Name) ?? GameNames.NonEmpty(row.Name_Local) ?? $"Trap {row.ID}";
        // A prey without a rate at its position gets zero.
        var prey = Ints(row.Prey_Id);
        var rates = Floats(row.Base_Rate);
        // Prey and rates pair by position. For example, prey [5, 6, 7] with rates [0.5, 0.3] give
        // 7 a rate of zero.
        var candidates = prey.Select((id, i) => new PreyRate(id, i < rates.Count ? rates[i] : 0f)).ToList();
        return new(
            row.ID, name, Icons().Resolve(GameNames.NonEmpty(row.WebIcon)), row.Prey_Capacity > 0,
            CatchCost(traps, row), row.Empty_Weight, candidates,
            Ints(row.Bait_id).ToHashSet());
    }

    /// <summary>The catalogue with every type's catch cost as the manager reports it now. The
    /// same catalogue when nothing changed; otherwise a copy, which also becomes the memo.</summary>
    private TrapCatalog WithCatchCosts(TrapCatalog catalog, ConfigManager config, TrapManager traps)
    {
        var rows = config._Config_Trap_Dict;
        if (rows == null)
            return catalog;
        Dictionary<int, TrapType>? adjusted = null;
        foreach (var row in rows.Values)
            if (row != null && catalog.Types.TryGetValue(row.ID, out var type))
            {
                var cost = CatchCost(traps, row);
                // The copy is made at the first changed cost only. Types whose cost is unchanged
                // keep their existing records.
                if (cost != type.CatchCost)
                    (adjusted ??= catalog.Types.ToDictionary(pair => pair.Key, pair => pair.Value))[row.ID] = type with { CatchCost = cost };
            }
        // The memo is replaced only when a cost changed. An unchanged catalogue is returned as the
        // same instance.
        return adjusted == null ? catalog : _catalog = catalog with { Types = adjusted };
    }

    private int CatchCost(TrapManager traps, Config_Trap row)
    {
        try { return traps.GetCaptureDurabilityCost(row); }
        catch (Exception ex) { ReportOnce("catch cost", ex); return row.Capture_Cost; }
    }

    /// <summary>One bait from the game's rows: its item name and icon, its kind from the effect
    /// text, and its coefficient per prey. A bait without a bait row has no coefficients.</summary>
    private BaitItem ReadBait(ConfigManager config, int id)
    {
        var dict = config._Config_TrapBait_Dict;
        var row = dict != null && dict.TryGetValue(id, out var found) ? found : null;
        var item = ItemRow(config, id);
        var rates = new Dictionary<int, float>();
        if (row != null)
        {
            var preyIds = Ints(row.Prey_Id);
            var coefficients = Floats(row.Bait_coefficient);
            // Pairs stop at the shorter list. For example, three prey ids and two coefficients
            // give two entries.
            for (var i = 0; i < preyIds.Count && i < coefficients.Count; i++)
                rates[preyIds[i]] = coefficients[i];
        }
        return new(id, ItemName(config, item, id), ItemIcon(item), BaitKinds.FromEffect(row?.Effect_Des_Local), rates);
    }

    /// <summary>One prey from the game's item row — its name, its icon, and whether it is rare.</summary>
    private PreyItem ReadPrey(ConfigManager config, int id)
    {
        var item = ItemRow(config, id);
        // Rare from rarity 2 upward. A prey without an item row is never rare.
        return new(id, ItemName(config, item, id), ItemIcon(item), item != null && item.Prey_Rarity >= RarePrey);
    }

    private static Config_Item? ItemRow(ConfigManager config, int id)
    {
        var dict = config._Config_Item_Dict;
        return dict != null && dict.TryGetValue(id, out var row) ? row : null;
    }

    /// <summary>The room-bias file by id: each row's des_name_local, and its coefficient per prey.</summary>
    private static Dictionary<int, (string? Name, Dictionary<int, float> Rates)> ReadRoomBias(ConfigManager config)
    {
        var bias = new Dictionary<int, (string? Name, Dictionary<int, float> Rates)>();
        var rows = config._Config_TrapRoomBias_Dict;
        if (rows == null)
            return bias;
        foreach (var row in rows.Values)
        {
            if (row == null)
                continue;
            var preyIds = Ints(row.Prey_Id);
            var coefficients = Floats(row.Room_coefficient);
            var target = new Dictionary<int, float>();
            // As with baits, ids or coefficients past the shorter list are dropped.
            for (var i = 0; i < preyIds.Count && i < coefficients.Count; i++)
                target[preyIds[i]] = coefficients[i];
            bias[row.ID] = (GameNames.NonEmpty(row.Des_name_Local), target);
        }
        return bias;
    }

    /// <summary>One room's name: the map room's translated or local name first; else the bias's
    /// name, translated where it can be and raw otherwise. Null when nothing names it.</summary>
    private static string? RoomName(ConfigManager config, int id, string? biasName)
    {
        var dict = config._Config_MapRoom_Dict;
        var row = dict != null && dict.TryGetValue(id, out var found) ? found : null;
        var name = row != null ? GameNames.Translate(config, row.Name) ?? GameNames.NonEmpty(row.Name_Local) : null;
        if (name == null && biasName != null)
            name = GameNames.Translate(config, biasName) ?? biasName;
        return name;
    }

    /// <summary>Each slot's map and room, by its position name; rows without a position are
    /// skipped.</summary>
    private static Dictionary<string, (int MapId, int RoomId)> ReadSlots(ConfigManager config)
    {
        var slots = new Dictionary<string, (int, int)>();
        var rows = config._Config_TrapSlot_Dict;
        if (rows == null)
            return slots;
        foreach (var row in rows.Values)
            if (row != null && !string.IsNullOrEmpty(row.Position))
                slots[row.Position] = (row.Map_Id, row.Room_Id);
        return slots;
    }

    /// <summary>Whether the survivor is standing at home — by the game's own call on the current
    /// map id. False when that call won't answer.</summary>
    private bool IsHome(AgentManager agents)
    {
        // A failed call counts as away from home.
        try { return agents.IsHomeMap(ExploreSearchStateManager.GetCurrentMapId()); }
        catch (Exception ex) { ReportOnce("home check", ex); return false; }
    }

    /// <summary>Where an agent stands, in the map's own units — (0,0,0) where the transform
    /// won't answer.</summary>
    private static Spot PositionOf(BaseAgent agent)
    {
        var transform = AgentTools.GetAgentComponent<TransformComponent>(agent);
        if (transform == null)
            return new(0, 0, 0);
        var position = transform.Position;
        return new(position.x, position.y, position.z);
    }

    private static TrapManager? Traps() => GameSingleton.Existing<BattleLogicWorld>()?._TrapManager;

    private static string ItemName(ConfigManager config, Config_Item? item, int id) =>
        GameNames.ItemName(config, item) ?? $"Item {id}";

    /// <summary>The item's icon, the web one first and the local one after; null without an item.</summary>
    private string? ItemIcon(Config_Item? item) =>
        item != null ? Icons().Resolve(GameNames.NonEmpty(item.WebIcon) ?? GameNames.NonEmpty(item.Icon)) : null;

    /// <summary>Integers from an Il2Cpp list — an empty list where there is none.</summary>
    private static List<int> Ints(Il2CppSystem.Collections.Generic.List<int>? list)
    {
        var result = new List<int>();
        for (var i = 0; list != null && i < list.Count; i++)
            result.Add(list[i]);
        return result;
    }

    /// <summary>Fractions from an Il2Cpp list — an empty list where there is none.</summary>
    private static List<float> Floats(Il2CppSystem.Collections.Generic.List<float>? list)
    {
        var result = new List<float>();
        for (var i = 0; list != null && i < list.Count; i++)
            result.Add(list[i]);
        return result;
    }

    /// <summary>The icon set once the scan has returned one — empty before that.</summary>
    private IconIndex Icons() => _icons ?? IconIndex.Empty;

    /// <summary>The kinds of failure already reported.</summary>
    private readonly HashSet<string> _reportedFailures = [];

    private void ReportOnce(string operation, Exception ex)
    {
        // Keyed by operation, not by exception, so a different error from the same operation is
        // not logged again.
        if (!_reportedFailures.Add(operation))
            return;
        _log($"{operation} failed (each kind reported once): {ex}");
    }
}
