/*
 * Tests PuzzleTools.Solve and EnsureSolved on LevelConfig assets that Level builds from a layout
 * string, with the app config loaded from Resources as "APP". Moves joins the solution's moves
 * with spaces, so a whole solution compares as one string. A solve writes m_Solution,
 * m_PuzzleMoves and m_SolutionLayout. A layout with no solution clears the moves, sets the count
 * to 999 and logs an error naming the level.
 */
using System.Linq;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games.Levels;
using UnityEngine;
using Xunit;

public class SolverTests
{
    static LevelConfig Level(string layout)
    {
        var level = ScriptableObject.CreateInstance<LevelConfig>();
        level.m_ID = "L";
        level.m_InitialLayout = layout;
        return level;
    }

    static string Moves(LevelConfig level)
    {
        return string.Join(" ", level.m_Solution.Select(m => m.ToString()));
    }

    /// <summary>
    /// The second layout expects an empty solution, so Moves gives "" and m_PuzzleMoves must be 0.
    /// </summary>
    [Theory]
    [InlineData("..B..\n.AAB.\nBCCAC", "(3,0)=>(4,0) (2,0)=>(3,0) (1,0)=>(2,0)")]
    [InlineData("BBB\nAAA", "")]
    public void SolveWritesTheShortestMovesAndTheSolvedLayout(string layout, string moves)
    {
        Host.Reset();
        var level = Level(layout);
        PuzzleTools.Solve(Resources.Load<AppConfig>("APP"), level);
        Assert.Equal(moves, Moves(level));
        Assert.Equal(level.m_Solution.Length, level.m_PuzzleMoves);
        // The solved layout is stored as the initial layout with the prefix "V5||".
        Assert.Equal("V5||" + layout, level.m_SolutionLayout);
        Assert.True(level.HasSolution());
    }

    [Theory]
    [InlineData("AB")]
    [InlineData("A!A!A")]
    [InlineData("A..\n???\nAA.")]
    public void SolveClearsTheMovesWhenThereIsNoSolution(string layout)
    {
        Host.Reset();
        var level = Level(layout);
        // Starts with one stale move, so the test shows that Solve clears it.
        level.m_Solution = new[] { new PuzzleTools.Move(0, 0, 1, 0) };
        PuzzleTools.Solve(Resources.Load<AppConfig>("APP"), level);
        Assert.Empty(level.m_Solution);
        Assert.Equal(999, level.m_PuzzleMoves);
        // HasSolution is true even when the moves are empty and the count is 999.
        Assert.True(level.HasSolution());
        Assert.Contains("Error: Unable to solve level 'L'", Host.Log);
    }

    [Fact]
    public void EnsureSolvedSolvesOnlyALevelWhoseLayoutChanged()
    {
        Host.Reset();
        var app = Resources.Load<AppConfig>("APP");
        var level = Level("AA.A.");
        PuzzleTools.EnsureSolved(app, level);
        Assert.Equal("(3,0)=>(2,0)", Moves(level));

        // With the moves emptied by hand but the layout unchanged, EnsureSolved does not solve
        // again. After the layout changes it does, so "needs solving" is logged twice in all.
        level.m_Solution = new PuzzleTools.Move[0];
        PuzzleTools.EnsureSolved(app, level);
        Assert.Empty(level.m_Solution);

        level.m_InitialLayout = ".A.AA";
        PuzzleTools.EnsureSolved(app, level);
        Assert.Equal("(1,0)=>(2,0)", Moves(level));
        Assert.Equal(2, Host.Log.Count(l => l.Contains("needs solving")));
    }
}
