/*
 * Finds matches on the grid without creating them. Depending on MatchesConfig, Run scans either
 * connected groups of one block type, breadth-first, or horizontal and vertical runs. Each match
 * is stored as an inclusive index range into one flat block list, which GetMatch and GetMatches
 * read back. SpawnedBlockWouldMatch reuses the same scans in a query mode that pretends a given
 * block type sits in one space, also counts blocks that are still moving in, and only reports
 * whether any match would form. All working collections are reused between runs and reset by
 * Clear.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Games.Grids
{
    public class MatchFinder
    {
        public MatchFinder(Grid grid)
        {
            Grid = grid;
            MatchCount = 0;
            Blocks = new List<Block>(PooledObject<Block>.Pool.Count);
            // Filling the set from every pooled block and then clearing it leaves it empty but
            // with room for the whole pool.
            BlocksSet = new HashSet<Block>(PooledObject<Block>.Pool.AllItems());
            BlocksSet.Clear();
            MatchStarts = new List<Int32>(PooledObject<Match>.Pool.Count);
            MatchEnds = new List<Int32>(PooledObject<Match>.Pool.Count);
            CurrentSpaces = new List<GridSpace>(PooledObject<GridSpace>.Pool.Count);
            ClosedSpaces = new HashSet<GridSpace>(PooledObject<GridSpace>.Pool.AllItems());
            ClosedSpaces.Clear();
            SpacesToOpen = new Queue<GridSpace>(PooledObject<GridSpace>.Pool.Count);
            SpacesToOpen.Clear();
        }

        public Grid Grid { get; private set; }
        public MatchesConfig MatchesConfig { get { return Grid.Config.m_Matches; } }
        public Int32 MatchCount { get; private set; }
        private List<Block> Blocks { get; set; }
        private HashSet<Block> BlocksSet { get; set; }
        private List<Int32> MatchStarts { get; set; }
        private List<Int32> MatchEnds { get; set; }
        private List<GridSpace> CurrentSpaces { get; set; }
        /// <summary>
        /// Evaluated lazily from CurrentSpaces, so it must be read before CurrentSpaces is cleared.
        /// It reads StoppedBlock, which is why spawn query mode refuses it.
        /// </summary>
        private IEnumerable<Block> CurrentBlocks
        {
            get
            {
                if (InSpawnQueryMode)
                {
                    Debug.LogError("Can't get actual blocks when querying a spawn.");
                    return null;
                }
                return CurrentSpaces.Select(s => s.StoppedBlock);
            }
        }
        private HashSet<GridSpace> ClosedSpaces { get; set; }
        private Queue<GridSpace> SpacesToOpen { get; set; }
        private Boolean InSpawnQueryMode { get; set; }
        private GridSpace SpawnQuerySpace { get; set; }
        private BlockTypes SpawnQueryBlockType { get; set; }
        private Boolean SpawnQueryResult { get; set; }

        /// <summary>
        /// In query mode, the query space always has the query type, and any other space counts if
        /// its stopped or incoming block has a matchable type. In a normal run, only a stopped
        /// block that can match counts. A null result means the space breaks any run or group.
        /// </summary>
        private BlockTypes? BlockTypeInSpace(GridSpace space)
        {
            if (InSpawnQueryMode)
            {
                // If this is the query space, use the query block type.
                if (space == SpawnQuerySpace)
                {
                    return SpawnQueryBlockType;
                }
                // Otherwise, look for STOPPED or MOVING TO block.
                Block block = space.StoppedBlock ?? space.BlockMovingTo;
                if ((block != null) && block.Type.IsMatchable())
                {
                    return block.Type;
                }
            }
            else
            {
                // Only look for STOPPED block.
                Block block = space.StoppedBlock;
                if ((block != null) && block.CanMatch)
                {
                    return block.Type;
                }
            }
            return null;
        }

        /// <summary>
        /// Blocks are stored flat. For matches of 3 and then 4 blocks, MatchStarts is [0, 3] and
        /// MatchEnds is [2, 6], with both ends inclusive. The enumeration is lazy, so its results
        /// reflect the finder only until the next Run or Clear.
        /// </summary>
        public IEnumerable<Block> GetMatch(Int32 index)
        {
            for (Int32 i = MatchStarts[index]; i <= MatchEnds[index]; i++)
            {
                yield return Blocks[i];
            }
        }
        public IEnumerable<IEnumerable<Block>> GetMatches()
        {
            for (Int32 index = 0; index < MatchCount; index++)
            {
                yield return GetMatch(index);
            }
        }

        /// <summary>
        /// Also leaves spawn query mode, so a Run after a query scans real blocks again.
        /// </summary>
        public void Clear()
        {
            MatchCount = 0;
            InSpawnQueryMode = false;
            SpawnQuerySpace = null;
            SpawnQueryResult = false;
            Blocks.Clear();
            BlocksSet.Clear();
            MatchStarts.Clear();
            MatchEnds.Clear();
            CurrentSpaces.Clear();
            ClosedSpaces.Clear();
            SpacesToOpen.Clear();
        }

        public void Run()
        {
            Clear();
            RunImpl();
        }

        /// <summary>
        /// Any-shape mode replaces line scanning entirely. Otherwise both line directions can run,
        /// so a block on both a horizontal and a vertical line can appear in two matches.
        /// </summary>
        private void RunImpl()
        {
            if (MatchesConfig.m_AnyShape)
            {
                RunBlob();
                return;
            }
            // Run horizontal scans.
            if (MatchesConfig.m_HorizontalLines)
            {
                RunHorizontal();
            }
            // Run vertical scans.
            if (MatchesConfig.m_VerticalLines)
            {
                RunVertical();
            }
        }

        private void RunHorizontal()
        {
            // Counting starts at 1 for the query space itself and walks outwards until it reaches
            // a different or empty space. With two matching blocks to the left and one to the
            // right, the count is 4, which is enough for the default minimum of 3.
            if (InSpawnQueryMode)
            {
                // Find how far to the left and right of the query space there are matching blocks.
                Int32 matchCount = 1;
                GridSpace s;
                for (s = SpawnQuerySpace.Left; s != null; s = s.Left)
                {
                    BlockTypes? type = BlockTypeInSpace(s);
                    if ((type != SpawnQueryBlockType) || !type.HasValue)
                    {
                        break;
                    }
                    matchCount++;
                }
                for (s = SpawnQuerySpace.Right; s != null; s = s.Right)
                {
                    BlockTypes? type = BlockTypeInSpace(s);
                    if ((type != SpawnQueryBlockType) || !type.HasValue)
                    {
                        break;
                    }
                    matchCount++;
                }
                if (matchCount >= MatchesConfig.m_MinBlocks)
                {
                    SpawnQueryResult = true;
                }
            }
            else
            {
                // Find all horizontal lines.
                for (Int32 y = Grid.MinY; y <= Grid.MaxY; y++)
                {
                    BlockTypes? currentType = null;
                    for (Int32 x = Grid.MinX; x <= Grid.MaxX; x++)
                    {
                        GridSpace space = Grid.SpaceAt(x, y);
                        BlockTypes? type = BlockTypeInSpace(space);
                        if (!type.HasValue)
                        {
                            // No type.
                            FlushMatch();
                            // Resetting the type makes the next typed space start a fresh run,
                            // even if it repeats the type from before the gap.
                            currentType = null;
                            continue;
                        }
                        if (type != currentType)
                        {
                            // Different type.
                            FlushMatch();
                        }
                        CurrentSpaces.Add(space);
                        currentType = type;
                    }
                    FlushMatch();
                }
            }
        }

        /// <summary>
        /// Mirrors RunHorizontal, with columns in place of rows.
        /// </summary>
        private void RunVertical()
        {
            if (InSpawnQueryMode)
            {
                // Find how far above and below the query space there are matching blocks.
                Int32 matchCount = 1;
                GridSpace s;
                for (s = SpawnQuerySpace.Above; s != null; s = s.Above)
                {
                    BlockTypes? type = BlockTypeInSpace(s);
                    if ((type != SpawnQueryBlockType) || !type.HasValue)
                    {
                        break;
                    }
                    matchCount++;
                }
                for (s = SpawnQuerySpace.Below; s != null; s = s.Below)
                {
                    BlockTypes? type = BlockTypeInSpace(s);
                    if ((type != SpawnQueryBlockType) || !type.HasValue)
                    {
                        break;
                    }
                    matchCount++;
                }
                if (matchCount >= MatchesConfig.m_MinBlocks)
                {
                    SpawnQueryResult = true;
                }
            }
            else
            {
                // Find all vertical lines.
                for (Int32 x = Grid.MinX; x <= Grid.MaxX; x++)
                {
                    BlockTypes? currentType = null;
                    for (Int32 y = Grid.MinY; y <= Grid.MaxY; y++)
                    {
                        GridSpace space = Grid.SpaceAt(x, y);
                        BlockTypes? type = BlockTypeInSpace(space);
                        if (!type.HasValue)
                        {
                            // No type.
                            FlushMatch();
                            currentType = null;
                            continue;
                        }
                        if (type != currentType)
                        {
                            // Different type.
                            FlushMatch();
                        }
                        CurrentSpaces.Add(space);
                        currentType = type;
                    }
                    FlushMatch();
                }
            }
        }

        private void RunBlob()
        {
            if (InSpawnQueryMode)
            {
                RunBlob(SpawnQuerySpace);
            }
            else
            {
                // Starts a search from every block of the grid; the next overload skips blocks
                // that are already in a recorded match.
                foreach (Block block in Grid.Blocks)
                {
                    RunBlob(block);
                }
            }
        }

        private void RunBlob(Block startBlock)
        {
            // Only scan from blocks we haven't already visited and that match.
            if (!startBlock.CanMatch || BlocksSet.Contains(startBlock))
            {
                return;
            }
            // Ignore blocks that somehow don't have a space.
            GridSpace startSpace = startBlock.Motion.StoppedAt;
            if (startSpace == null)
            {
                Debug.LogError("Expected a stopped-at space if a block can match.");
                return;
            }
            RunBlob(startSpace);
        }

        /// <summary>
        /// The start space must have a type, or Value throws; in query mode the query type
        /// guarantees one.
        /// </summary>
        private void RunBlob(GridSpace startSpace)
        {
            BlockTypes type = (BlockTypeInSpace(startSpace)).Value;
            // Breadth-first search.
            SpacesToOpen.Enqueue(startSpace);
            while (SpacesToOpen.Count > 0)
            {
                // Open any spaces we haven't visited yet, that match.
                GridSpace space = SpacesToOpen.Dequeue();
                // Add returns false for a space that is already closed. Spaces of another type are
                // closed too, so each space is examined once per search.
                if (!ClosedSpaces.Add(space))
                {
                    continue;
                }
                BlockTypes? blockType = BlockTypeInSpace(space);
                if (blockType != type || !blockType.HasValue)
                {
                    continue;
                }
                // Add it to the potential match.
                CurrentSpaces.Add(space);
                // Add neighbours.
                foreach (GridSpace neighbour in space.Neighbours)
                {
                    SpacesToOpen.Enqueue(neighbour);
                }
            }
            // Visited spaces are forgotten after each search, so a later search can cross them
            // again; BlocksSet is what stops a search from starting at a block that is already in
            // a match.
            SpacesToOpen.Clear();
            ClosedSpaces.Clear();
            FlushMatch();
        }

        /// <summary>
        /// Turns the pending spaces into a match when there are at least m_MinBlocks of them; in
        /// query mode it just sets the result instead. Fewer spaces are discarded. CurrentSpaces is
        /// always emptied, ready for the next run.
        /// </summary>
        private void FlushMatch()
        {
            if (CurrentSpaces.Count >= MatchesConfig.m_MinBlocks)
            {
                if (InSpawnQueryMode)
                {
                    SpawnQueryResult = true;
                }
                else
                {
                    MatchCount++;
                    MatchStarts.Add(Blocks.Count);
                    Blocks.AddRange(CurrentBlocks);
                    BlocksSet.UnionWith(CurrentBlocks);
                    MatchEnds.Add(Blocks.Count - 1);
                }
            }
            CurrentSpaces.Clear();
        }

        /// <summary>
        /// Calls RunImpl rather than Run, because Run's Clear would turn query mode off again.
        /// Query mode stays on until the next Clear or Run, and MatchCount stays 0 because no
        /// matches are recorded.
        /// </summary>
        public Boolean SpawnedBlockWouldMatch(BlockTypes type, GridSpace space)
        {
            Clear();

            InSpawnQueryMode = true;
            SpawnQuerySpace = space;
            SpawnQueryBlockType = type;
            SpawnQueryResult = false;

            RunImpl();

            return SpawnQueryResult;
        }
    }
}
