namespace TrapHub.Core;

/// <summary>Where a trap sits.</summary>
public readonly record struct Spot(float X, float Y, float Z);
