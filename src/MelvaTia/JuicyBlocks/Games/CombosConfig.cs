using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games
{
	namespace Grids
	{
		/// <summary>
		/// The config for evaluating combos.
		/// </summary>
		[CreateAssetMenu(
			fileName = "COMBOS New",
			menuName = "Config/Games/Grids/Combos")]
		public class CombosConfig
			: ScriptableObject
		{
			/// <summary>Are combos enabled?</summary>
			[Tooltip("Are combos enabled?")]
			public bool m_IsEnabled = true;
		}
	}
}
