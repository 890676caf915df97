using System.Collections.Generic;

namespace TrapHub.Core;

/// <summary>
/// One prey type that a trap can catch.
/// </summary>
public sealed record PreyItem(int Id, string Name, string Icon, bool IsRare);

/// <summary>
/// The static rule data: trap shapes, bait items, prey items, the per-room bias, and the
/// room names.
/// </summary>
public sealed record TrapCatalog(
    IReadOnlyDictionary<int, TrapType> Types,
    IReadOnlyDictionary<int, BaitItem> Baits,
    IReadOnlyDictionary<int, PreyItem> Prey,
    IReadOnlyDictionary<int, string> RoomNames,
    IReadOnlyDictionary<int, IReadOnlyDictionary<int, float>> RoomBias)
{
    /// <summary>Relative weight (1.0 = neutral) of <paramref name="preyId"/> inside <paramref name="roomId"/>.</summary>
    public float RoomCoefficient(int roomId, int preyId)
        => RoomBias.TryGetValue(roomId, out var bias) && bias.TryGetValue(preyId, out var coefficient)
            ? coefficient
            : 1.0f;

    /// <summary>
    /// Unknown rooms get a generated label, so the result is never null.
    /// </summary>
    public string RoomName(int roomId) => RoomNames.TryGetValue(roomId, out var name) ? name : $"Room {roomId}";

    /// <summary>
    /// Baits are checked before prey, so an id present in both tables resolves to the bait's name.
    /// Unknown ids yield "Item {id}" rather than null.
    /// </summary>
    public string ItemName(int itemId)
        => Baits.TryGetValue(itemId, out var bait) ? bait.Name : Prey.TryGetValue(itemId, out var prey) ? prey.Name : $"Item {itemId}";
}

/// <summary>
/// The talent bonuses that modify the odds.
/// </summary>
public sealed record OddsBonus(
    float BaitTalent,
    float EmptyReduction,
    float RareBonus)
{
    /// <summary>
    /// Only the rare bonus is 1 here; the other two fields are 0.
    /// </summary>
    public static readonly OddsBonus None = new(0f, 0f, 1f);
}

/// <summary>A snapshot of everything the model needs.</summary>
public sealed record TrapWorld(
    TrapCatalog Catalog,
    IReadOnlyList<Trap> Traps,
    IReadOnlyList<BaitUnit> Stock,
    OddsBonus Bonus,
    int PlayerFloor,
    Spot PlayerPosition,
    string SaveKey);
