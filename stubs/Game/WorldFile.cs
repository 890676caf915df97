// Stand-in for the game's loading of a saved world: reads a world file (JSON, as in stubs/world.json)
// into the game stand-in's managers and tables, and moves the survivor. Not part of the real game.
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.UI;
using UnityEngine;

namespace GameCore.StandIn;

public sealed class WorldFile
{
    private static readonly JsonSerializerOptions Options = new()
    {
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        Converters = { new JsonStringEnumConverter() },
    };

    public string? SaveKey;
    public WorldStateType State = WorldStateType.Battle;
    public int Hour, Map;
    public long PlayerId = 1;
    public float[] Position = [0, 0, 0];
    public int[] HomeMaps = [];
    public List<int[]> Stairs = [];
    public long[] ExcludedOwners = [];
    public Dictionary<string, float> Talents = [];
    public float RarePreyBonus = 1, EmptyWeightReduction;
    public ConfigManager Config = new();
    public List<PlacedTrap> Traps = [];
    public List<ItemEntity> Items = [];

    // The game's own update runs once a frame, before the plug-ins' behaviours.
    static WorldFile() => PlayerLoop.GameUpdate += () => Singleton<HotKeyManager>.Instance?.Update();

    /// <summary>Loads the world as the game's current one, with a fresh HUD.</summary>
    public static BattleLogicWorld Load(string path)
    {
        var file = JsonSerializer.Deserialize<WorldFile>(File.ReadAllText(path), Options)!;
        var world = new BattleLogicWorld { SaveKey = file.SaveKey };
        world._GameTimeManager.WorldStateType = file.State;
        world._GameTimeManager.TotalHours = file.Hour;
        world._AgentManager.Role = new LeadingRole { InstanceId = file.PlayerId };
        world._AgentManager.Role.Components.Add(new TransformComponent());
        world._AgentManager.HomeMaps = [.. file.HomeMaps];
        world._TrapManager.World = world;
        foreach (var trap in file.Traps)
            world._TrapManager._placedTraps![trap.InstanceId] = trap;
        world._ItemManager.Items.AddRange(file.Items);
        world._ProficiencyManager!.RarePreyBonus = file.RarePreyBonus;
        world._ProficiencyManager.EmptyWeightReduction = file.EmptyWeightReduction;
        FloorRouteHelper.Stairs = file.Stairs;
        ItemManager.ExcludedOwners = [.. file.ExcludedOwners];
        TrapManager.Talents = file.Talents;
        Singleton<BattleLogicWorld>.Instance = world;
        Singleton<ConfigManager>.Instance = file.Config;
        Singleton<HotKeyManager>.Instance = new HotKeyManager();
        Move(file.Map, file.Position[0], file.Position[1], file.Position[2]);
        using var hud = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("hud.html")!);
        WebUi.Hud = new WebView("hud");
        // The Home Traps list has a row for each placed trap.
        WebUi.Hud.Load(hud.ReadToEnd().Replace("<li>Traps placed at home</li>", string.Concat(file.Traps.Select(trap =>
            $"<li data-trap-id=\"{trap.InstanceId}\">{WebUtility.HtmlEncode(TrapName(file.Config, trap))}</li>"))));
        return world;
    }

    private static string? TrapName(ConfigManager config, PlacedTrap trap) =>
        config._Config_Trap_Dict?.GetValueOrDefault(trap.TrapConfigId) is { } row ? config.GetText(row.Name ?? "") ?? row.Name_Local : null;

    /// <summary>The survivor walks to a point on a map.</summary>
    public static void Move(int map, float x, float y, float z)
    {
        ExploreSearchStateManager.CurrentMapId = map;
        if (Singleton<BattleLogicWorld>.Instance?._AgentManager.Role is { } role)
            AgentTools.GetAgentComponent<TransformComponent>(role)!.Position = new Vector3(x, y, z);
    }
}
