using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static MelvaTia.JuicyBlocks.Games.Levels.PuzzleTools;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games.Levels;

namespace MelvaTia.JuicyBlocks.Games
{
	namespace Grids
	{
	    /// <summary>The datastructure that holds all the spaces and blocks for a level being played.</summary>
	    public class Grid
	    {
	        public Grid(Game game)
	        {
	            Instance = this;
	            Game = game;
	            IsActive = false;

	            Spaces = new GridObjectList<GridSpace>(this);
	            Blocks = new GridObjectList<Block>(this);
	            Matches = new GridObjectList<Match>(this);
	            Clears = new GridObjectList<Clear>(this);
	            Comboes = new GridObjectList<Combo>(this);

	            GridObjects = new IGridObjectList[]
	            {
	                Spaces,
	                Blocks,
	                Matches,
	                Clears,
	                Comboes,
	            };

	            MatchFinder = new MatchFinder(this);
            }

	        //--------------------------------------------------
	        // App
	        //--------------------------------------------------

	        public static Grid Instance { get; private set; }
	        public Game Game { get; private set; }


	        //--------------------------------------------------
	        // Data
	        //--------------------------------------------------
	        /// <summary>Config object holding the settings for all aspects of the grid.</summary>
	        public GridConfig Config { get; private set; }

	        /// <summary>Specialized data for whatever mode we're playing. Contains the save structure and the level
	        /// settings.</summary>
	        public Level Level { get; private set; }

	        /// <summary>Is this grid currently being used for play?</summary>
	        public bool IsActive { get; private set; }

	        /// <summary>How many spaces wide is the grid?</summary>
	        public int Width { get; private set; }

	        /// <summary>How many spaces high is the grid?</summary>
	        public int Height { get; private set; }

	        /// <summary>In standard grid coordinates, the X value of the left-most spaces that can be a block's center.</summary>
	        public int MinX { get { return 0; } }

	        /// <summary>In standard grid coordinates, the X value of the right-most spaces that can be a block's center.</summary>
	        public int MaxX { get { return Width - 1; } }

	        /// <summary>In standard grid coordinates, the Y value of the bottom-most spaces that can be a block's center.</summary>
	        public int MinY { get { return 0; } }

	        /// <summary>In standard grid coordinates, the Y value of the top-most spaces that can be a block's center.</summary>
	        public int MaxY { get { return Height - 1; } }

	        /// <summary>How many moves the player has taken so far. A move is a player-driven swap.</summary>
	        public int MovesTaken { get; private set; }

	        /// <summary>How many more moves the player gets to take before the puzzle is considered failed.</summary>
	        public int MovesLeft { get; private set; }

	        /// <summary>Returns the move taken AFTER the last one taken (if one exists).
	        /// Returns null if no more moves are scripted. Move spaces are NOT inclusive - they are
	        /// like selection rectangles. Its FromSpace is where the cursor would start dragging.
	        /// It's ToSpace is where the blocks would end up.</summary>
	        public Move NextHintMove
            {
	            get
	            {
	                if (!Game.Instance.IsRunning || MovesTaken >= Game.Instance.Level.Hints)
	                {
	                    return null;
	                }
	                return Game.Instance.Level.Config.m_Solution[MovesTaken];
	            }
	        }

	        /// <summary>Has the puzzle been solved (i.e., all blocks are Wild now)?</summary>
	        public bool IsSolved
            {
	            get
	            {
	                return Blocks.Where(b => b.Type.IsMatchable()).IsEmpty();
	            }
	        }

	        //--------------------------------------------------
	        // Grid objects (parents that owns sets of blocks)
	        //--------------------------------------------------

	        /// <summary>Array of all the GridObjectLists. Useful for generic management.</summary>
	        public IGridObjectList[] GridObjects { get; private set; }

	        /// <summary>How fast all time in the grid occurs. A value of 0 pauses the grid.</summary>
	        public float TimeScale { get; set; }

	        //--------------------------------------------------
	        // ClearAll
	        //--------------------------------------------------
	        public void ClearAll()
            {
                Blocks.DespawnAll();
                Matches.DespawnAll();
                Comboes.DespawnAll();
                Clears.DespawnAll();

                foreach (var space in Spaces)
                {
                    space.UnregisterBlocks();
                }
            }


