using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games
{
	namespace Grids
	{
		/// <summary>
		/// The config for how blocks past a match threshold should be cleared from the grid.
		/// </summary>
		[CreateAssetMenu(
			fileName = "CLEARS New",
			menuName = "Config/Games/Grids/Clears")]
		public class ClearsConfig
			: ScriptableObject
		{
			/// <summary>How long (in seconds) a combo/match stays on the grid before clearing.</summary>
			[Tooltip("How long (in seconds) a combo/match stays on the grid before clearing.")]
			public float m_TimeAfterMatch = 0f;

            /// <summary>Matches won't clear until all matches are ready to clear.</summary>
            [Tooltip("Matches won't clear until all matches are ready to clear.")]
            public bool m_OnlyClearWhenAllMatchesAreReady = false;

            /// <summary>How long (in seconds) blocks take to clear.</summary>
            [Tooltip("How long (in seconds) blocks take to clear.")]
            public float m_ClearDuration = 0.25f;
		}
	}
}
