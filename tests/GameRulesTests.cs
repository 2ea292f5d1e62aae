/*
 * Plays levels through the real game objects and checks wins, losses, swap rules, hints, line
 * clearing, saved progress and unlocking. Layout strings list rows top first, with y = 0 on the
 * last line; TestGame.Board prints six rows the same way. Swaps resolve as they are played, which
 * the board asserts right after a swap rely on.
 */
using System.Linq;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games;
using UnityEngine;
using Xunit;

/// <summary>The game's rules (jobs G3-G8, G12, G14) through the real App, Metagame, Game and Grid.</summary>
public class GameRulesTests
{
    [Fact]
    public void Playing_the_solution_wins_with_full_stars_and_unlocks_the_next_level()
    {
        TestGame.Start();
        var level = TestGame.Level(0, 0);
        Assert.False(level.NextLevel.IsUnlocked);

        // PlaySolution plays the level's stored solution, which earns three stars in one play.
        TestGame.PlaySolution(level);

        Assert.True(Game.Instance.PlayerWon);
        Assert.True(level.IsCompleted);
        Assert.Equal(3, level.Stars);
        Assert.Equal(1, level.PlaysPerfectScore);
        Assert.True(level.NextLevel.IsUnlocked);

        TestGame.Play(level.NextLevel);
        // The next level must start with no block still marked as part of a combo.
        Assert.DoesNotContain(TestGame.Grid.Blocks, b => b.InCombo);
    }

    [Fact]
    public void Running_out_of_moves_loses_and_counts_the_play()
    {
        TestGame.Start();
        var level = TestGame.Level(0, 0);
        TestGame.Play(level);
        Assert.Equal(3, TestGame.Grid.MovesLeft);

        // Three swaps back and forth use all three moves without forming a line, so the level is
        // lost, one play is counted and further swaps are refused.
        TestGame.Swap(3, 0, 4, 0);
        TestGame.Swap(4, 0, 3, 0);
        TestGame.Swap(3, 0, 4, 0);

        Assert.True(Game.Instance.PlayerLost);
        Assert.False(level.IsCompleted);
        Assert.Equal(1, level.Plays);
        Assert.False(TestGame.Grid.CanSwap(TestGame.Grid.SpaceAt(4, 0), TestGame.Grid.SpaceAt(3, 0)));
    }

    [Fact]
    public void Swaps_are_refused_by_the_rules()
    {
        TestGame.Start();
        // Here row y = 1 is "AB..." and row y = 0 is "BA.B.".
        TestGame.Play(TestGame.Level(0, 0), "AB...\nBA.B.");
        var grid = TestGame.Grid;

        Assert.False(grid.CanSwap(grid.SpaceAt(0, 0), grid.SpaceAt(2, 0)), "not neighbours");
        Assert.False(grid.CanSwap(grid.SpaceAt(3, 0), grid.SpaceAt(3, 1)), "up into an empty space");
        Assert.False(grid.CanSwap(grid.SpaceAt(2, 0), grid.SpaceAt(3, 0)), "nothing to move");

        Assert.True(grid.Swap(grid.SpaceAt(0, 0), grid.SpaceAt(1, 0)));
        // A swap sets blocks moving, and swaps are refused until they settle; 60 frames is enough
        // for that.
        Assert.False(grid.CanSwap(grid.SpaceAt(0, 1), grid.SpaceAt(1, 1)), "not stable while blocks move");
        Host.Frames(60);
        Assert.True(grid.CanSwap(grid.SpaceAt(0, 1), grid.SpaceAt(1, 1)));
    }

    [Fact]
    public void While_hints_are_shown_only_the_hint_move_can_be_played()
    {
        TestGame.Start();
        var level = TestGame.Level(0, 0);
        TestGame.Play(level);
        // UseHint spends one of the three starting hints, leaving 2. With hints displayed, only
        // NextHintMove, the solution's first step, is accepted.
        App.Instance.Metagame.UseHint(level);
        TestGame.Grid.IsHintsDisplayed = true;

        var move = TestGame.Grid.NextHintMove;
        Assert.Equal(level.Config.m_Solution[0], move);
        Assert.Equal(2, App.Instance.Metagame.Hints);
        Assert.False(TestGame.Swap(0, 0, 1, 0));
        Assert.True(TestGame.Swap(move.FromX, move.FromY, move.ToX, move.ToY));
    }