	        //--------------------------------------------------
	        // Space Management
	        //--------------------------------------------------
	        /// <summary>All the spaces (regardless of whether enabled or not) that exist on the grid.</summary>
	        public GridObjectList<GridSpace> Spaces { get; private set; }

	        /// <summary>Returns the space that corresponds to the passed coordinates, or null if none exists.</summary>
	        public GridSpace SpaceAt(int x, int y)
	        {
	            if (x < MinX || x > MaxX)
	            {
	                return null;
	            }
	            if (y < MinY || y > MaxY)
	            {
	                return null;
	            }

	            var col = x - MinX;
	            var row = y - MinY;
	            var width = MaxX - MinX + 1;
	            return Spaces[row * width + col];
	        }

	        /// <summary>Returns all spaces in the passed segment. Skips spaces that don't exist.
	        /// Segment steps are inclusive (a step of 0 would result just in the from space, 1 gives you the from and
	        /// one space in the steps direction).</summary>
	        public IEnumerable<GridSpace> SpaceLineSegment(int fromX, int fromY, int stepX, int stepY, int stepCount)
	        {
	            int x = fromX;
	            int y = fromY;
	            for (int step = 0; step <= stepCount; ++step)
	            {
	                yield return SpaceAt(x, y);
	                x += stepX;
	                y += stepY;
	            }
	        }

	        /// <summary>Returns all spaces in the passed segment. Skips spaces that don't exist.
	        /// Force the segment to be horizontal or vertical.</summary>
	        public IEnumerable<GridSpace> SpaceLineSegment(GridSpace from, GridSpace to)
	        {
	            int fromX = from.X;
	            int fromY = from.Y;
	            int toX = to.X;
	            int toY = to.Y;

	            int offsetX = toX - fromX;
	            int offsetY = toY - fromY;

	            if (offsetX != 0 && offsetY != 0)
	            {
	                UnityEngine.Debug.LogError("Only horizontal and vertical line segments are supported.");
	                return Enumerable.Empty<GridSpace>();
	            }

	            int stepX = Math.Sign(offsetX);
	            int stepY = Math.Sign(offsetY);
	            int stepCount = Mathf.Max(offsetX * stepX, offsetY * stepY); // one of these is going to be 0

	            return SpaceLineSegment(fromX, fromY, stepX, stepY, stepCount);
	        }
	        //--------------------------------------------------
	        // Block Management
	        //--------------------------------------------------

	        /// <summary>All the blocks that are currently on the grid.</summary>
	        public GridObjectList<Block> Blocks { get; private set; }

	        /// <summary>Returns the block stopped at this space (or null if none exists).</summary>
	        public Block BlockStoppedAt(int x, int y)
	        {
	            var space = SpaceAt(x, y);
	            if (space == null)
                {
	                return null;
	            }

	            return space.StoppedBlock;
	        }

	        /// <summary>Sorts the block array by some 2D plane.</summary>
	        public void SortBlocksByPosition(Vector2 direction)
	        {
	            Blocks.Sort((a,b) => Comparer<float>.Default.Compare(Vector2.Dot(a.Motion.GridPosition, direction), Vector2.Dot(b.Motion.GridPosition, direction)));
	        }


	        //--------------------------------------------------
	        // BeginSpawn (swaps, shifts, etc)
	        //--------------------------------------------------
	        public void BeginSpawn()
	        {}

	        public void EndSpawn()
	        {
	            foreach (var block in Blocks)
	            {
	                if (block.State == Block.States.MovingOn)
	                {
	                    block.SetMovedOn();
	                }
	            }
	        }

	        public Block SpawnBlock(BlockTypes type, GridSpace space)
	        {
	            var block = Block.Spawn(this, type, space);
	            Blocks.Add(block);
	            return block;
	        }

	        //--------------------------------------------------
	        // SnapFall
	        //--------------------------------------------------
	        public void SnapFall()
            {
	            SortBlocksByPosition(new Vector2(0f, 1f));
	            foreach (var block in Blocks)
	            {
	                block.Motion.CheckForFall();
                    block.Motion.SnapToEnd();
	            }
	        }

