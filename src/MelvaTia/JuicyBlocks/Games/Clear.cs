/*
 * A Clear is a pooled grid object that takes over a set of matches, or bare blocks, for the timed
 * clearing phase. Init gathers the distinct blocks and combos, works out the chain state, and
 * points every member back at this clear. The Grid then ticks FixedUpdate until Time passes
 * Duration, when the members and the clear itself are marked ready to despawn and the lists are
 * emptied for reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games
{
	namespace Grids
	{
	    public class Clear
            : GridObject<Clear>
	    {
	        //--------------------------------------------------
	        // Construction
	        //--------------------------------------------------
	        private Clear()
	            : base()
	        {
	            // Initial capacities come from each pool's Count; the lists themselves start
	            // empty.
	            Blocks = new List<Block>(PooledObject<Block>.Pool.Count);
                Matches = new List<Match>(PooledObject<Match>.Pool.Count);
                Comboes = new List<Combo>(PooledObject<Combo>.Pool.Count);
	        }

	        public static void InitPool()
	        {
	            // The private constructor is reached only through this instantiator, so instances
	            // come from the pool, which is asked to reserve 100.
	            PooledObject<Clear>.Pool.Instantiator
	                = Instantiator<Clear>.FromFunc(() => new Clear());

	            PooledObject<Clear>.Pool.Reserve(100);
            }

	        //--------------------------------------------------
            // Config
            //--------------------------------------------------
            public ClearsConfig Config { get { return GridConfig.m_Clears; } }


            //--------------------------------------------------
            // Data
            //--------------------------------------------------

            // Chain state when the block became combined into Match.
            public ChainState ChainBefore { get; private set; }

            // Chain state after the block counted toward Match. This may be the same as ChainBefore,
            // if this block is blacklisted from counting toward the chain.
            public ChainState ChainAfter { get; private set; }

            //--------------------------------------------------
            // Clear Content
            //--------------------------------------------------
            public List<Block> Blocks   { get; private set; }
            public List<Match> Matches  { get; private set; }
            public List<Combo> Comboes  { get; private set; }

            public float GetStaggerTime(Block block)
            {
                return 0f;
            }

            //--------------------------------------------------
            // State
            //--------------------------------------------------
            public float Time { get; private set; }
            public float Duration { get; private set; }
            /// <summary>
            /// Time must be positive as well as past Duration, so a just-spawned clear is never
            /// finished, even with a zero Duration. With Duration 0.25 and ticks of 0.1, it
            /// finishes on the third tick (0.3 &gt; 0.25).
            /// </summary>
            public bool IsFinished { get { return Time > 0f && Time > Duration; } }

	        //--------------------------------------------------
	        // Init
	        //--------------------------------------------------
	        internal static Clear Spawn(Grid grid, IEnumerable<Match> matches)
	        {
	            // A pooled instance may hold state from an earlier use, so Init resets Time,
	            // Duration and all three lists before anything reads them.
	            var clear = GridObject<Clear>.Spawn(grid);
                clear.Init(matches);
                return clear;
	        }

            internal static Clear Spawn(Grid grid, IEnumerable<Block> blocks)
            {
                var clear = GridObject<Clear>.Spawn(grid);
                clear.Init(blocks);
                return clear;
            }

	        private void Init(IEnumerable<Match> matches)
	        {
	            Time = 0f;
	            Duration = Config.m_ClearDuration;

	            Matches.Clear();
	            Matches.AddRange(matches);

	            Blocks.Clear();
	            // A block shared by two matches, such as the corner of an L shape, is listed once,
	            // so it counts once toward the chain.
	            Blocks.AddRange(Matches.SelectMany(m => m.Blocks).Distinct());

	            Comboes.Clear();
	            // Matches without a combo are skipped, and matches that share one combo add it
	            // only once.
	            Comboes.AddRange(Matches.Select(m => m.Combo).Where(c => c != null).Distinct());

	            var chainBefore = new ChainState();
	            foreach (var match in Matches)
	            {
	                // Starting from (0,0), the per-field maximum is taken: matches with
	                // ChainBefore (4,1) and (2,2) give (4,2).
	                chainBefore = ChainState.Max(chainBefore, match.ChainBefore);
	            }
	            ChainBefore = chainBefore;

	            var chainAfter = chainBefore;
	            // Adds the distinct block count and one clear: (4,2) with 5 blocks becomes (9,3).
	            chainAfter.BlockCount += Blocks.Count;
	            chainAfter.ClearCount += 1;
	            ChainAfter = chainAfter;

	            foreach (var match in Matches) { match.SetClearing(this); }
	            foreach (var block in Blocks) { block.SetClearing(this); }
	            foreach (var combo in Comboes) { combo.SetClearing(this); }

	            Duration = Config.m_ClearDuration;
	        }

            /// <summary>
            /// Bare blocks have no matches to take a chain from, so the chain starts at zero: 3
            /// blocks give ChainAfter (3,1).
            /// </summary>
            private void Init(IEnumerable<Block> blocks)
            {
                Time = 0f;
                Duration = Config.m_ClearDuration;

                Matches.Clear();

                Blocks.Clear();
                Blocks.AddRange(blocks);

                Comboes.Clear();

                var chainBefore = new ChainState();
                ChainBefore = chainBefore;

                var chainAfter = chainBefore;
                chainAfter.BlockCount += Blocks.Count;
                chainAfter.ClearCount += 1;
                ChainAfter = chainAfter;

                foreach (var match in Matches) { match.SetClearing(this); }
                foreach (var block in Blocks) { block.SetClearing(this); }
                foreach (var combo in Comboes) { combo.SetClearing(this); }

                Duration = Config.m_ClearDuration;
            }



	        internal void FixedUpdate(float deltaTime)
	        {
	            Time += deltaTime;

	            if (IsFinished)
	            {
	                // Members are marked before the lists are emptied. Emptying the lists means
	                // the pooled instance carries no references into its next use, and
	                // Grid.FixedUpdate runs its despawn check after this tick.
	                foreach (var block in Blocks) { block.SetReadyToDespawn(); }
	                foreach (var match in Matches) { match.SetReadyToDespawn(); }
	                foreach (var combo in Comboes) { combo.SetReadyToDespawn(); }
	                Blocks.Clear();
	                Matches.Clear();
	                Comboes.Clear();

	                this.SetReadyToDespawn();
	            }
	        }
	    }
	} // namespace Grids
} // namespace Games
