/*
 * Represents one cell of the grid, pooled and reused. Init places the cell at a column and row and
 * links it to its adjacent cells. Blocks report themselves through RegisterBlock and
 * UnregisterBlock, so the cell knows which block rests in it, which block is heading to it and
 * which blocks are passing through. OwningBlock combines the first two of these. Check logs an
 * error for any of these records that disagrees with the block's own motion state.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    public class GridSpace : GridObject<GridSpace>
    {
        private GridSpace()
        {
            AllBlocks = new List<Block>(8);
            BlocksMovingThrough = new List<Block>(8);
            HorizontalNeighbours = new List<GridSpace>(2);
            VerticalNeighbours = new List<GridSpace>(2);
            Neighbours = new List<GridSpace>(4);
        }

        public static void InitPool()
        {
            PooledObject<GridSpace>.Pool.Instantiator = Instantiator<GridSpace>.FromFunc(() =>
            {
                return new GridSpace();
            });
            // Reserves 250 spaces ahead of play; a default 8 by 14 grid needs 112.
            PooledObject<GridSpace>.Pool.Reserve(250);
        }

        public Int32 X { get; private set; }
        public Int32 Y { get; private set; }
        public Vector2 GetPosition(Grid.CoordinateSystems system)
        {
            return Grid.SpacePoint(X, Y, 0.5f, 0.5f, system);
        }
        public Rect GetBounds(Grid.CoordinateSystems system)
        {
            return Grid.SpaceBounds(X, Y, system);
        }
        public GridSpace Above { get; private set; }
        public GridSpace Below { get; private set; }
        public GridSpace Left { get; private set; }
        public GridSpace Right { get; private set; }
        public List<GridSpace> HorizontalNeighbours { get; private set; }
        public List<GridSpace> VerticalNeighbours { get; private set; }
        public List<GridSpace> Neighbours { get; private set; }
        public ChainState? ClearChain { get; set; }

        /// <summary>
        /// Looks up a space relative to this one through Grid.SpaceAt, for example (1, 0) for the
        /// space to the right.
        /// </summary>
        public GridSpace AtOffset(Int32 x, Int32 y)
        {
            return Grid.SpaceAt(X + x, Y + y);
        }

        /// <summary>
        /// Links neighbours in the order left, right, below, above, and skips any side on the grid
        /// edge. The space at (0, 0) gets only Right and Above, while an interior space gets all
        /// four. The neighbour lists are appended to here and are emptied only in OnDespawned, so
        /// they start empty only for a newly constructed or despawned space.
        /// </summary>
        public void Init(Int32 x, Int32 y)
        {
            X = x;
            Y = y;
            StoppedBlock = null;
            AllBlocks.Clear();
            if (X > 0)
            {
                Left = Grid.SpaceAt(X - 1, Y);
                HorizontalNeighbours.Add(Left);
                Neighbours.Add(Left);
            }
            if (X < Grid.Width - 1)
            {
                Right = Grid.SpaceAt(X + 1, Y);
                HorizontalNeighbours.Add(Right);
                Neighbours.Add(Right);
            }
            if (Y > 0)
            {
                Below = Grid.SpaceAt(X, Y - 1);
                VerticalNeighbours.Add(Below);
                Neighbours.Add(Below);
            }
            if (Y < Grid.Height - 1)
            {
                Above = Grid.SpaceAt(X, Y + 1);
                VerticalNeighbours.Add(Above);
                Neighbours.Add(Above);
            }
        }

        /// <summary>
        /// Returns false for a null on either side instead of throwing. Otherwise it looks b up in
        /// a's neighbour list, which holds only orthogonal neighbours, so diagonal spaces are never
        /// neighbours.
        /// </summary>
        public static Boolean AreNeighbours(
            GridSpace a,
            GridSpace b)
        {
            if (a == null)
            {
                return false;
            }
            if (b == null)
            {
                return false;
            }
            return a.Neighbours.Contains(b);
        }

        public Block StoppedBlock { get; private set; }
        public Block BlockMovingTo { get; private set; }
        /// <summary>
        /// A resting block takes priority; otherwise the block on its way here claims the space, so
        /// a space can be owned before anything arrives.
        /// </summary>
        public Block OwningBlock
        {
            get
            {
                return
                    (StoppedBlock != null)
                        ? StoppedBlock
                        : BlockMovingTo;
            }
        }
        public List<Block> BlocksMovingThrough { get; private set; }
        public List<Block> AllBlocks { get; private set; }

        /// <summary>
        /// A block stopped here claims both StoppedBlock and BlockMovingTo. A block whose path
        /// crosses this space is listed as passing through, and it claims BlockMovingTo only if
        /// this space is its destination. A block that fits neither case is ignored.
        /// </summary>
        internal void RegisterBlock(Block block)
        {
            if (block.Motion.StoppedAt == this)
            {
                StoppedBlock = block;
                BlockMovingTo = block;
                AllBlocks.Add(block);
            }
            else if (block.Motion.MovingThrough.Contains(this))
            {
                if (block.Motion.To == this)
                {
                    BlockMovingTo = block;
                }
                BlocksMovingThrough.Add(block);
                AllBlocks.Add(block);
            }
        }

        /// <summary>
        /// Each reference is cleared only if it points at this block, so another block's claim on
        /// the space is left alone.
        /// </summary>
        internal void UnregisterBlock(Block block)
        {
            if (StoppedBlock == block)
            {
                StoppedBlock = null;
            }
            if (BlockMovingTo == block)
            {
                BlockMovingTo = null;
            }
            BlocksMovingThrough.Remove(block);
            AllBlocks.Remove(block);
        }

        /// <summary>
        /// Forgets all blocks at once, without checking which ones were registered.
        /// </summary>
        internal void UnregisterBlocks()
        {
            StoppedBlock = null;
            BlockMovingTo = null;
            BlocksMovingThrough.Clear();
            AllBlocks.Clear();
        }

        public override String ToString()
        {
            return String.Format("{0}, {1}", X, Y);
        }

        /// <summary>
        /// These checks only log errors and change nothing, so play continues after a failure.
        /// </summary>
        public void Check()
        {
            if (StoppedBlock != null)
            {
                if (StoppedBlock.Motion.StoppedAt != this)
                {
                    Debug.LogError("StoppedBlock stopped in another space.");
                }
                if (!BlocksMovingThrough.Contains(StoppedBlock))
                {
                    Debug.LogError("StoppedBlock missing from BlocksMovingThrough");
                }
                if (!AllBlocks.Contains(StoppedBlock))
                {
                    Debug.LogError("StoppedBlock missing from AllBlocks");
                }
            }
            if (BlockMovingTo != null)
            {
                if (BlockMovingTo.Motion.To != this)
                {
                    Debug.LogError("BlockMovingTo moving to another space.");
                }
                if (!BlocksMovingThrough.Contains(BlockMovingTo))
                {
                    Debug.LogError("BlockMovingTo missing from BlocksMovingThrough");
                }
                if (!AllBlocks.Contains(BlockMovingTo))
                {
                    Debug.LogError("BlockMovingTo missing from AllBlocks");
                }
            }
            foreach (Block block in BlocksMovingThrough)
            {
                if (!block.Motion.IsMovingThrough(this))
                {
                    Debug.LogError("Block in BlocksMovingThrough is not moving through this space.");
                }
            }
            foreach (Block block in AllBlocks)
            {
                if (!block.Motion.Spaces.Contains(this))
                {
                    Debug.LogError("Block in BlocksMovingThrough is not moving through this space.");
                }
            }
        }

        /// <summary>
        /// Resets the coordinates to -1 and drops every block and neighbour link, so a reused space
        /// carries nothing over.
        /// </summary>
        public override void OnDespawned()
        {
            base.OnDespawned();
            X = -1;
            Y = -1;
            StoppedBlock = null;
            BlockMovingTo = null;
            AllBlocks.Clear();
            BlocksMovingThrough.Clear();
            Left = null;
            Right = null;
            Above = null;
            Below = null;
            HorizontalNeighbours.Clear();
            VerticalNeighbours.Clear();
            Neighbours.Clear();
        }
    }
}
