/*
 * Computes the smallest rect that encloses the bounds of a set of blocks in a chosen coordinate
 * system; with no blocks, the corners stay at positive and negative infinity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace MelvaTia.JuicyBlocks.Games.Grids
{


	public static class BlockExtensions
	{
		public static Rect GetBounds(this IEnumerable<Block> self, Grid.CoordinateSystems system) {
			var min = new Vector2(Single.PositiveInfinity, Single.PositiveInfinity);
			var max = new Vector2(Single.NegativeInfinity, Single.NegativeInfinity);
			foreach (var block in self) {
				var bounds = block.GetBounds(system);
				min = Vector2.Min(bounds.min, min);
				max = Vector2.Max(bounds.max, max);
			}

			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}
	}
}
