// Stand-in for the game (GameCore.HotUpdate…): the tables, managers and calls that GameTraps,
// GameKeys, SoundGate and TrapPage use, fed from a world file (see WorldFile.cs). Its actions
// change its state: baiting uses up a unit of the bait and sets the trap's bait; taking and
// dismantling queue an action for the survivor.
using System.Runtime.CompilerServices;
using Il2CppInterop.Runtime;
using UnityEngine;
using GameCore.HotUpdate.Battle.Logic;

namespace GameCore
{
    /// <summary>The game's single instances, by type; null until the game makes one.</summary>
    public static class Singleton<T> where T : class
    {
        public static T? Instance { get; set; }
    }
}

namespace GameCore.HotUpdate
{
    using Il2CppSystem.Collections.Generic;

    public sealed class Config_Trap
    {
        public int ID, Prey_Capacity, Capture_Cost;
        public float Empty_Weight;
        public string? Name, Name_Local, WebIcon;
        public List<int>? Prey_Id, Bait_id;
        public List<float>? Base_Rate;
    }

    public sealed class Config_TrapBait
    {
        public List<int>? Prey_Id;
        public List<float>? Bait_coefficient;
        public string? Effect_Des_Local;
    }

    public sealed class Config_Item
    {
        public int Prey_Rarity;
        public string? Name, Name_Local, WebIcon, Icon;
    }

    public sealed class Config_TrapRoomBias
    {
        public int ID;
        public string? Des_name_Local;
        public List<int>? Prey_Id;
        public List<float>? Room_coefficient;
    }

    public sealed class Config_MapRoom
    {
        public string? Name, Name_Local;
    }

    public sealed class Config_TrapSlot
    {
        public string? Position;
        public int Map_Id, Room_Id;
    }

    /// <summary>The game's tables, its language and the texts of each language by key.</summary>
    public sealed class ConfigManager : Il2CppObjectBase
    {
        public Dictionary<int, Config_Trap>? _Config_Trap_Dict;
        public Dictionary<int, Config_TrapBait>? _Config_TrapBait_Dict;
        public Dictionary<int, Config_Item>? _Config_Item_Dict;
        public Dictionary<int, Config_TrapRoomBias>? _Config_TrapRoomBias_Dict;
        public Dictionary<int, Config_MapRoom>? _Config_MapRoom_Dict;
        public Dictionary<int, Config_TrapSlot>? _Config_TrapSlot_Dict;
        public System.Collections.Generic.Dictionary<string, float[]> Positions = [];
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> Translations = [];
        public string Language = "en";

        public (Vector3, Vector3) GetBuildingPositionAndRotation(string name) =>
            Positions.TryGetValue(name, out var at) ? (new Vector3(at[0], at[1], at[2]), default) : throw new KeyNotFoundException(name);

        public string? GetText(string key) =>
            Translations.TryGetValue(key, out var texts) && texts.TryGetValue(Language, out var text) ? text : null;
    }

    /// <summary>Which map the survivor is on.</summary>
    public static class ExploreSearchStateManager
    {
        public static int CurrentMapId { get; set; }
        public static int GetCurrentMapId() => CurrentMapId;
    }

    /// <summary>The maps joined by stairs; a route is the maps passed through after the first.</summary>
    public static class FloorRouteHelper
    {
        public static System.Collections.Generic.List<int[]> Stairs { get; set; } = [];

        public static List<int>? GetRoute(int fromMap, int toMap)
        {
            var cameFrom = new System.Collections.Generic.Dictionary<int, int> { [fromMap] = fromMap };
            var queue = new Queue<int>([fromMap]);
            while (queue.TryDequeue(out var map) && map != toMap)
                foreach (var next in Stairs.Where(pair => pair.Contains(map)).Select(pair => pair[0] == map ? pair[1] : pair[0]))
                    if (cameFrom.TryAdd(next, map))
                        queue.Enqueue(next);
            if (!cameFrom.ContainsKey(toMap))
                return null;
            var route = new List<int>();
            for (var map = toMap; map != fromMap; map = cameFrom[map])
                route.Insert(0, map);
            return route;
        }
    }

