/*
 * A Combo is a pooled grid object that groups matches, collects their distinct blocks and a chain
 * state, and registers itself on each match and block. Grid.CheckForMatches spawns one for the
 * matches that have no combo yet, and CreateConsumeCombo spawns one around a single consume match.
 * A Clear later attaches through SetClearing, and SetReadyToDespawn empties the lists so the
 * pooled instance is reused empty.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games
{
	namespace Grids
	{
	    public class Combo
            : GridObject<Combo>
	    {
	        //--------------------------------------------------
	        // Construction
	        //--------------------------------------------------
	        private Combo()
	            : base()
	        {
	            // Initial capacities come from each pool's Count; the lists start empty.
	            Blocks = new List<Block>(PooledObject<Block>.Pool.Count);
                Matches = new List<Match>(PooledObject<Match>.Pool.Count);
	        }

	        public static void InitPool()
	        {
	            // The private constructor is reached only through this instantiator, and the pool
	            // is asked to reserve 100 instances.
	            PooledObject<Combo>.Pool.Instantiator
	                = Instantiator<Combo>.FromFunc(() => new Combo());

	            PooledObject<Combo>.Pool.Reserve(100);
            }

            //--------------------------------------------------
            // Config
            //--------------------------------------------------
            public CombosConfig Config { get { return GridConfig.m_Combos; } }

            //--------------------------------------------------
			// Data
			//--------------------------------------------------

            // Chain state when the block became combined into Match.
            public ChainState ChainBefore { get; private set; }

            // Chain state after the block counted toward Match. This may be the same as ChainBefore,
            // if this block is blacklisted from counting toward the chain.
            public ChainState ChainAfter { get; private set; }

            public List<Block> Blocks { get; private set; }
            public int BlockCount { get; private set; }        // not really necessary, currently. might be used in the future.

            public bool IsConsume { get; private set; }         // true if blocks gathered for this combo were to be consumed, not matched

            public List<Match> Matches { get; private set; }
            public int MatchCount { get; private set; }

            public Clear Clear { get; private set; }

            //--------------------------------------------------
            // Init
            //--------------------------------------------------
            internal static Combo Spawn(Grid grid, IEnumerable<Match> matches, bool isConsume=false)
            {
                var combo = GridObject<Combo>.Spawn(grid);
                combo.Init(matches, isConsume);
                return combo;
            }

            private void Init(IEnumerable<Match> matches, bool isConsume)
            {
                IsConsume = isConsume;

                Matches.Clear();
                Matches.AddRange(matches);
                // MatchCount and BlockCount are snapshots taken at Init and are not updated when
                // SetReadyToDespawn empties the lists.
                MatchCount = Matches.Count;

                Blocks.Clear();
                // Distinct keeps a block shared by two matches from being counted twice in
                // BlockCount.
                Blocks.AddRange(Matches.SelectMany(m => m.Blocks).Distinct());
                BlockCount = Blocks.Count;

                var chainBefore = new ChainState();
                // A consume combo ignores its matches' chain states, so its chain starts at (0,0):
                // consuming 4 blocks gives ChainAfter (4,0).
                if (!IsConsume)
                {
                    foreach (var match in Matches)
                    {
                        // Per-field maximum across matches: (3,1) and (5,0) give (5,1).
                        chainBefore = ChainState.Max(chainBefore, match.ChainBefore);
                    }
                }
                ChainBefore = chainBefore;

                var chainAfter = chainBefore;
                // Only the block count is added here. ClearCount stays the same, because
                // Clear.Init is where one clear gets added.
                chainAfter.BlockCount += BlockCount;
                ChainAfter = chainAfter;

                foreach (var match in Matches) { match.SetCombo(this); }
                foreach (var block in Blocks) { block.SetCombo(this); }
            }

            public void SetClearing(Clear clear)
            {
                Clear = clear;
            }

            public override void SetReadyToDespawn()
            {
                // The lists are emptied after the base call so a reused instance starts with no
                // matches or blocks. Clear.FixedUpdate calls this when its clear finishes.
                base.SetReadyToDespawn();
                Matches.Clear();
                Blocks.Clear();
            }
		}

	}
}