	        //--------------------------------------------------
	        // CanSwap
	        //--------------------------------------------------
	        public bool CanSwap(GridSpace from, GridSpace to)
	        {
	            if (!InStableState())
	            {
	                return false;
	            }
	            if (Game != null && MovesLeft <= 0)
                {
	                return false;
	            }

	            if (from == null || to == null)
	            {
	                return false;
	            }

	            if (!GridSpace.AreNeighbours(from, to))
	            {
	                return false;
	            }

	            // must have one block and that block must be swappable
	            if (from.StoppedBlock == null || !from.StoppedBlock.CanSwap)
	            {
	                return false;
	            }

	            if (to.StoppedBlock != null && !to.StoppedBlock.CanSwap)
	            {
	                return false;
	            }

	            // blocks can't swap up past spaces with no blocks
	            if (to.StoppedBlock == null && to.Y == from.Y + 1)
	            {
	                return false;
	            }
	            if (from.StoppedBlock == null && from.Y == to.Y + 1)
	            {
	                return false;
	            }

	            // blocks can't swap into a space if the goal space
	            //      doesn't have a block and that space has blocks
	            //      waiting to fill it
	            if (to.StoppedBlock == null && to.BlocksMovingThrough.Count > 0)
	            {
	                return false;
	            }

	            // if we have hints on, then check to make sure it's the right move
	            if (IsHintsDisplayed)
	            {
	                var moveTaken = NextHintMove;
	                if (moveTaken != null)
	                {
	                    var moveFrom = SpaceAt(moveTaken.FromX, moveTaken.FromY);
	                    var moveTo = SpaceAt(moveTaken.ToX, moveTaken.ToY);

	                    bool isHintMove = (moveFrom == from && moveTo == to) ||
	                                      (moveFrom == to && moveTo == from);

	                    if (!isHintMove)
	                    {
	                        return false;
	                    }
	                }
	            }

	            return true;
	        }

	        //--------------------------------------------------
	        // Swap
	        //--------------------------------------------------
	        public bool Swap(GridSpace from, GridSpace to)
	        {
	            if (!CanSwap(from, to))
                {
	                return false;
	            }

	            var blockFrom = from.StoppedBlock;
	            var blockTo = to.StoppedBlock;

	            bool isMoveOnly = blockTo == null;

	            blockFrom.Motion.Swap(to, isMoveOnly, true);

	            if (!isMoveOnly)
	            {
	                blockTo.Motion.Swap(from, false, false);
	            }

	            MovesTaken++;
	            if (Game != null)
	            {
	                MovesLeft--;
	            }

	            if (IsHintsDisplayed)
                {
	                ++MovesWithHint;
	            }

	            return true;
	        }


	        //--------------------------------------------------
	        // Shift
	        //--------------------------------------------------
	        public void ShiftAll(int x, int y)
            {
	            foreach (var block in Blocks)
	            {
	                block.Motion.Shift(x, y);
	            }

	            if (Shifted != null)
	            {
	                Shifted(this, new ShiftEventArgs(x, y));
	            }
	        }
	        public event EventHandler<ShiftEventArgs> Shifted;

	        public class ShiftEventArgs : EventArgs
	        {
	            public ShiftEventArgs(int x, int y)
	            {
	                X = x;
	                Y = y;
	            }

	            public int X { get; private set; }
	            public int Y { get; private set; }
	        }

	        //--------------------------------------------------
	        // Gravity
	        //--------------------------------------------------
	        public const int FloorY = 0;
	        public int CeilingY { get { return Height - 1; } }

	        /// <summary>Fallcast using the block's current motion.</summary>
	        public BlockcastResult Fallcast(Block block)
	        {
	            return Blockcast(block, SpaceAt(block.Motion.To.X, FloorY));
	        }

	        /// <summary>Fallcast using a space slightly above it.</summary>
	        public BlockcastResult Fallcast(GridSpace from)
	        {
	            return Blockcast(block: null, from: from, to: SpaceAt(from.X, FloorY));
	        }

	        /// <summary>Follows a block from a space to a destination. Follows Blockcast conditions to each point on the
	        /// way. Only one axis can change at a time.</summary>
	        public BlockcastResult Blockcast(Block block, GridSpace to)
	        {
	            return Blockcast(block, block.Motion.To, to);
	        }

