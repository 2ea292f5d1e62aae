/*
 * Asset settings for one game mode: display name, high-score save key prefix, grid config, and the
 * finishing slowdown rate and duration.
 */
using UnityEngine;

using MelvaTia.JuicyBlocks.Games.Grids;

namespace MelvaTia.JuicyBlocks.Games
{
	[CreateAssetMenu(fileName = "GAME New", menuName = "Config/Games/Game")]
	public class GameConfig : ScriptableObject 
	{
		public string m_DisplayName = "Game Mode";

		public string m_SaveKey = "GAMEMODE New";

		public GridConfig m_Grid;

		public float m_FinishingTimeScale_SmoothRate = 0.999f;
		public float m_FinishingDuration = 1.0f;
	}	
}