    /// <summary>Notices in the corner of the screen.</summary>
    public static class NoticeManager
    {
        public static event Action<string, string>? Shown;
        public static void ShowTip(string source, string text) => Shown?.Invoke(source, text);
    }

    /// <summary>The chat line; the web UI's <c>gameChat(line)</c> sends through it.</summary>
    public static class ChatManager
    {
        public static event Action<string>? MessageSent;
        public static void SendChatMessage(string text) => MessageSent?.Invoke(text);
    }

    public sealed class SoundInstance(string path)
    {
        public string Path { get; } = path;
        public bool IsPlaying { get; private set; } = true;

        public void Stop()
        {
            if (!IsPlaying)
                return;
            IsPlaying = false;
            AudioManager.OnStopped(this);
        }
    }

    public static class AudioManager
    {
        public static event Action<SoundInstance>? Started, Stopped;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SoundInstance PlaySound(string path)
        {
            var sound = new SoundInstance(path);
            Started?.Invoke(sound);
            return sound;
        }

        internal static void OnStopped(SoundInstance sound) => Stopped?.Invoke(sound);
    }
}

namespace GameCore.HotUpdate.UI
{
    /// <summary>A document in the game's web UI, with the scripts run in it since it loaded.</summary>
    public sealed class WebView(string name)
    {
        public static event Action<WebView, string>? Changed;
        public string Name { get; } = name;
        public string? Document { get; private set; }
        public System.Collections.Generic.List<string> Scripts { get; } = [];

        public void Load(string html)
        {
            Document = html;
            Scripts.Clear();
            Changed?.Invoke(this, "shown");
        }

        public void Unload()
        {
            Document = null;
            Scripts.Clear();
            Changed?.Invoke(this, "hidden");
        }

        public void RunScript(string script)
        {
            if (Document == null)
                return;
            Scripts.Add(script);
            Changed?.Invoke(this, script);
        }

        /// <summary>The document with its scripts in the order they ran, for a browser.</summary>
        public string Page() =>
            (Document ?? "").Replace("</body>", string.Concat(Scripts.Select(script => $"<script>{script}</script>\n")) + "</body>");
    }

    public static class WebUi
    {
        public static WebView Window { get; } = new("window");
        public static WebView Hud { get; internal set; } = new("hud");
    }
}

namespace GameCore.HotUpdate.Battle.Show
{
    public sealed class HotKeyManager
    {
        public bool _isTextInputActive;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update() { }
    }
}

namespace GameCore.HotUpdate.Battle.Logic
{
    using Il2CppSystem.Collections.Generic;

    public enum WorldStateType { Loading, Battle }

    public abstract class BaseEntity : Il2CppObjectBase
    {
        public long InstanceId;
    }

    public abstract class BaseAgent : BaseEntity
    {
        public System.Collections.Generic.List<object> Components = [];
    }

    public sealed class LeadingRole : BaseAgent;

    public sealed class TransformComponent
    {
        public Vector3 Position;
    }

    public static class AgentTools
    {
        public static T? GetAgentComponent<T>(BaseAgent agent) where T : class => agent.Components.OfType<T>().FirstOrDefault();
    }

    public sealed class AgentManager
    {
        public LeadingRole? Role;
        public System.Collections.Generic.HashSet<int> HomeMaps = [];
        public LeadingRole? GetLeadingRole() => Role;
        public bool IsHomeMap(int mapId) => HomeMaps.Contains(mapId);
    }

    public sealed class GameTimeManager
    {
        public WorldStateType WorldStateType;
        public int TotalHours;
    }

    public sealed class ActionManager
    {
        public System.Collections.Generic.List<(long Role, int Action, long Target)> Queue = [];
        public bool HasActionInQueue(long roleId, int actionId, long target) => Queue.Contains((roleId, actionId, target));
    }

    public sealed class ProficiencyManager
    {
        public float RarePreyBonus = 1f, EmptyWeightReduction;
        public float GetRarePreyBonus() => RarePreyBonus;
        public float GetTrapEmptyWeightReduction() => EmptyWeightReduction;
    }

