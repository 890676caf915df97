namespace TrapHub.Core;

/// <summary>
/// A Checked outcome is never worth showing, whatever its count; other outcomes count as zero.
/// </summary>
public static class TrapMessages
{
    /// <summary>Count of a checked outcome (taken + baited).</summary>
    public static int CheckedCount(TrapOutcome outcome)
        => outcome is TrapOutcome.Checked c
            ? (c.Take is TrapOutcome.Taking t ? t.Count : 0)
            + (c.Bait is TrapOutcome.Baited b ? b.Count : 0)
            : 0;

    /// <summary>
    /// Only a baited outcome with a positive count is shown.
    /// </summary>
    public static bool IsWorthShowing(TrapOutcome outcome)
        => outcome is TrapOutcome.Baited b && b.Count > 0;
}
