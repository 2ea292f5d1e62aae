/*
 * Tests that drive the player's typed commands on the game scene, checking the screen text that
 * the commands print. Run writes every command's output to one StringWriter and returns it all, so
 * several lines can be run and checked together. Each test begins with TestGame.Start, and one
 * passes keepData to check that progress survives a restart.
 */
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The player's typed commands (issue 5) on the scene it builds.</summary>
public class PlayerTests
{
    /// <summary>
    /// Runs the lines in order on one Commands object and returns everything it printed.
    /// </summary>
    internal static string Run(params string[] lines)
    {
        var output = new StringWriter();
        var commands = new Commands(output);
        foreach (var line in lines)
        {
            commands.Run(line);
        }
        return output.ToString();
    }

    /// <summary>
    /// Opens the first pack, waits, opens its first level, and waits for it to appear.
    /// </summary>
    static readonly string[] s_FirstLevel = { "click PackButton 1", "frames 5", "click LevelButton 1", "frames 60" };

    [Fact]
    public void The_readme_example_plays_the_first_level_to_its_end()
    {
        TestGame.Start();
        Run(s_FirstLevel);
        var game = Run("screen");
        Assert.Contains("\"Juicy One\"", game);
        Assert.Contains("\"3 Moves\"", game);
        Assert.Contains("    AA.A.", game);

        // A single drag completes the level, and three stars are shown.
        var end = Run("drag 3 0 left", "frames 120", "screen");
        Assert.Contains("<UILevelComplete> stars ***", end);
        Assert.Contains("[Next] Next", end);
    }

    [Fact]
    public void In_French_the_moves_and_the_defeat_title_are_translated()
    {
        TestGame.Start();
        SYLELIX.Localisation.SetLanguage("fr");
        Assert.Contains("\"3 Coups\"", Run(s_FirstLevel.Concat(new[] { "screen" }).ToArray()));

        // Three wrong drags use up all three moves, so the defeat overlay shows its translated
        // title.
        var lost = Run("drag 0 0 right", "frames 60", "drag 0 0 right", "frames 60", "drag 0 0 right", "frames 30", "screen");
        Assert.Contains("<DefeatOverlay>\n  \"Plus de coups\"", lost);
    }

    [Fact]
    public void Progress_is_still_there_when_the_player_starts_again()
    {
        TestGame.Start();
        Run(s_FirstLevel);
        Run("drag 3 0 left", "frames 120");
        Host.Quit();

        // keepData starts again on the same saved data, so the first level still has three stars
        // and the second none.
        TestGame.Start(keepData: true);
        var levels = Run("click PackButton 1", "frames 5", "screen");

        Assert.Contains("[LevelButton 1] Juicy One stars ***\n", levels);
        Assert.Contains("[LevelButton 2] Juicy Two stars ---\n", levels);
    }

    [Fact]
    public void F1_twice_opens_the_debug_menu_which_starts_any_level()
    {
        TestGame.Start();
        var menu = Run("key F1", "frames 2", "key F1", "frames 2", "screen");
        Assert.Contains("IMGUI: Levels | Reset Data", menu);

        var game = Run("gui Levels", "frames 1", "gui JUICY-3 (JUICY 3)", "frames 60", "screen");
        Assert.Contains("\"Juicy Three\"", game);
        Assert.DoesNotContain("IMGUI", game);
    }

    [Fact]
    public void Three_touches_twice_open_the_debug_menu_too()
    {
        TestGame.Start();
        // Three touches, then none, then three again, count as two separate three-touch gestures.
        foreach (var touches in new[] { 3, 0, 3 })
        {
            Host.SetTouchCount(touches);
            Host.Frame();
        }
        Assert.Equal(new[] { "Levels", "Reset Data" }, Host.GuiButtons);
    }

    [Fact]
    public void Commands_that_cannot_be_done_say_so()
    {
        TestGame.Start();
        Assert.Equal("unknown command: jump\n", Run("jump"));
        // Without the pack open, the level button cannot be clicked and the command says so.
        Assert.StartsWith("cannot click LevelButton 1", Run("click LevelButton 1"));
        Assert.StartsWith("cannot drag 0 0 left", Run("drag 0 0 left"));
        Assert.Equal("no IMGUI button \"Levels\"\n", Run("gui Levels"));
    }
}
