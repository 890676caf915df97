/*
 * Turns a trap type's prey rates into catch chances for one bait and room. Each prey weight is
 * scaled by bait, talent, room and rarity, an empty weight is added, and every weight is divided
 * by the total so the prey chances and Nothing sum to one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrapHub.Core
{
	public sealed record OddsResult(IReadOnlyList<(int Id, double Chance)> Prey, double Nothing)
	{
		public double Catch => 1 - Nothing;
	}

	public static class Odds
	{
		private const float DefaultEmptyWeight = 50f;

		public static OddsResult For(TrapType type, int baitId, int roomId, TrapCatalog catalog, OddsBonus bonus)
		{
			var bait = catalog.Baits.TryGetValue(baitId, out var data) ? data : null;

			var weights = new List<(int Id, double Weight)>();
			foreach (var rate in type.Prey)
			{
				double w = rate.BaseRate * (bait?.CoefficientFor(rate.PreyId) ?? 1f);
				if (baitId != 0) w *= 1 + bonus.BaitTalent;
				w *= catalog.RoomCoefficient(roomId, rate.PreyId);
				// A rare bonus below 1 is clamped, so rarity never lowers a weight.
				if (catalog.Prey.TryGetValue(rate.PreyId, out var p) && p.IsRare) w *= Math.Max(1f, bonus.RareBonus);
				if (w > 0) weights.Add((rate.PreyId, w));
			}

			// With EmptyReduction 0.2 and no type weight, empty is 0.8 × 50 = 40.
			var empty = (1 - bonus.EmptyReduction) * (type.EmptyWeight > 0 ? type.EmptyWeight : DefaultEmptyWeight);
			var total = weights.Sum(prey => prey.Weight) + Math.Max(0.0, empty);
			// No positive weights at all yields a result of pure Nothing.
			if (total <= 0) return new OddsResult(Array.Empty<(int, double)>(), 1.0);

			return new OddsResult(
				weights.Select(prey => (prey.Id, Chance: prey.Weight / total)).OrderByDescending(prey => prey.Chance).ToList(),
				Math.Max(0.0, empty) / total);
		}
	}
}
