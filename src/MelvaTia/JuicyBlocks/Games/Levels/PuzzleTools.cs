/*
 * Finds the shortest sequence of block swaps that clears a block-puzzle level, and stores that
 * sequence on the level config. A text layout is parsed into a flat State. Each swap is simulated
 * with gravity and match clearing until the grid stops changing. A breadth-first Solver then
 * searches over those states. The Solver creates one SharedGridResource, and every State in that
 * search refers to it. Each Solution node owns a copy of its parent's State with one Swap applied,
 * and the path of moves is rebuilt by walking back through the Previous links. All State instances
 * share one static counting dictionary, and each State reuses its own move and match lists between
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quatatix.Utils;
using MelvaTia.JuicyBlocks.Games.Grids;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Games.Levels
{
    public class PuzzleTools
    {
        ///====================--------------------------------------------------------------------------------------------------------------
        #region Parse layout into grid

        public static void ParseLayoutString(string layout, State state)
        {
            // The last text line becomes row y = 0 (the bottom). With Height 2 and the layout
            // "AB\nCD", row 0 reads "CD" and row 1 reads "AB". A trailing newline adds an empty
            // final line, which becomes an all-Null bottom row.
            var lines = layout.Split('\n');
            for (int y = 0; y < state.Height; y++)
            {
                // Rows with no text line, and columns past the end of a short line, are written as
                // Null. Every cell of the State is overwritten, so earlier contents never survive
                // a parse. Writes through the indexer do not refresh the cached hash or the solved
                // flags, so callers must follow up with UpdateDetails, as ParseString does.
                string line = ((y >= 0) && (y < lines.Length)) ? lines[lines.Length - y - 1] : null;
                for (int x = 0; x < state.Width; x++)
                {
                    if ((line == null) || (x < 0) || (x >= line.Length))
                    {
                        state[x, y] = BlockTypes.Null;
                        continue;
                    }

                    var ch = line[x];
                    var type = BlockTypesExtensions.FromChar(ch);
                    state[x, y] = type;
                }
            }
        }

        /// <summary>
        /// The Grid overload only adds blocks and never clears anything. Cells outside the text, or
        /// with negative coordinates from the grid's Min bounds, are skipped and left as they were.
        /// All spawns happen between BeginSpawn and EndSpawn.
        /// </summary>
        public static void ParseLayoutString(string layout, Grid grid)
        {
            var lines = layout.Split('\n');
            grid.BeginSpawn();
            for (int y = grid.MinY; y <= grid.MaxY; y++)
            {
                if (!((y >= 0) && (y < lines.Length)))
                    continue;
                string line = lines[lines.Length - y - 1];
                for (int x = grid.MinX; x <= grid.MaxX; x++)
                {
                    if ((x < 0) || (x >= line.Length))
                        continue;

                    var ch = line[x];
                    var type = BlockTypesExtensions.FromChar(ch);
                    // Characters that map to Null spawn nothing, so the existing content of that
                    // space is kept.
                    if (type != BlockTypes.Null)
                        grid.SpawnBlock(type, grid.SpaceAt(x, y));
                }
            }
            grid.EndSpawn();
        }

        #endregion
        ///====================--------------------------------------------------------------------------------------------------------------
        #region Save pre-generated solution into the app

        [System.Serializable]
        public class Move
        {
            public int FromX;
            public int FromY;
            public int ToX;
            public int ToY;

            public Move(int fromX, int fromY, int toX, int toY)
            {
                this.FromX = fromX;
                this.FromY = fromY;
                this.ToX = toX;
                this.ToY = toY;
            }

            public override string ToString()
            {
                // Formats a move as "(fromX,fromY)=>(toX,toY)", for example "(2,0)=>(3,0)".
                return "(" + FromX + "," + FromY + ")=>(" + ToX + "," + ToY + ")";
            }
        }

        /// <summary>
        /// Stores the moves in root-to-leaf order from Solution.GetMoves, and the move count as
        /// their length. It also records the layout the moves were computed for, prefixed with the
        /// solver's VersionPrefix.
        /// </summary>
        public static void SaveSolution(Solution solution, LevelConfig level)
        {
            level.m_SolutionLayout = PuzzleTools.Solver.VersionPrefix + level.m_InitialLayout;
            level.m_Solution = solution.GetMoves().ToArray();
            level.m_PuzzleMoves = level.m_Solution.Length;
        }

        /// <summary>
        /// The layout stamp is written just as in SaveSolution. The move list is emptied and the
        /// move count is set to 999 instead of zero.
        /// </summary>
        public static void ClearSolution(LevelConfig level)
        {
            level.m_SolutionLayout = PuzzleTools.Solver.VersionPrefix + level.m_InitialLayout;
            level.m_Solution = new Move[0];
            level.m_PuzzleMoves = 999;
        }

        /// <summary>
        /// Runs the solver only when HasSolution reports false, and logs a warning first.
        /// </summary>
        public static void EnsureSolved(AppConfig app, LevelConfig level)
        {
            if (!level.HasSolution())
            {
                Debug.LogWarning("Level '" + level.m_ID + "' needs solving...");
                Solve(app, level);
            }
        }

        /// <summary>
        /// Solves synchronously with RunBatch, which can take up to MaxIterations steps. On success
        /// or failure, m_SolutionLayout is rewritten with the current prefix and initial layout.
        /// </summary>
        public static void Solve(AppConfig app, LevelConfig level)
        {
            var solver = new PuzzleTools.Solver(app, level);
            solver.RunBatch();

            if (solver.Solution != null)
                PuzzleTools.SaveSolution(solver.Solution, level);
            else
            {
                Debug.LogError("Unable to solve level '" + level.m_ID + "'");
                PuzzleTools.ClearSolution(level);
            }
        }

        #endregion
        ///====================--------------------------------------------------------------------------------------------------------------
        #region Shared config pointers

        public class SharedGridResource
        {
            /// <summary>
            /// Every config is read through the wrapped SharedGrid at each access, so the Width,
            /// Height and SpaceCount of one resource always come from the same GridConfig.
            /// </summary>
            public SharedGridResource(AppConfig appConfig)
            {
                SharedGrid = new SharedGrid(appConfig);
            }
            private SharedGrid SharedGrid { get; set; }

            public AppConfig AppConfig { get { return SharedGrid.AppConfig; } }
            public MetagameConfig MetagameConfig { get { return SharedGrid.MetagameConfig; } }
            public GameConfig GameConfig { get { return SharedGrid.GameConfig; } }
            public GridConfig GridConfig { get { return SharedGrid.GridConfig; } }
            /// <summary>
            /// Number of cells in a State. For example, a 6 by 8 level gives 48 entries in
            /// State.Spaces.
            /// </summary>
            public int SpaceCount { get { return GridConfig.m_LevelWidth * GridConfig.m_LevelHeight; } }

            public int Width { get { return GridConfig.m_LevelWidth; } }
            public int Height { get { return GridConfig.m_LevelHeight; } }
        }

        public class SharedGrid
        {
            public SharedGrid(AppConfig appConfig)
            {
                AppConfig = appConfig;
                // GridConfig is read once, through the GameConfig getter, which depends on
                // AppConfig, so AppConfig must be assigned first. The metagame and game configs
                // are looked up again on every access.
                GridConfig = GameConfig.m_Grid;
            }
            public AppConfig AppConfig { get; private set; }
            public MetagameConfig MetagameConfig { get { return AppConfig.m_Metagame; } }
            public GameConfig GameConfig { get { return MetagameConfig.m_Game; } }
            public GridConfig GridConfig { get; private set; }
        }

        #endregion
        ///====================--------------------------------------------------------------------------------------------------------------
        #region Mutable state of the game

        public class State
        {
            /// <summary>
            /// Shared by all State instances. CalculateUnsolvable refills it on each call, so its
            /// contents only stay valid during that call.
            /// </summary>
            static Dictionary<BlockTypes, int> s_CountByType = new Dictionary<BlockTypes, int>();
            /// <summary>
            /// Reused by GetMoves, so the list it returns is overwritten by the next GetMoves call
            /// on the same State.
            /// </summary>
            List<Move> m_Moves = new List<Move>();
            List<Space> m_SpacesMatched = new List<Space>();

            /// <summary>
            /// Starts with every cell Null and no blocks in motion (-1 coordinates). UpdateDetails
            /// then computes the hash and flags. An empty grid has no matchable blocks, so it
            /// starts as solved.
            /// </summary>
            public State(SharedGridResource sharedGridResource)
            {
                SharedGridResource = sharedGridResource;
                Spaces = new BlockTypes[SharedGridResource.SpaceCount];
                for (int i = 0; i < Spaces.Length; i++)
                    Spaces[i] = BlockTypes.Null;

                PreFallX1 = -1;
                PreFallY1 = -1;
                PreFallX2 = -1;
                PreFallY2 = -1;

                UpdateDetails();
            }

            /// <summary>
            /// Copies the cached hash and flags instead of recomputing them, and keeps the same
            /// SharedGridResource reference so the copy can compare equal to the original. The
            /// scratch lists come from the field initializers, so each copy has its own.
            /// </summary>
            public State(State other)
            {
                SharedGridResource = other.SharedGridResource;
                Spaces = new BlockTypes[SharedGridResource.SpaceCount];
                System.Array.Copy(other.Spaces, Spaces, Spaces.Length);

                PreFallX1 = other.PreFallX1;
                PreFallY1 = other.PreFallY1;
                PreFallX2 = other.PreFallX2;
                PreFallY2 = other.PreFallY2;
                HashCode = other.HashCode;

                IsSolved = other.IsSolved;
                IsUnsolvable = other.IsUnsolvable;
            }

            /// <summary>
            /// Cells are stored row by row: the index is y * Width + x. With Width 6, cell (2,3) is
            /// index 20. Callers must keep x in [0, Width) and y in [0, Height).
            /// </summary>
            public BlockTypes this[int x, int y]
            {
                get { return Spaces[(y * SharedGridResource.Width) + x]; }
                set { Spaces[(y * SharedGridResource.Width) + x] = value; }
            }

            /// <summary>
            /// Coordinates of a cell collected by SnapMatch for clearing.
            /// </summary>
            struct Space
            {
                public Space(int x, int y)
                {
                    X = x;
                    Y = y;
                }

                public int X;
                public int Y;
            }

            /// <summary>
            /// Any object that is not a State compares unequal. Two States use the value comparison
            /// in the static Equals.
            /// </summary>
            public override bool Equals(object obj)
            {
                State state = obj as State;
                if (state != null)
                    return State.Equals(this, state);

                return false;
            }

            /// <summary>
            /// Returns the hash cached by UpdateDetails. That keeps dictionary lookups in the
            /// Solver cheap, but it is only correct after the most recent change has been followed
            /// by UpdateDetails.
            /// </summary>
            public override int GetHashCode()
            {
                return HashCode;
            }

            SharedGridResource SharedGridResource { get; set; }
            BlockTypes[] Spaces { get; set; }
            /// <summary>
            /// Cells that a swap left with an empty space below them. InMotion treats them as Null
            /// so they cannot match before falling. A value of -1 means no such cell.
            /// </summary>
            int PreFallX1 { get; set; }
            int PreFallY1 { get; set; }
            int PreFallX2 { get; set; }
            int PreFallY2 { get; set; }
            int HashCode { get; set; }

            /// <summary>
            /// IsSolved means no matchable blocks remain. IsUnsolvable means at least one matchable
            /// type has fewer blocks left than a match needs.
            /// </summary>
            public bool IsSolved   { get; private set; }
            public bool IsUnsolvable   { get; private set; }

            public int Width { get { return SharedGridResource.Width; } }
            public int Height { get { return SharedGridResource.Height; } }

            /// <summary>
            /// Settling before recomputing means any matches or gaps in the authored layout are
            /// resolved before the search starts.
            /// </summary>
            public void ParseString(string layout)
            {
                PuzzleTools.ParseLayoutString(layout, this);
                SnapToStableState();
                UpdateDetails();
            }

            /// <summary>
            /// Refuses to copy between States built from different resources: it logs an error and
            /// leaves this State unchanged. Otherwise it reuses the existing array instead of
            /// allocating a new one.
            /// </summary>
            public void Copy(State other)
            {
                if (SharedGridResource != other.SharedGridResource)
                {
                    Debug.LogError("Mismatched app-config.");
                    return;
                }
                System.Array.Copy(other.Spaces, Spaces, Spaces.Length);

                PreFallX1 = other.PreFallX1;
                PreFallY1 = other.PreFallY1;
                PreFallX2 = other.PreFallX2;
                PreFallY2 = other.PreFallY2;
                HashCode = other.HashCode;

                IsSolved = other.IsSolved;
                IsUnsolvable = other.IsUnsolvable;
            }

            /// <summary>
            /// Exchanges the contents of two cells, and either cell may be Null. For example, block
            /// A moves from (2,1) right into an empty (3,1) that has an empty (3,0) below. After
            /// the exchange, (3,1) holds A above a gap, so it is recorded as PreFall2. The first
            /// SnapMatch then reads (3,1) as Null, SnapFall drops A to (3,0), and the following
            /// SnapMatch can match A there.
            /// </summary>
            public void Swap(int fromX, int fromY, int toX, int toY)
            {
                var from = this[fromX, fromY];
                this[fromX, fromY] = this[toX, toY];
                this[toX, toY] = from;

                if ((fromY > 0) && (this[fromX, fromY - 1] == BlockTypes.Null))
                {                    
                    PreFallX1 = fromX;
                    PreFallY1 = fromY;
                }

                if ((toY > 0) && (this[toX, toY - 1] == BlockTypes.Null))
                {
                    PreFallX2 = toX;
                    PreFallY2 = toY;
                }

                // SnapToStableState always runs SnapFall at least once, and SnapFall clears the
                // motion marks. So after Swap or ParseString all four PreFall values are -1.
                SnapToStableState();
                UpdateDetails();
            }

            /// <summary>
            /// Cheap checks come first: same resource reference, same cached hash, same motion
            /// marks. After those, the cells are compared one by one. States from different
            /// SharedGridResource instances are never equal, even if their layouts match.
            /// </summary>
            public static bool Equals(State state1, State state2)
            {
                if (state1.SharedGridResource != state2.SharedGridResource)
                    return false;

                if (state1.HashCode != state2.HashCode)
                    return false;

                if (state1.PreFallX1 != state2.PreFallX1)
                    return false;
                if (state1.PreFallY1 != state2.PreFallY1)
                    return false;
                if (state1.PreFallX2 != state2.PreFallX2)
                    return false;
                if (state1.PreFallY2 != state2.PreFallY2)
                    return false;

                int length = state1.Spaces.Length;
                for (int i = 0; i < length; i++)
                {
                    var space1 = state1.Spaces[i];
                    var space2 = state2.Spaces[i];
                    if (space1 != space2)
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Starts from 0, folds in the four motion coordinates, then folds in every cell in
            /// index order, so two States with the same cells and marks hash the same.
            /// </summary>
            int CalculateHashCode()
            {
                int hash = 0;
                int length = Spaces.Length;
                hash = Hashes.Combine(hash, PreFallX1.GetHashCode());
                hash = Hashes.Combine(hash, PreFallY1.GetHashCode());
                hash = Hashes.Combine(hash, PreFallX2.GetHashCode());
                hash = Hashes.Combine(hash, PreFallY2.GetHashCode());
                for (int i = 0; i < length; i++)
                {
                    var space = Spaces[i];
                    int blockType = space.GetHashCode();
                    hash = Hashes.Combine(hash, blockType);
                }
                return hash;
            }

            /// <summary>
            /// Matching needs at least m_MinBlocks blocks in one line, and a State never gains
            /// blocks, because falls only move them and matches only remove them. For example, with
            /// m_MinBlocks 3, two red blocks left make the state unsolvable. Types with zero blocks
            /// are ignored. Every block type found in Spaces must be listed in
            /// BlockTypesExtensions.Values, because the += needs an existing key.
            /// </summary>
            void CalculateUnsolvable()
            {
                IsUnsolvable = false;
                IsSolved = true;
                foreach (var type in BlockTypesExtensions.Values)
                {
                    s_CountByType[type] = 0;
                }
                foreach (var type in Spaces)
                {
                    s_CountByType[type] += 1;
                }
                foreach (var pair in s_CountByType)
                {
                    if (pair.Key.IsMatchable() && (pair.Value > 0))
                    {
                        if (pair.Value < SharedGridResource.GridConfig.m_Matches.m_MinBlocks)
                            IsUnsolvable = true;

                        IsSolved = false;
                    }
                }
            }

            void UpdateDetails()
            {
                HashCode = CalculateHashCode();
                CalculateUnsolvable();
            }

            #region Generate moves

            /// <summary>
            /// Lists each distinct move once. A swappable block may move right into an empty cell,
            /// or swap with a different swappable block on its right. It may move left only into an
            /// empty cell, because a left swap with a block is the same as that block's right swap.
            /// It may swap downward only with a different swappable block, which also covers upward
            /// swaps. Swapping two blocks of the same type is skipped because it leaves the grid
            /// unchanged.
            /// </summary>
            IEnumerable<Move> _GetMovesQuickGrid()
            {
                for (int y = 0; y < SharedGridResource.Height; y++)
                {
                    for (int x = 0; x < SharedGridResource.Width; x++)
                    {
                        var blockType = this[x, y];
                        if (blockType == BlockTypes.Null)
                            continue;

                        if (!blockType.IsSwappable())
                            continue;

                        //Check right
                        if (x < (SharedGridResource.Width - 1))
                        {
                            var rightType = this[x + 1, y];
                            if (rightType == BlockTypes.Null)
                                yield return new Move(x, y, x + 1, y);
                            else if (rightType.IsSwappable())
                            {
                                if (rightType != blockType)
                                    yield return new Move(x, y, x + 1, y);
                            }
                        }

                        //Check left
                        if (x > 0)
                        {
                            var leftType = this[x - 1, y];
                            if (leftType == BlockTypes.Null)
                                yield return new Move(x, y, x - 1, y);
                        }

                        //Check below
                        if (y > 0)
                        {
                            var belowType = this[x, y - 1];
                            if (belowType != BlockTypes.Null)
                            {
                                if (belowType.IsSwappable())
                                {
                                    if (belowType != blockType)
                                        yield return new Move(x, y, x, y - 1);
                                }
                            }
                        }
                    }
                }
            }

            IEnumerable<Move> _GetMoves()
            {
                return _GetMovesQuickGrid();
            }

            /// <summary>
            /// Fills the list up front, so callers can enumerate it while the Solver enqueues child
            /// nodes. The same list instance is returned on every call.
            /// </summary>
            public List<Move> GetMoves()
            {
                m_Moves.Clear();
                m_Moves.AddRange(_GetMoves());
                return m_Moves;
            }

            #endregion

            #region Debug

            /// <summary>
            /// Prints rows from top to bottom, so the bottom row comes last as in the parsed
            /// layout. Each row ends with "|" and a newline.
            /// </summary>
            public string ToLayoutString()
            {
                var output = new StringBuilder();
                for (int y = SharedGridResource.Height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < SharedGridResource.Width; x++)
                    {
                        var type = this[x, y];
                        output.Append(type.ToChar());
                    }
                    output.Append("|\n");
                }
                return output.ToString();
            }

            public override string ToString()
            {
                return ToLayoutString();
            }

            #endregion

            #region Snap to stable state

            /// <summary>
            /// Assumes the grid's Spaces list has the same index order and count as this State.
            /// Blocks that have not stopped are recorded as Null.
            /// </summary>
            void FromGrid(Grid grid)
            {
                for (int i = 0; i < grid.Spaces.Count; i++)
                {
                    var space = grid.Spaces[i];
                    if (space.StoppedBlock != null)
                        Spaces[i] = space.StoppedBlock.Type;
                    else
                        Spaces[i] = BlockTypes.Null;
                }
            }

            /// <summary>
            /// Clears the grid, then spawns one block for each non-Null cell at the matching space
            /// index, inside a single spawn batch.
            /// </summary>
            void ToGrid(Grid grid)
            {
                grid.ClearAll();
                grid.BeginSpawn();
                for (int i = 0; i < grid.Spaces.Count; i++)
                {
                    var type = Spaces[i];
                    if (type != BlockTypes.Null)
                        grid.SpawnBlock(type, grid.Spaces[i]);
                }
                grid.EndSpawn();
            }

            /// <summary>
            /// Compacts each column downward. fallTo is the next free landing row, and a static
            /// block acts as a floor by moving fallTo above itself. For a column, from the bottom,
            /// of A, Null, B, static, Null, C: A stays at 0, B drops to 1, the static block sets
            /// fallTo to 4, and C drops from 5 to 4.
            /// </summary>
            bool SnapFall()
            {
                bool changed = false;
                for (int x = 0; x < Width; x++)
                {
                    int fallTo = 0;
                    for (int y = 0; y < Height; y++)
                    {
                        var type = this[x, y];
                        if (type.IsStatic())
                        {
                            fallTo = y + 1;
                        }
                        else if (type != BlockTypes.Null)
                        {
                            if (fallTo != y)
                            {
                                this[x, fallTo] = type;
                                this[x, y] = BlockTypes.Null;
                                changed = true;
                            }
                            fallTo++;
                        }
                    }
                }
                // Motion marks are cleared after one fall pass even if nothing moved, so they only
                // affect the first SnapMatch after a swap.
                ClearMotion();
                return changed;
            }

            /// <summary>
            /// Adds the run from startX to endX only when it is long enough. With m_MinBlocks 3, a
            /// run from x = 1 to x = 3 has count 3 and adds three cells.
            /// </summary>
            void MatchHorizontal(int startX, int endX, int y)
            {
                int count = (endX - startX) + 1;
                if (count < SharedGridResource.GridConfig.m_Matches.m_MinBlocks)
                    return;

                for (int x = startX; x <= endX; x++)
                {
                    m_SpacesMatched.Add(new Space(x, y));
                }
            }

            /// <summary>
            /// The vertical counterpart of MatchHorizontal, over rows startY to endY of column x.
            /// </summary>
            void MatchVertical(int x, int startY, int endY)
            {
                int count = (endY - startY) + 1;
                if (count < SharedGridResource.GridConfig.m_Matches.m_MinBlocks)
                    return;

                for (int y = startY; y <= endY; y++)
                {
                    m_SpacesMatched.Add(new Space(x, y));
                }
            }

            bool InMotion(int x, int y)
            {
                return
                    ((PreFallX1 == x) && (PreFallY1 == y)) ||
                    ((PreFallX2 == x) && (PreFallY2 == y));
            }

            void ClearMotion()
            {
                PreFallX1 = -1;
                PreFallY1 = -1;
                PreFallX2 = -1;
                PreFallY2 = -1;
            }

            /// <summary>
            /// Scans runs of equal types, first along each row and then up each column, collecting
            /// every matched cell before clearing any of them. That way an L or T shape clears in
            /// full, even though its shared cell is collected twice. Cells in motion read as Null
            /// and break runs.
            /// </summary>
            bool SnapMatch()
            {
                //Horizontal
                m_SpacesMatched.Clear();
                for (int y = 0; y < Height; y++)
                {
                    int startX = 0;
                    var type = this[0, y];
                    for (int x = 1; x < Width; x++)
                    {
                        var rightType = this[x, y];

                        //Mark as null if the block is in motion
                        if (InMotion(x, y))
                            rightType = BlockTypes.Null;

                        // When the type changes, the run that just ended is closed, and only
                        // matchable types can produce a match.
                        if (rightType != type)
                        {
                            if (type.IsMatchable())
                                MatchHorizontal(startX, x - 1, y);
                            startX = x;
                            type = rightType;
                        }
                    }
                    // Closes the run that reaches the edge of the grid, which the loop above never
                    // closes.
                    if (type.IsMatchable())
                        MatchHorizontal(startX, Width - 1, y);
                }

                //Vertical
                for (int x = 0; x < Width; x++)
                {
                    int startY = 0;
                    var type = this[x, 0];
                    for (int y = 1; y < Height; y++)
                    {
                        var topType = this[x, y];

                         //Mark as null if the block is in motion
                        if (InMotion(x, y))
                            topType = BlockTypes.Null;

                        if (topType != type)
                        {
                            if (type.IsMatchable())
                                MatchVertical(x, startY, y - 1);
                            startY = y;
                            type = topType;
                        }
                    }
                    if (type.IsMatchable())
                        MatchVertical(x, startY, Height - 1);
                }

                // Returns true only when something was cleared, which drives the settle loop in
                // SnapToStableState.
                if (m_SpacesMatched.Count > 0)
                {
                    foreach (var space in m_SpacesMatched)
                        this[space.X, space.Y] = BlockTypes.Null;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The first SnapMatch is the only one that sees the motion marks, because the SnapFall
            /// in the loop clears them.
            /// </summary>
            void SnapToStableState()
            {
                /*** CLEAR MATCHES, BLOCKS THAT WERE GENERATED BY MATCHING BLOCKS PERFECTLY AS THE SWAP HAPPENED ***/
                SnapMatch();

                /*** ALLOW BLOCKS TO FALL AND CHECK FOR MORE MATCHES UNTIL NOTHING CHANGES ON THE GRID ***/
                while (true)
                {
                    bool changed = false;

                    if (SnapFall())
                        changed = true;

                    if (SnapMatch())
                        changed = true;

                    if (!changed)
                        break;
                }
            }

            #endregion
        }

        #endregion
        ///====================--------------------------------------------------------------------------------------------------------------
        #region Solution

        public class Solution
        {
            /// <summary>
            /// Root node: it has no previous node and no move, and its depth is 0.
            /// </summary>
            public Solution(State initialState)
            {
                Previous = null;
                State = initialState;
                Depth = 0;
            }

            /// <summary>
            /// Each child node gets its own copy of the parent's State with the move applied and
            /// settled, so nodes never share mutable cells.
            /// </summary>
            public Solution(Solution previous, Move move)
            {
                Previous = previous;
                Move = move;
                State = new State(previous.State);
                State.Swap(move.FromX, move.FromY, move.ToX, move.ToY);
                Depth = previous.Depth + 1;
            }

            public Solution Previous { get; private set; }
            public Move Move { get; private set; }
            public State State { get; private set; }
            public int Depth { get; private set; }

            /// <summary>
            /// Walks back to the root first and then yields this node's move, so moves come out in
            /// play order. The recursion goes as deep as Depth.
            /// </summary>
            public IEnumerable<Move> GetMoves()
            {
                if (Previous != null)
                {
                    foreach (var move in Previous.GetMoves())
                        yield return move;
                }
                if (Move != null)
                    yield return Move;
            }

            /// <summary>
            /// Produces text such as "(0,0)=&gt;(1,0), (1,2)=&gt;(1,1)".
            /// </summary>
            public string ToMovesString()
            {
                return string.Join(", ", GetMoves().Select(m => m.ToString()).ToArray());
            }
        }

        #endregion
        ///====================--------------------------------------------------------------------------------------------------------------
        #region Solver

        public class Solver
        {
            /// <summary>
            /// Written in front of the initial layout in m_SolutionLayout by SaveSolution and
            /// ClearSolution.
            /// </summary>
            public static readonly string VersionPrefix = "V5||";
            /// <summary>
            /// Nodes at depth 10 are still expanded, so children at depth 11 are created. Those
            /// children are discarded when dequeued, which limits solutions to 10 moves.
            /// </summary>
            const int MaxDepth = 10;
            /// <summary>
            /// Limits calls to Step, including calls that only discard a duplicate or pruned node.
            /// </summary>
            const int MaxIterations = 1000000;

            public LevelConfig Level { get; private set; }
            SharedGrid SharedGrid { get; set; }
            public State InitialState { get; private set; }
            /// <summary>
            /// A first-in, first-out queue, so nodes come out in order of depth. The first solved
            /// node dequeued therefore has the fewest moves the search can reach.
            /// </summary>
            public Queue<Solution> OpenList { get; private set; }
            /// <summary>
            /// Keyed by value through State.Equals and GetHashCode. States that are reached again
            /// by other move orders are skipped once one copy has been expanded.
            /// </summary>
            public Dictionary<State, Solution> ClosedSet { get; private set; }
            public Solution Solution { get; private set; }
            public int Iterations { get; private set; }
            public int MinDepth { get; private set; }
            public bool IsFinished
            {
                get
                {
                    if (Solution != null)
                        return true;

                    if (Iterations >= MaxIterations)
                        return true;

                    if (OpenList.Count == 0)
                        return true;

                    return false;
                }
            }

            /// <summary>
            /// One SharedGridResource is created per solver, so every State in this search shares
            /// the reference that State.Equals requires.
            /// </summary>
            public Solver(AppConfig appConfig, LevelConfig level)
            {
                SharedGridResource shared = new SharedGridResource(appConfig);
                Level = level;

                InitialState = new State(shared);
                InitialState.ParseString(level.m_InitialLayout);

                OpenList = new Queue<Solution>();
                OpenList.Enqueue(new Solution(InitialState));

                ClosedSet = new Dictionary<State, Solution>();

                Iterations = 0;
            }

            /// <summary>
            /// Runs one Step and then yields null, so a caller can spread the search over many
            /// frames. The result is logged once the search finishes.
            /// </summary>
            public IEnumerable Run()
            {
                while (!IsFinished)
                {
                    Step();
                    yield return null;
                }
                LogResult();
            }

            public void RunBatch()
            {
                while (!IsFinished)
                    Step();
                LogResult();
            }

            /// <summary>
            /// The queue must not be empty, since Dequeue would throw; Run and RunBatch guard this
            /// through IsFinished. MinDepth records the depth of the node being processed.
            /// Duplicates may be enqueued many times and are only filtered here, at dequeue. The
            /// solved test runs after the depth check, so a solved node deeper than MaxDepth is not
            /// accepted.
            /// </summary>
            public void Step()
            {
                Iterations++;

                MinDepth = OpenList.Count > 0 ? OpenList.Peek().Depth : 0;
                var dequeue = OpenList.Dequeue();

                if (ClosedSet.ContainsKey(dequeue.State))
                    return;

                if (dequeue.State.IsUnsolvable)
                    return;

                if (dequeue.Depth > MaxDepth)
                    return;

                if (dequeue.State.IsSolved)
                {
                    Solution = dequeue;
                    return;
                }

                foreach (var move in dequeue.State.GetMoves())
                {
                    OpenList.Enqueue(new Solution(dequeue, move));
                }
                // The node is added to ClosedSet only after expansion. A copy of the same state
                // already in the queue is then dropped when it comes out.
                ClosedSet.Add(dequeue.State, dequeue);
            }

            /// <summary>
            /// Logs only on failure. A found solution is returned without logging.
            /// </summary>
            public void LogResult()
            {
                if (Solution != null)
                {
                    return;
                }
                else
                {
                    Debug.LogError("No solution found in " + Iterations + " iterations.");
                }
            }
        }

        #endregion
    }
}
