using System;

namespace TrapHub.Core;

/// <summary>A map id counts wrong as a floor: the basement is 101, the ground floor is 1.</summary>
public static class Floors
{
    public const int GroundMap = 1;
    public const int BasementMap = 101;
    public const int UpstairsMap = 102;

    /// <summary>The floor a map id is on, counted the way people count floors.</summary>
    public static int Level(int mapId) => mapId switch
    {
        BasementMap => -1,
        GroundMap => 1,
        UpstairsMap => 2,
        _ => mapId,
    };

    /// <summary>The map id of a floor, or the level itself when it is not one of ours.</summary>
    public static int MapId(int level) => level switch
    {
        -1 => BasementMap,
        1 => GroundMap,
        2 => UpstairsMap,
        _ => level,
    };

    /// <summary>How many steps of stairs go from one floor to another, there being no floor zero.</summary>
    public static int Steps(int fromLevel, int toLevel)
    {
        int steps = Math.Abs(toLevel - fromLevel);
        // With no floor zero, a move that crosses between basement and upper floors is one step
        // shorter than the gap: from -1 to 2 the gap is 3 but only 2 steps are climbed.
        return fromLevel < 0 == toLevel < 0 ? steps : steps - 1;
    }
}
