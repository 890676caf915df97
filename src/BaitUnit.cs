/*
 * Defines records for held bait stacks and for bait items with per-prey coefficients.
 */
namespace TrapHub.Core;

/// <summary>
/// HoursLeftAt never returns below 1: start 10, duration 5, hour 12 gives 3, and hour 20 gives 1.
/// </summary>
public sealed record BaitUnit(long InstanceId, int ItemId, int Count, bool IsInBag, int? HoursLeft)
{
    // TimeLeft <= 0 时没有剩余小时数，映射成 null。
    public static int? HoursLeftAt(int startTime, int timeLeft, int hourNow)
        => timeLeft > 0 ? Math.Max(1, startTime + timeLeft - hourNow) : null;
}

public sealed record BaitItem(int Id, string Name, string Icon, BaitKind Kind,
    IReadOnlyDictionary<int, float> Coefficients)
{
    // 查不到就是 1f。
    public float CoefficientFor(int preyId)
        => Coefficients.TryGetValue(preyId, out var c) ? c : 1f;
}