    [Fact]
    public void A_hint_taken_after_other_moves_restarts_the_level()
    {
        TestGame.Start();
        var level = TestGame.Level(0, 1);
        level.Unlock();
        TestGame.Play(level);
        TestGame.Swap(1, 0, 2, 0);
        Assert.Equal(1, TestGame.Grid.MovesTaken);

        App.Instance.Metagame.UseHint(level);
        // Taking a hint after a move restarts the level, so after 60 frames no moves are taken and
        // the level records one hint.
        Host.Frames(60);

        Assert.Equal(0, TestGame.Grid.MovesTaken);
        Assert.Equal(1, level.Hints);
    }

    [Fact]
    public void Lines_of_three_clear_and_the_blocks_above_fall()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0), ".C...\nAABA.");
        // Swapping (2,0) and (3,0) turns "AABA." into "AAAB."; the three As clear, the C falls to
        // (1,0) and the B stays at (3,0).
        TestGame.Swap(2, 0, 3, 0);
        Assert.Equal(".....\n.....\n.....\n.....\n.....\n.C.B.", TestGame.Board());

        TestGame.Play(TestGame.Level(0, 0), "C....\nBA...\nAD...\nAD...");
        // Swapping (0,2) and (1,2) makes column 0 read A, A, A from the bottom; they clear and the
        // C drops to (0,0), leaving D, D, B in column 1.
        TestGame.Swap(0, 2, 1, 2);
        Assert.Equal(".....\n.....\n.....\n.B...\n.D...\nCD...", TestGame.Board());
    }

    [Fact]
    public void Progress_and_hints_survive_a_new_run()
    {
        TestGame.Start();
        TestGame.PlaySolution(TestGame.Level(0, 0));
        // Buying 2 hints on top of the 3 at the start gives the 5 checked after the next run.
        App.Instance.Metagame.BuyHints(2);
        Host.Frames(2);

        TestGame.Start(keepData: true);

        var level = TestGame.Level(0, 0);
        Assert.True(level.IsCompleted);
        Assert.Equal(3, level.Stars);
        Assert.Equal(1, level.Plays);
        Assert.True(level.NextLevel.IsUnlocked);
        Assert.Equal(5, App.Instance.Metagame.Hints);
    }

    [Fact]
    public void The_second_pack_unlocks_when_the_first_packs_stars_reach_its_requirement()
    {
        TestGame.Start();
        var second = Metagame.Instance.LevelPacks[1];
        // Two solved levels at three stars each give exactly the 6 stars the second pack needs.
        Assert.Equal(6, second.StarsRequiredToUnlock);

        TestGame.PlaySolution(TestGame.Level(0, 0));
        Assert.False(second.IsUnlocked);
        TestGame.PlaySolution(TestGame.Level(0, 1));

        Assert.True(second.IsUnlocked);
        Assert.True(second.Levels[0].IsUnlocked);
    }

    [Fact]
    public void Reset_data_clears_the_progress_and_reloads_the_scene()
    {
        TestGame.Start();
        TestGame.PlaySolution(TestGame.Level(0, 0));
        Host.Frames(2);

        // ResetData wipes progress and reloads to the splash state; 75 frames get past the splash
        // before playing.
        App.Instance.ResetData();
        Host.Frames(2);

        Assert.False(TestGame.Level(0, 0).IsCompleted);
        Assert.Equal(AppStates.Splash, App.Instance.State);

        Host.Frames(75);
        TestGame.Play(TestGame.Level(0, 0));
        TestGame.Swap(3, 0, 2, 0);
        // The screen report first lists the level-complete clip; 60 frames later it shows three
        // stars with no popup background.
        Assert.Contains(", ingame_level_complete", PlayerTests.Run("screen"));
        Host.Frames(60);
        var end = PlayerTests.Run("screen");
        Assert.Contains("<UILevelComplete> stars ***", end);
        Assert.DoesNotContain("<PopupBackground>", end);
        TestGame.Start(keepData: true);
        // Only the play made after the reset is saved, so the count is 1.
        Assert.Equal(1, TestGame.Level(0, 0).Plays);
    }

    [Theory]
    [InlineData(KeyCode.F, 8f)]
    [InlineData(KeyCode.S, 0.25f)]
    public void The_speed_keys_change_the_time_scale_while_held(KeyCode key, float scale)
    {
        TestGame.Start();
        // Holding F runs time at 8x and holding S at 0.25x; releasing the key restores 1x on the
        // next frame.
        Host.PressKey(key);
        Host.Frame();
        Assert.Equal(scale, Time.timeScale);
        Host.ReleaseKey(key);
        Host.Frame();
        Assert.Equal(1f, Time.timeScale);
    }
}