	        private BlockcastResult Blockcast(Block block, GridSpace from, GridSpace to)
	        {
	            // get the delta for the cast (from the block's current position to where the fall intends to stop)
	            int deltaX = to.X - from.X;
	            int deltaY = to.Y - from.Y;

	            // if there's no delta, then return the stopped space as the war and we're done
	            if (deltaX == 0 && deltaY == 0)
	            {
	                return new BlockcastResult() { EndSpace=to, HitBlock=null };
	            }

	            // if there is a delta on both axes, then error out since we only support one axis at a time
	            if (deltaX != 0 && deltaY != 0)
	            {
	                UnityEngine.Debug.LogError("Can only Blockcast along one axis at a time.");
	                return new BlockcastResult() { EndSpace=to, HitBlock=null };
	            }

	            // iterate all the spaces along the delta vector
	            bool isXAxis = deltaX != 0;
	            bool isPositive = (isXAxis ? deltaX : deltaY) > 0;
	            int stepX = Math.Sign(deltaX);
	            int stepY = Math.Sign(deltaY);
	            int stepsLeft = Mathf.Max(Mathf.Abs(deltaX), Mathf.Abs(deltaY));

	            var lastSpace = from;
	            Block hitBlock = null;

	            foreach (var space in SpaceLineSegment(from.X+stepX, from.Y+stepY, stepX, stepY, stepsLeft - 1))
	            {
	                var stoppedBlock = space.OwningBlock;
	                if (stoppedBlock != null && BlocksCanCollide(block, stoppedBlock))
	                {
	                    // found a block that we hit. don't go any further.
	                    hitBlock = stoppedBlock;
	                    break;
	                }

	                // found a space that was empty. keep checking.
	                lastSpace = space;
	            }

	            return new BlockcastResult() { EndSpace=lastSpace, HitBlock=hitBlock };
	        }

	        public struct BlockcastResult
	        {
	            public GridSpace EndSpace;
	            public Block HitBlock;
	        }

	        public bool BlocksCanCollide(Block block1, Block block2)
	        {
	            if (block1 == block2)           // same block doesn't count
	            {
	                return false;
	            }

	            return true;
	        }

	        //--------------------------------------------------
	        // SnapToEndOfMoves
	        //--------------------------------------------------
	        public void SnapToEndOfMoves()
	        {
	            foreach (var block in Blocks)
	            {
	                block.Motion.SnapToEnd();
	            }
	        }


	        //--------------------------------------------------
	        // State Checks
	        //--------------------------------------------------

	        /// <summary>True if no actions are in progress (no moves, no matches, no consumptions, no clears).</summary>
	        public bool InStableState()
	        {
	            // make sure nothing's going on
	            if (Matches.Count > 0 || Comboes.Count > 0 || Clears.Count > 0)
	            {
	                return false;
	            }

	            // make sure all blocks are stopped
	            if (Blocks.Any(b => b.State != Block.States.Stopped))
                {
	                return false;
	            }

	            return true;
	        }

	        /// <summary>Runs FixedUpdates until the a stable state is reached.</summary>
	        public void SnapToStableState()
	        {
	            while (!InStableState())
	            {
	                FixedUpdate(1000);
	            }
	        }

	        //--------------------------------------------------
	        // Matching and Consumption
	        //--------------------------------------------------
	        /// <summary>All blocks that definitely matched on a single axis for at least one face. Corners are combos of
	        /// these ghosts, and edges are connected sets of ghosts.</summary>
	        public GridObjectList<Match> Matches { get; private set; }

	        private MatchFinder MatchFinder { get; set; }

	        /// <summary>True if there are any matches in the grid at all.</summary>
	        public bool HasMatches { get { return Matches.Count > 0; } }

	        /// <summary>Checks the grid for matches. Updates Comboes and Matches. Should be called right before
	        /// FixedUpdating (no Matches should need to be created after FixedUpdates). Matches are created
	        /// immediately, but also are added to the Matches array for caching.</summary>
	        public void CheckForMatches()
	        {
	            MatchFinder.Run();
	            foreach (var blocks in MatchFinder.GetMatches())
                {
	                CreateMatch(blocks);
	            }

	            CreateCombo(Matches.Where(m => m.Combo == null));

	            MatchFinder.Clear();

	            foreach (var block in Blocks)
	            {
	                if(block.Motion.StoppedAt!=null) {
	                    block.Motion.FallChain = null;
	                }
	            }
	        }

	        public Match CreateMatch(IEnumerable<Block> blocks)
	        {
	            if (App.Instance.m_DebugOptions.m_NoMatches)
	            {
	                return null;
	            }

	            var match = Match.Spawn(grid: this, blocks: blocks, isConsume: false);
	            Matches.Add(match);
	            return match;
	        }

