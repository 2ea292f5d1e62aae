/*
 * Settings asset that chooses which shapes MatchFinder treats as matches and how many blocks they
 * need.
 */
using System;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    [CreateAssetMenu(fileName="MATCHES New", menuName="Config/Games/Grids/Matches")]
    public class MatchesConfig : ScriptableObject
    {
        [Tooltip("A block that's just finished moving can match before we check if it is falling.")]
        public Boolean m_CanMatchBeforeFall = false;
        /// <summary>
        /// When set, connected groups are searched and the two line flags below are not consulted.
        /// </summary>
        [Tooltip("Any connected group of blocks will create matches.")]
        public Boolean m_AnyShape = false;
        [Tooltip("Horizontal lines of blocks will create matches.")]
        public Boolean m_HorizontalLines = true;
        [Tooltip("Vertical lines of blocks will create matches.")]
        public Boolean m_VerticalLines = true;
        /// <summary>
        /// Compared with &gt;=, so the default of 3 accepts lines or groups of 3 or more blocks.
        /// </summary>
        [Tooltip("The minimum number of connected blocks to create a match.")]
        public Int32 m_MinBlocks = 3;
    }
}
