/*
 * Asset-based app settings: an identifier, the Metagame configuration that App hands to its
 * Metagame, and a level-setup flag.
 */
using MelvaTia.JuicyBlocks.Games;
using UnityEngine;


namespace MelvaTia.JuicyBlocks
{


	[CreateAssetMenu(fileName = "APP", menuName = "Config/App")]
	public class AppConfig : ScriptableObject 
	{
		public string m_ID = "APP";	
		
		[Tooltip("Config for the metagame (levels, character collection, etc)")]
		public MetagameConfig m_Metagame;

		public bool m_SkipLevelSetup = true;
	}
}