	        public Match CreateConsumeMatch(IEnumerable<Block> blocks)
	        {
	            var match = Match.Spawn(grid: this, blocks: blocks, isConsume: true);
	            Matches.Add(match);
	            return match;
	        }

	        /// <summary>All the combos that are currently on the grid.</summary>
	        public GridObjectList<Combo> Comboes { get; private set; }

	        public Combo CreateCombo(IEnumerable<Match> matches)
	        {
	            if (App.Instance.m_DebugOptions.m_NoComboes || matches.IsEmpty())
	            {
	                return null;
	            }

	            var combo = Combo.Spawn(this, matches, isConsume: false);
	            Comboes.Add(combo);
	            return combo;
	        }

	        private static List<Block> s_BlocksToConsume = new List<Block>();
	        private static Match[] s_ConsumeMatch = new Match[1];
	        public Combo CreateConsumeCombo(IEnumerable<Block> blocks)
	        {
	            Match match = CreateConsumeMatch(blocks);
	            s_ConsumeMatch[0] = match;

	            Combo combo = Combo.Spawn(this, s_ConsumeMatch, isConsume: true);
	            Comboes.Add(combo);

	            return combo;
	        }
	        //--------------------------------------------------
	        // Clearing
	        //--------------------------------------------------

	        public GridObjectList<Clear> Clears { get; private set; }

	        /// <summary>True if we're currently clearing a clear. The grid is locked while clears are being cleared.</summary>
	        public bool IsClearing { get { return Clears.Count > 0; } }

	        private Clear CreateClear(IEnumerable<Match> matches)
	        {
	            if (App.Instance.m_DebugOptions.m_NoClears)
	            {
	                return null;
	            }

	            if (matches.IsEmpty())
	            {
	                return null;
	            }

	            var clear = Clear.Spawn(this, matches);
	            Clears.Add(clear);
	            return clear;
	        }

	        private Clear CreateClear(Match match)
	        {
	            return CreateClear(new Match[] { match });
	        }

	        private void ClearAllMatches()
	        {
	            CreateClear(Matches.Where(m => !m.IsClearing && m.IsReadyToClear));
	        }

	        private void CheckForClears()
	        {
	            foreach (var space in Spaces)
	            {
	                space.ClearChain = null;
	            }

	            var unclearedMatches = Matches.Where(m => !m.IsClearing);
	            if (Config.m_Clears.m_OnlyClearWhenAllMatchesAreReady)
	            {
	                foreach (var match in unclearedMatches)
	                {
	                    if (!match.IsReadyToClear)
	                    {
	                        // at least one match wasn't ready to clear yet, so we're done.
	                        return;
	                    }
	                }

	                // all the uncleared matches are ready to clear, so clear all of em!
	                CreateClear(unclearedMatches);
	            }
	            else
	            {
	                // only clear the matches that said they were ready
	                var readyUnclearedMatches = unclearedMatches.Where(m => m.IsReadyToClear);
	                CreateClear(readyUnclearedMatches);
	            }
	        }

	        public void ForceClear()
	        {
	            CheckForMatches();
	            ClearAllMatches();
	        }

	        //--------------------------------------------------
	        // Activate and Deactivate
	        //--------------------------------------------------
	        public void Activate(GridConfig config, Level level)
	        {
	            if (IsActive)
	            {
	                Deactivate();
	            }

	            IsActive = true;

	            Config = config;
	            Level = level;

                Width = config.m_LevelWidth;
                Height = config.m_LevelHeight;

                MovesWithHint = 0;
	            if (level != null)
	            {
	                MovesLeft = level.Config.m_PuzzleMoves+OMPApp.Config.extraMoves;
	            }
	            else
	            {
	                MovesLeft = 0;
	            }

	            MovesTaken = 0;

	            // create an array of spaces
	            int spaceCount = (MaxX - MinX + 1) * (MaxY - MinY + 1);
	            for (int i = 0; i < spaceCount; ++i)
	            {
	                var space = GridObject<GridSpace>.Spawn(this);
	                Spaces.Add(space);
	            }

	            // give each space element its proper constant corrdinate values
	            for (int y=MinY; y <= MaxY; ++y)
	            {
	                for (int x = MinX; x <= MaxX; ++x)
	                {
	                    SpaceAt(x,y).Init(x,y);
	                }
	            }

	            TimeScale = 1.0f;
	        }

