/*
 * A pooled set of grid spaces, used to build and query groups of cells on one Grid. Sets come only
 * from the static factories, which take an instance from a shared pool, bind it to a grid and fill
 * it by row, column, rectangle, explicit spaces, or by combining other sets. Callers must call
 * Despawn when done: it unbinds the grid, empties the set and returns it to the pool, so a
 * despawned reference must not be used again. The query methods walk the member spaces lazily and
 * report the blocks stopped at, overlapping or moving through them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games.Grids {
	public class SpaceSet : HashSet<GridSpace>
    {
        /// <summary>
        /// Shared by every set; Spawn takes from it and Despawn gives back to it.
        /// </summary>
        public static Pool<SpaceSet> Pool
        {
            get;
            private set;
        }

        static SpaceSet()
        {
            // The factory lambda is the only caller of the private constructor, so new instances
            // arise only when the pool creates them.
            Pool = new Pool<SpaceSet>(100, () => new SpaceSet());
        }

        /// <summary>
        /// The base set is seeded with every pooled GridSpace and then cleared, so it starts empty
        /// while its internal storage is already sized for that many items.
        /// </summary>
        private SpaceSet() : base(PooledObject<GridSpace>.Pool.AllItems())
        {
            Clear();
        }

        ////////////////////////////////////////////////////////////////////////////
        // Methods: Spawning
        ////////////////////////////////////////////////////////////////////////////

        private static SpaceSet Spawn(Grid grid)
        {
            // A reused instance may still hold an old grid and members until Init resets them.
            SpaceSet set = Pool.Take();

            set.Init(grid);

            return set;
        }

        public void Despawn()
        {
            // Shutdown runs before the set re-enters the pool, so a pooled set holds no grid and
            // no spaces.
            Shutdown();

            Pool.Give(this);
        }

        ////////////////////////////////////////////////////////////////////////////
        // Construction Methods
        ////////////////////////////////////////////////////////////////////////////
        
        public static SpaceSet Empty(Grid grid)
        {
            SpaceSet result = Spawn(grid);

            return result;
        }

        public static SpaceSet Full(Grid grid)
        {
            SpaceSet result = Spawn(grid);

            result.Fill();

            return result;
        }
        
        public static SpaceSet Copy(SpaceSet other)
        {
            // The result takes the source's grid and the same members; later edits to either set
            // do not affect the other.
            SpaceSet result = Spawn(other.Grid);

            result.UnionWith(other);

            return result;
        }

        public static SpaceSet Single(GridSpace space)
        {
            SpaceSet result = Spawn(space.Grid);

            result.Add(space);

            return result;
        }

        public static SpaceSet Single(Grid grid, int x, int y)
        {
            return Single(grid.SpaceAt(x, y));
        }

        public static SpaceSet Rect(Grid grid, int minX, int maxX, int minY, int maxY)
        {
            SpaceSet result = Spawn(grid);

            result.AddRect(minX, maxX, minY, maxY);

            return result;
        }

        public static SpaceSet FromSpaces(Grid grid, params GridSpace[] spaces)
        {
            return FromSpaces(grid, (IEnumerable<GridSpace>) spaces);
        }

        public static SpaceSet FromSpaces(Grid grid, IEnumerable<GridSpace> spaces)
        {
            SpaceSet result = Spawn(grid);

            result.AddRange(spaces);

            return result;
        }

        public static SpaceSet Row(Grid grid, int y)
        {
            SpaceSet result = Spawn(grid);

            result.AddRow(y);

            return result;
        }

        public static SpaceSet Column(Grid grid, int x)
        {
            SpaceSet result = Spawn(grid);

            result.AddColumn(x);

            return result;
        }

        public static SpaceSet Union(SpaceSet a, SpaceSet b)
        {
            // The result is bound to a's grid; b's grid is not checked.
            SpaceSet result = Spawn(a.Grid);

            result.UnionWith(a);
            result.UnionWith(b);

            return result;
        }

        public static SpaceSet Union(Grid grid, params SpaceSet[] sets)
        {
            return Union(grid, (IEnumerable<SpaceSet>) sets);
        }

        public static SpaceSet Union(Grid grid, IEnumerable<SpaceSet> sets)
        {
            SpaceSet result = Spawn(grid);

            foreach (SpaceSet set in sets)
            {
                result.UnionWith(set);
            }

            return result;
        }

        public static SpaceSet Intersect(SpaceSet a, SpaceSet b)
        {
            // Works on a copy, so a is left unchanged.
            SpaceSet result = Copy(a);

            result.IntersectWith(b);

            return result;
        }

        public static SpaceSet Intersect(Grid grid, params SpaceSet[] sets)
        {
            return Intersect(grid, (IEnumerable<SpaceSet>) sets);
        }

        public static SpaceSet Intersect(Grid grid, IEnumerable<SpaceSet> sets)
        {
            // Starts from the full grid, so an empty sequence of sets yields every space, and each
            // set then narrows it.
            SpaceSet result = Full(grid);

            foreach (SpaceSet set in sets)
            {
                result.IntersectWith(set);
            }

            return result;
        }

        ////////////////////////////////////////////////////////////////////////////
        // Methods
        ////////////////////////////////////////////////////////////////////////////
        
        private void Init(Grid grid)
        {
            Grid = grid;

            // Clearing here drops any members a pooled instance still held.
            Clear();
        }

        private void Shutdown()
        {
            // After this, the Add methods throw because Grid is null.
            Grid = null;

            Clear();
        }

        ////////////////////////////////////////////////////////////////////////////
        // Properties
        ////////////////////////////////////////////////////////////////////////////

        public Grid Grid
        {
            get;
            private set;
        }
        
        ////////////////////////////////////////////////////////////////////////////
        // Methods
        ////////////////////////////////////////////////////////////////////////////

        public void AddRow(int y)
        {
            for (int x = 0; x < Grid.Width; x++)
            {
                Add(Grid.SpaceAt(x, y));
            }
        }

        public void AddColumn(int x)
        {
            for (int y = 0; y < Grid.Height; y++)
            {
                Add(Grid.SpaceAt(x, y));
            }
        }

        /// <summary>
        /// Both bounds are inclusive: minX=1, maxX=2, minY=0, maxY=0 adds (1,0) and (2,0); if min
        /// exceeds max, nothing is added.
        /// </summary>
        public void AddRect(int minX, int maxX, int minY, int maxY)
        {
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    Add(Grid.SpaceAt(x, y));
                }
            }
        }

        public void Fill()
        {
            foreach (GridSpace space in Grid.Spaces)
            {
                Add(space);
            }
        }

        public IEnumerable<Block> BlocksStoppedAt()
        {
            foreach (GridSpace space in this)
            {
                if (space.StoppedBlock != null)
                {
                    yield return space.StoppedBlock;
                }
            }
        }

        /// <summary>
        /// A block spanning several member spaces is reported once here, because Distinct removes
        /// repeats.
        /// </summary>
        public IEnumerable<Block> BlocksOverlapping()
        {
            return BlocksOverlapping_Fast().Distinct();
        }
        
        /// <summary>
        /// Yields a block once per member space that holds it, so repeats are possible; it also
        /// avoids the extra pass that Distinct costs.
        /// </summary>
        public IEnumerable<Block> BlocksOverlapping_Fast()
        {
            foreach (GridSpace space in this)
            {
                foreach (Block block in space.AllBlocks)
                {
                    yield return block;
                }
            }
        }

        public IEnumerable<Block> BlocksMovingThrough()
        {
            return BlocksMovingThrough_Fast().Distinct();
        }

        public IEnumerable<Block> BlocksMovingThrough_Fast()
        {
            foreach (GridSpace space in this)
            {
                foreach (Block block in space.BlocksMovingThrough)
                {
                    yield return block;
                }
            }
        }
    }
}
