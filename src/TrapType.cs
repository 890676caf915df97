/*
 * Defines a trap kind: catch cost, empty weight, prey rates and accepted bait ids.
 */
namespace TrapHub.Core;

public sealed record TrapType(int Id, string Name, string Icon, bool HasStore, int CatchCost, float EmptyWeight,
    IReadOnlyList<PreyRate> Prey, IReadOnlySet<int> AcceptedBait);