	        public void Deactivate()
	        {
	            IsActive = false;

	            foreach (var gridObjectList in GridObjects)
	            {
	                gridObjectList.DespawnAll();
	            }
	        }

	        //--------------------------------------------------
	        // FixedUpdate
	        //--------------------------------------------------

	        public void FixedUpdate(float deltaTime)
	        {
	            SortBlocksByPosition(new Vector2(0f, 1f));
	            foreach (var block in Blocks)
	            {
	                block.FixedUpdate(TimeScale * deltaTime);
	            }

	            foreach (var match in Matches)
	            {
	                match.FixedUpdate(TimeScale * deltaTime);
	            }

	            foreach (var clear in Clears)
	            {
	                clear.FixedUpdate(TimeScale * deltaTime);
	            }

	            CheckForMatches();
	            CheckForClears();

	            CheckForDespawns();
	        }

	        private void CheckForDespawns()
	        {
	            foreach (var gridObjectList in GridObjects)
	            {
	                gridObjectList.CheckForDespawns();
	            }
	        }

	        //--------------------------------------------------
	        // Coordinate Systems
	        //--------------------------------------------------
	        public enum CoordinateSystems
	        {
	            Grid=default(int),

	            OffsetGrid,
	            Normalized,

	            OffsetNormalized,

	            Count,
	        }

	        public Rect Bounds(CoordinateSystems system)
	        {
	            switch (system)
	            {
	                case CoordinateSystems.Grid:
	                {
	                    // Grid spaces are at 0, 1, 2, ... so the outer space boundaries reach 0.5 units outside the min and max spaces.
	                    return new Rect(new Vector2(-0.5f, -0.5f), new Vector2(Width, Height));
	                }

                    case CoordinateSystems.OffsetGrid:
	                {
	                    return new Rect(new Vector2(-0.5f, -0.5f), new Vector2(Width, Height));
	                }

	                case CoordinateSystems.Normalized:
	                {
	                    return new Rect(Vector2.zero, Vector2.one);
	                }

	                case CoordinateSystems.OffsetNormalized:
	                {
	                    Vector2 offsetBy = new Vector2(0f, 0f/Height);
	                    return new Rect(offsetBy, Vector2.one);
	                }

	                default:
	                {
	                    UnityEngine.Debug.LogError("Enum value not recognized");
	                    return Bounds(CoordinateSystems.Grid);
	                }
	            }
	        }

	        public Vector2 SpacePoint(int x, int y, float fracX, float fracY, CoordinateSystems inSystem)
	        {
	            var point = new Vector2(x + fracX - 0.5f, y + fracY - 0.5f);
	            return ConvertPoint(CoordinateSystems.Grid, point, inSystem);
	        }

	        public Rect SpaceBounds(int x, int y, CoordinateSystems inSystem)
	        {
	            var rect = Rect.MinMaxRect(x - 0.5f, y - 0.5f, x + 0.5f, y + 0.5f);
	            return ConvertRect(CoordinateSystems.Grid, rect, inSystem);
	        }

	        public Vector2 ConvertPoint(CoordinateSystems fromSystem, Vector2 point, CoordinateSystems toSystem)
	        {
	            if (fromSystem == toSystem)
	            {
	                return point;
	            }

	            // get 0-1 normalized point
	            var fromBounds = Bounds(fromSystem);
	            point = fromBounds.PointToNormalizedUnclamped(point);

	            // project normalized onto new space
	            var toBounds = Bounds(toSystem);
	            point = toBounds.NormalizedToPointUnclamped(point);

	            return point;
	        }

	        public Rect ConvertRect(CoordinateSystems fromSystem, Rect rect, CoordinateSystems toSystem)
	        {
	            if (fromSystem == toSystem)
	            {
	                return rect;
	            }

	            rect.min = ConvertPoint(fromSystem, rect.min, toSystem);
	            rect.max = ConvertPoint(fromSystem, rect.max, toSystem);

	            return rect;
	        }


	        //--------------------------------------------------
	        // Debug Checks
	        //--------------------------------------------------

	        public void Check()
	        {
	            foreach (var space in Spaces)
	            {
	                space.Check();
	            }
	            foreach (var block in Blocks)
	            {
	                block.Check();
	            }
	        }

	        public bool IsHintsDisplayed;
	        public int MovesWithHint;
	    } // class Grid
	} // namespace Grids
} // namespace Games
