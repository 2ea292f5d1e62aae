/*
 * Settings asset giving, in seconds, how long a swap of two blocks and a fall each take; both
 * default to 0.2.
 */
using System;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    [CreateAssetMenu(fileName="MOTION New", menuName="Config/Games/Grids/Motion")]
    public class MotionConfig : ScriptableObject
    {
        [Tooltip("How long (in seconds) it takes for two blocks to swap positions.")]
        public Single m_SwapDuration = 0.2f;
        [Tooltip("How long (in seconds) it takes for a block to fall.")]
        public Single m_FallDuration = 0.2f;
    }
}
