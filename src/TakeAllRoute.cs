namespace TrapHub.Core;

/// <summary>
/// The order Take all opens traps: the current floor first, then the cheapest floor to reach
/// from there — and inside a floor the nearest trap of the ones that still hold something.
/// Pure, so it can be fed plain data.
/// </summary>
public static class TakeAllRoute
{
    /// <summary>Whether this trap holds anything the tour can take — catch, or stock in the store.</summary>
    public static bool HasCatch(Trap trap) =>
        (trap.PreyId > 0 || trap.StoreCount > 0) && !trap.IsTakeQueued;

    public static IReadOnlyList<Trap> Plan(IEnumerable<Trap> traps, int playerFloor,
        Spot playerPosition, Func<int, int, int> floorCost, int? onlyFloor)
    {
        // Traps already queued for taking are left out. Nearest empties each floor's list, so
        // holding shrinks to nothing.
        var holding = traps
            .Where(trap => HasCatch(trap)
                // One floor's submenu takes only that floor.
                && (onlyFloor is not { } limit || trap.Floor == limit))
            .GroupBy(trap => trap.Floor)
            .ToDictionary(group => group.Key, group => group.ToList());
        var route = new List<Trap>();
        var at = playerFloor;
        var position = playerPosition;
        while (holding.Count > 0)
        {
            // The cheapest floor to reach, ties on the nearer one then the lower number — so
            // the order is the same every tour.
            var from = at;
            // The current floor ranks -1, so it goes first while it still holds something, ahead
            // of any cost of zero or more.
            at = holding.Keys
                .OrderBy(next => next == from ? -1 : floorCost(from, next))
                .ThenBy(next => Math.Abs(next - from))
                .ThenBy(next => next)
                .First();
            foreach (var trap in Nearest(holding[at], position)) route.Add(trap);
            // Every group has at least one trap, so route is never empty here. The next floor's
            // nearest search starts from this last trap.
            position = route[^1].Position;
            holding.Remove(at);
        }
        return route;
    }

    /// <summary>
    /// Greedy: each next pick is the nearest to the previous one, and picks are removed from the
    /// list passed in.
    /// </summary>
    private static IEnumerable<Trap> Nearest(List<Trap> left, Spot from)
    {
        var position = from;
        while (left.Count > 0)
        {
            // Ties go to the lower trap id, so equal distances give a stable order.
            var trap = left
                .OrderBy(trap => Distance(trap.Position, position))
                .ThenBy(trap => trap.Id)
                .First();
            left.Remove(trap);
            position = trap.Position;
            yield return trap;
        }
    }

    /// <remarks>Horizontal — a different floor is its own hop, priced by <c>floorCost</c>.</remarks>
    private static float Distance(Spot a, Spot b) =>
        (a.X - b.X) * (a.X - b.X) + (a.Z - b.Z) * (a.Z - b.Z);
}
