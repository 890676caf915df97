namespace TrapHub.Core;

/// <summary>The base rate a prey is caught at.</summary>
public sealed record PreyRate(int PreyId, float BaseRate);
