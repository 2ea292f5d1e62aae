using System;
using System.Linq;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Games.Levels;
using UnityEngine;
using Grid = MelvaTia.JuicyBlocks.Games.Grids.Grid;

/// <summary>The player's game scene, loaded as the player loads it, for the tests of the game's jobs.</summary>
static class TestGame
{
    /// <summary>A new run: a fresh data folder unless keepData, the scene loaded and the splash waited out.</summary>
    public static void Start(bool keepData = false)
    {
        NewRun.Start(keepData ? Environment.GetEnvironmentVariable("JUICYBLOCKS_DATA") : NewRun.Dir());
        Host.RegisterScene("Game", Player.GameScene.Build);
        Host.LoadScene(0);
        Host.Frames(70);
    }

    public static Level Level(int pack, int index) { return Metagame.Instance.LevelPacks[pack].Levels[index]; }

    public static Grid Grid { get { return Game.Instance.Grid; } }

    /// <summary>Starts the level (its layout replaced when one is given) and waits until its blocks are on the board.</summary>
    public static void Play(Level level, string layout = null)
    {
        if (layout != null)
        {
            level.Config.m_InitialLayout = layout;
        }
        App.Instance.StartNewGame(level);
        Host.Frames(60);
    }

    public static bool Swap(int fromX, int fromY, int toX, int toY)
    {
        bool swapped = Grid.Swap(Grid.SpaceAt(fromX, fromY), Grid.SpaceAt(toX, toY));
        Host.Frames(60);
        return swapped;
    }

    public static void PlaySolution(Level level)
    {
        Play(level);
        foreach (var move in level.Config.m_Solution)
        {
            Swap(move.FromX, move.FromY, move.ToX, move.ToY);
        }
        Host.Frames(120);
    }

    /// <summary>The board, top row first, one letter a stopped block ('.' for none).</summary>
    public static string Board()
    {
        return string.Join("\n", Enumerable.Range(0, Grid.Height).Reverse().Select(y => new string(Enumerable.Range(0, Grid.Width)
            .Select(x => Grid.BlockStoppedAt(x, y) != null ? MelvaTia.JuicyBlocks.Games.Grids.BlockTypesExtensions.ToChar(Grid.BlockStoppedAt(x, y).Type) : '.').ToArray())));
    }

    public static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name)
            .Select(g => g.GetComponent<T>()).First(c => c != null);
    }
}
