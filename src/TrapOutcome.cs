namespace TrapHub.Core;

/// <summary>
/// What one action on the traps amounted to. Each case is a separate record so
/// that a case only carries the data that is meaningful for it.
/// </summary>
public abstract record TrapOutcome
{
    /// <summary>
    /// Private so that only the records nested here can derive from it, which keeps the set of
    /// cases closed. Equality is by value, so two outcomes of the same case with the same data
    /// compare equal.
    /// </summary>
    private TrapOutcome()
    {
    }

    /// <summary>No game is loaded.</summary>
    public sealed record NoGame : TrapOutcome;

    /// <summary>The interaction could not run yet; <paramref name="Reason"/> says why.</summary>
    public sealed record NotReady(string Reason) : TrapOutcome;

    /// <summary>The trap is no longer there.</summary>
    public sealed record Gone : TrapOutcome;

    /// <summary>Traps were baited. <paramref name="NoBait"/>: how
    /// many of the Count fed were bare. <paramref name="RefusedCount"/>: how many were
    /// refused.</summary>
    public sealed record Baited(int Count, int NoBait, int RefusedCount) : TrapOutcome;

    /// <summary>
    /// A single trap was fed; unlike Baited, this names the trap and the bait instead of giving
    /// counts.
    /// </summary>
    public sealed record BaitedOne(string Trap, string Bait) : TrapOutcome;

    /// <summary>Nothing to feed.</summary>
    public sealed record NothingToBait : TrapOutcome;

    /// <summary>
    /// Carries the trap's name so the caller can say which one was already baited.
    /// </summary>
    public sealed record AlreadyBaited(string Trap) : TrapOutcome;

    /// <summary>The trap cannot be baited.</summary>
    public sealed record CantBait(string Trap) : TrapOutcome;

    /// <summary>No bait preset to feed from.</summary>
    public sealed record NoPreset(string Trap) : TrapOutcome;

    /// <summary>The preset for the trap has no bait left.</summary>
    public sealed record NoBaitLeft(string Trap, string Preset) : TrapOutcome;

    /// <summary>Count = queued, Floors = the floors they are on, RefusedCount = refusals.</summary>
    public sealed record Taking(int Count, int Floors, int RefusedCount) : TrapOutcome;

    /// <summary>Nothing to take; <paramref name="AlreadyQueued"/> is how many were already
    /// queued.</summary>
    public sealed record NothingToTake(int AlreadyQueued) : TrapOutcome;

    /// <summary>
    /// Names the one trap being dismantled, whereas Taking reports counts.
    /// </summary>
    public sealed record Dismantling(string Trap) : TrapOutcome;

    /// <summary>The trap refused the interaction.</summary>
    public sealed record Refused(string Trap) : TrapOutcome;

    /// <summary>A take followed by a bait, reported as one outcome.</summary>
    public sealed record Checked(TrapOutcome Take, TrapOutcome Bait) : TrapOutcome;
}
