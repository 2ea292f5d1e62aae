/*
 * Asset that Metagame is built from: the config of the one Game it creates, and the level pack
 * configs.
 */
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Levels;
using UnityEngine;


namespace MelvaTia.JuicyBlocks
{
	[CreateAssetMenu(fileName = "METAGAME New", menuName = "Config/Metagame")]
	public class MetagameConfig : ScriptableObject
	{
		[Tooltip("Config for the game played on each level.")]
		public GameConfig m_Game;

		[Tooltip("The level packs, in the order they are shown and unlocked.")]
		public LevelPackConfig[] m_LevelPacks;
	}
}
