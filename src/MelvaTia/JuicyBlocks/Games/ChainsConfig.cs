/*
 * Defines the grid's chain settings asset, whose only field switches chains on or off, and
 * ChainState, a pair of running counts that Clear and Combo combine across their matches with the
 * Max overloads. Each overload takes the larger value per field, and the mixed overloads treat a
 * missing value as (0,0).
 */
using System;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games
{
	namespace Grids
	{
		/// <summary>
		/// The config for evaluating chains.
		/// </summary>
		[CreateAssetMenu(
			fileName = "CHAINS New",
			menuName = "Config/Games/Grids/Chains")]
		public class ChainsConfig
			: ScriptableObject
		{
			/// <summary>Are chains enabled?</summary>
			[Tooltip("Are chains enabled?")]
			public bool m_IsEnabled = true;
		}
	}

	[Serializable]
	public struct ChainState
	{
		public int BlockCount;
		public int ClearCount;

		//--------------------------------------------------
		// Constructor
		//--------------------------------------------------
		public ChainState(int blockCount, int clearCount)
		{
			BlockCount = blockCount;
			ClearCount = clearCount;
		}


		//--------------------------------------------------
		// Comparison Operations
		//--------------------------------------------------
		public static ChainState Max(ChainState a, ChainState b)
		{
			// Each field is maxed on its own, so the result can mix both inputs: (4,1) and (2,3)
			// give (4,3).
			return new ChainState (
				Mathf.Max(a.BlockCount, b.BlockCount),
				Mathf.Max(a.ClearCount, b.ClearCount));
		}

		public static ChainState Max(ChainState a, ChainState? b)
		{
			return Max (a, b.HasValue ? b.Value : default(ChainState));
		}

		public static ChainState Max(ChainState? a, ChainState b)
		{
			return Max (b, a.HasValue ? a.Value : default(ChainState));
		}

		/// <summary>
		/// Unlike the mixed overloads, one present value is returned as is, and two missing values
		/// stay null instead of becoming (0,0).
		/// </summary>
		public static ChainState? Max(ChainState? a, ChainState? b)
		{
			bool aHasValue = a.HasValue;
			bool bHasValue = b.HasValue;

			if (aHasValue) {
				if (bHasValue) {
					return Max (a.Value, b.Value);
				} else {
					return a.Value;
				}
			} else {
				if (bHasValue) {
					return b.Value;
				} else {
					return null;
				}
			}
		}
	} // ChainState
}
