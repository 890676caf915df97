using System;
using System.Collections.Generic;

namespace TrapHub.Core;

/// <summary>The world a picker was last drawn from, so an empty result can say a world went or it never was there.</summary>
public sealed class DrawnFrom
{
    /// <summary>
    /// When false, a change in player position alone does not make a world count as new.
    /// </summary>
    private readonly bool _isPositionDrawn;
    private TrapWorld? _world;
    private PresetBook? _book;

    public DrawnFrom(bool isPositionDrawn)
    {
        _isPositionDrawn = isPositionDrawn;
    }

    /// <summary>Whether the picker was last drawn from this world and book.</summary>
    public bool IsSame(TrapWorld world, PresetBook book)
        => _world is not null && ReferenceEquals(book, _book) && IsSameWorld(world, _world, _isPositionDrawn);

    /// <summary>Called once the picker is drawn.</summary>
    public void Remember(TrapWorld world, PresetBook book)
    {
        // IsSame matches the book by reference, so an equal but separate book counts as new.
        _world = world;
        _book = book;
    }

    /// <summary>Drops the remembered world, so the next one counts as new.</summary>
    public void Forget()
    {
        // Until the next Remember, IsSame is always false.
        _world = null;
        _book = null;
    }

    /// <summary>Whether two passes read the same world: the position counts only when it is drawn.</summary>
    public static bool IsSameWorld(TrapWorld a, TrapWorld b, bool isPositionDrawn)
        => ReferenceEquals(a.Catalog, b.Catalog)
           && a.PlayerFloor == b.PlayerFloor
           && (!isPositionDrawn || a.PlayerPosition == b.PlayerPosition)
           && a.SaveKey == b.SaveKey && a.Bonus == b.Bonus
           && IsSameList(a.Traps, b.Traps) && IsSameList(a.Stock, b.Stock);

    /// <summary>
    /// Compared item by item in order, so the same items in another order count as different.
    /// </summary>
    private static bool IsSameList<T>(IReadOnlyList<T> a, IReadOnlyList<T> b) where T : IEquatable<T>
    {
        if (a.Count != b.Count) {
            return false;
        }

        for (var index = 0; index < a.Count; index++) {
            if (!a[index].Equals(b[index])) {
                return false;
            }
        }

        return true;
    }
}