    public sealed class ItemEntity : BaseEntity
    {
        public int ItemConfigId, ItemCount, StartTime, TimeLeft;
        public long OwnerId;
    }

    public sealed class ItemManager
    {
        public List<ItemEntity> Items = [];
        public static System.Collections.Generic.HashSet<long> ExcludedOwners { get; set; } = [];
        public List<ItemEntity> GetAllAvailableItems(long roleId) => new(Items);
        public static bool IsExcludedFromCostPool(long ownerId) => ExcludedOwners.Contains(ownerId);
    }

    public sealed class PlacedTrap
    {
        public long InstanceId;
        public string? SlotNodeName;
        public int TrapConfigId, PreyItemConfigId, BaitItemConfigId, CurrentDurability, MaxDurability, StoredCount;
        public bool HasPrey => PreyItemConfigId > 0;
    }

    public sealed class TrapManager
    {
        public const int PickupPrey = 1802, Dismantle = 1803;
        public static System.Collections.Generic.Dictionary<string, float> Talents { get; set; } = [];
        public Dictionary<long, PlacedTrap>? _placedTraps = [];
        internal BattleLogicWorld World = null!;

        public PlacedTrap? GetTrapById(long id) => _placedTraps != null && _placedTraps.TryGetValue(id, out var trap) ? trap : null;

        /// <summary>Baits an empty trap with a unit of the item, when the trap takes that bait.</summary>
        public void OnSetTrapBait(long trapId, long instanceId, int itemId)
        {
            var trap = GetTrapById(trapId);
            var item = World._ItemManager.Items.FirstOrDefault(item => item.InstanceId == instanceId);
            var row = Singleton<ConfigManager>.Instance?._Config_Trap_Dict?.GetValueOrDefault(trap?.TrapConfigId ?? 0);
            if (trap == null || item == null || item.ItemConfigId != itemId || item.ItemCount <= 0 || trap.BaitItemConfigId != 0 || row?.Bait_id?.Contains(itemId) != true)
                return;
            if (--item.ItemCount == 0)
                World._ItemManager.Items.Remove(item);
            trap.BaitItemConfigId = itemId;
        }

        public void OnStartPickupTrapPrey(long trapId) => Queue(PickupPrey, trapId);
        public void OnStartTakeStoredPrey(long trapId, int count) => Queue(PickupPrey, trapId);
        public void OnStartTrapDismantle(long trapId) => Queue(Dismantle, trapId);

        public int GetCaptureDurabilityCost(Config_Trap row) => row.Capture_Cost;

        public static int GetStoreItemCount(PlacedTrap trap) => trap.StoredCount;

        /// <summary>1 holding prey, 3 halted (worn out, or a full store), 2 without bait, 0 armed.</summary>
        public static int GetTrapHudStatus(PlacedTrap trap)
        {
            var row = Singleton<ConfigManager>.Instance?._Config_Trap_Dict?.GetValueOrDefault(trap.TrapConfigId);
            return trap.HasPrey ? 1
                : trap.CurrentDurability <= 0 || row is { Prey_Capacity: > 0 } && trap.StoredCount >= row.Prey_Capacity ? 3
                : trap.BaitItemConfigId == 0 && row?.Bait_id?.Count > 0 ? 2
                : 0;
        }

        public static float GetTalentEffectRatio(string talent) => Talents.GetValueOrDefault(talent);

        private void Queue(int action, long trapId)
        {
            if (World._AgentManager.Role is { } role)
                World._ActionManager.Queue.Add((role.InstanceId, action, trapId));
        }
    }

    public sealed class BattleLogicWorld : Il2CppObjectBase
    {
        public AgentManager _AgentManager = new();
        public GameTimeManager _GameTimeManager = new();
        public ActionManager _ActionManager = new();
        public TrapManager _TrapManager = new();
        public ProficiencyManager? _ProficiencyManager = new();
        public ItemManager _ItemManager = new();

        /// <summary>The save this game was loaded from or last saved to; null before the first save.</summary>
        public string? SaveKey;
    }
}
