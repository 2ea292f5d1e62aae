/*
 * Represents one group of matched blocks, taken from a pool. Init copies the blocks, marks each
 * one as matched by this match, and derives the chain state from the blocks' fall chains.
 * FixedUpdate then ages the match until IsReadyToClear is true. A clear and a combo can be
 * attached along the way.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    public class Match : GridObject<Match>
    {
        private Match()
        {
            // Sized to the block pool's count, so even a match of every pooled block fits without
            // the list growing.
            Blocks = new List<Block>(PooledObject<Block>.Pool.Count);
        }

        public static void InitPool()
        {
            PooledObject<Match>.Pool.Instantiator = Instantiator<Match>.FromFunc(() =>
            {
                return new Match();
            });
            PooledObject<Match>.Pool.Reserve(100);
        }

        public static Match Spawn(
            Grid grid,
            IEnumerable<Block> blocks,
            Boolean isConsume = false)
        {
            Match item = GridObject<Match>.Spawn(grid);
            item.Init(blocks, isConsume);
            return item;
        }

        private void Init(IEnumerable<Block> blocks, Boolean isConsume)
        {
            Clear = null;
            Combo = null;
            IsConsume = isConsume;
            Blocks.Clear();
            Blocks.AddRange(blocks);
            BlockCount = Blocks.Count;
            TimeSinceCreated = 0f;
            // ChainState is a value type, so ChainBefore below keeps its own copy and the later
            // BlockCount increase shows only in ChainAfter. A consume match skips the blocks' fall
            // chains and starts from a default chain.
            ChainState chainState = new ChainState();
            foreach (Block block in Blocks)
            {
                if (!IsConsume)
                {
                    chainState = ChainState.Max(chainState, block.Motion.FallChain);
                }
                block.SetMatched(this);
            }
            ChainBefore = chainState;
            chainState.BlockCount += BlockCount;
            ChainAfter = chainState;
        }

        public MatchesConfig Config { get { return GridConfig.m_Matches; } }
        public ChainState ChainBefore { get; private set; }
        public ChainState ChainAfter { get; private set; }
        public List<Block> Blocks { get; private set; }
        public Boolean IsConsume { get; private set; }
        public Int32 BlockCount { get; private set; }
        public Single TimeSinceCreated { get; private set; }
        public Boolean IsClearing { get { return Clear != null; } }
        public Clear Clear { get; private set; }
        public Combo Combo { get; private set; }
        /// <summary>
        /// With m_TimeAfterMatch at 0.5 and a step of 0.02 seconds, the match becomes ready after
        /// about 25 FixedUpdate calls.
        /// </summary>
        public Boolean IsReadyToClear { get { return TimeSinceCreated >= ClearsConfig.m_TimeAfterMatch; } }

        internal void FixedUpdate(Single deltaTime)
        {
            TimeSinceCreated += deltaTime;
        }

        public void SetClearing(Clear clear)
        {
            Clear = clear;
        }

        public void SetCombo(Combo combo)
        {
            Combo = combo;
        }

        public override void SetReadyToDespawn()
        {
            base.SetReadyToDespawn();
            // BlockCount keeps the original count after the list is emptied.
            Blocks.Clear();
        }
    }
}
