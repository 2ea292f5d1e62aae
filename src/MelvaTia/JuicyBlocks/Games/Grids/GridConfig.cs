/*
 * Holds the per-grid settings as a Unity asset: the grid's size in columns and rows, plus
 * references to separate motion, match, combo, chain and clear config assets that grid objects
 * reach through their Grid's Config.
 */
using System;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    /// <summary>
    /// CreateAssetMenu lets new instances be made from Unity's Create menu, named "GRID New" by
    /// default.
    /// </summary>
    [CreateAssetMenu(fileName="GRID New", menuName="Config/Games/Grids/Grid")]
    public class GridConfig : ScriptableObject
    {
        public String m_DisplayName = "Grid Config";
        [Tooltip("The number of columns in the grid.")]
        public Int32 m_LevelWidth = 8;
        [Tooltip("The number of rows.")]
        public Int32 m_LevelHeight = 14;
        [Tooltip("Settings for the motion of blocks.")]
        public MotionConfig m_Motion;
        [Tooltip("Settings for matches (when N or more blocks are lined up / connected")]
        public MatchesConfig m_Matches;
        [Tooltip("Config for scoring 'comboes' (simultaneous matches grouped together for scoring).")]
        public CombosConfig m_Combos;
        [Tooltip("Config for scoring 'chains' (when one combo/match clearing causes blocks to fall creating another combo/match).")]
        public ChainsConfig m_Chains;
        [Tooltip("Settings for clearing comboes/matches.")]
        public ClearsConfig m_Clears;
    }
}
