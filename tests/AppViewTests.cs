/*
 * Runs the whole app through its views by clicking scene objects by name and stepping the host
 * frame by frame. It checks the results through view visibility, label text, playing clips, host
 * log lines and the saved metagame. Each test starts from TestGame.Start and mostly plays level
 * (0, 0). Frame counts are chosen to let animations, restarts, ads and fades finish before the
 * asserts run.
 */
using System.Linq;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.UI.Games.Grids;
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The app around the game (jobs G1-G11, G16) through OMPApp and the views of the player's scene.</summary>
public class AppViewTests
{
    /// <summary>
    /// Controls are found by object name, so renaming a scene object breaks these tests and not the
    /// app.
    /// </summary>
    static void Click(string name) { Host.Click(TestGame.Find<Transform>(name).gameObject); }

    /// <summary>
    /// Uses activeInHierarchy, so a view whose own flag is on but whose parent is hidden counts as
    /// not shown.
    /// </summary>
    static bool Shown<T>() where T : Component { return UI.Get<T>().gameObject.activeInHierarchy; }

    static string Text(string view, string name)
    {
        // First throws if the view has no Text child with that name, so a missing label fails
        // loudly instead of comparing against null.
        return TestGame.Find<Transform>(view).GetComponentsInChildren<Text>().First(t => t.name == name).text;
    }

    static bool Playing(string clip)
    {
        // Only sources under the Audio instance are searched, and a source matches only while it
        // is still playing.
        return Audio.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip.name == clip && s.isPlaying);
    }

    [Fact]
    public void Winning_shows_the_level_complete_view_with_title_time_tries_and_stars()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0));
        // Swapping (3,0) with (2,0) is the winning move for level (0, 0); the loop then waits up
        // to 120 frames for the complete view to appear.
        TestGame.Swap(3, 0, 2, 0);
        for (int i = 0; i < 120 && !Shown<UILevelComplete>(); i++)
        {
            Host.Frame();
        }

        Assert.True(Shown<UILevelComplete>());
        Host.Frames(30);
        Assert.True(Playing("ingame_stars_3"));
        // The regex strips rich-text tags such as colour markup, so only the words and the newline
        // are compared.
        Assert.Equal("Juicy One\nComplete", System.Text.RegularExpressions.Regex.Replace(Text("UILevelComplete", "Title"), "<[^>]+>", ""));
        Assert.Equal("0:01", Text("UILevelComplete", "Time"));
        Assert.Equal("1", Text("UILevelComplete", "Tries"));
        // Three stars means every Star image must use the on colour.
        Assert.All(UI.Get<UILevelComplete>().GetComponentsInChildren<Image>().Where(i => i.name == "Star"), s => Assert.Equal(OMPApp.Config.starColorOn, s.color));
        Assert.Contains(Host.Log, l => l.StartsWith("Analytics: Level Complete") && l.Contains("Stars=3"));
    }

    [Fact]
    public void Losing_restarts_the_level_after_the_restart_delay()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0));
        // Pressing Replay before any move counts as a loss, which plays the out-of-moves clip.
        Click("Replay");
        Host.Frames(2);
        Assert.True(Playing("ingame_out_of_moves"));
        // At 72 frames the game view is still down; by 142 the level has restarted with a fresh
        // three-move grid and one recorded play.
        Host.Frames(70);
        Assert.False(Shown<UIGame>());

        Host.Frames(70);

        Assert.True(Shown<UIGame>());
        Assert.True(Game.Instance.IsRunning);
        Assert.Equal(3, TestGame.Grid.MovesLeft);
        Assert.Equal(1, TestGame.Level(0, 0).Plays);
    }

    [Fact]
    public void With_no_hints_the_hint_button_opens_the_shop_where_buying_is_unpaid()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0));
        // With zero hints the Hint button sends the player to the shop instead of giving a hint.
        App.Instance.Metagame.Hints = 0;

        Click("Hint");
        Host.Frames(3);
        Assert.True(Shown<UIHintShop>());
        Click("Buy");
        Host.Frames(3);
        // An unpaid purchase leaves the count at 0 and only logs the refusal.
        Assert.Equal(0, App.Instance.Metagame.Hints);
        Assert.Contains(Host.Log, l => l.Contains("not paid"));

        // Once purchases answer as paid, Buy adds five hints and returns to the game view.
        IAPTools.s_AnswerPaid = true;
        Click("Hint");
        Host.Frames(3);
        Click("Buy");
        Host.Frames(3);
        Assert.Equal(5, App.Instance.Metagame.Hints);
        Assert.True(Shown<UIGame>());
    }

    [Fact]
    public void After_three_fails_the_hint_button_plays_an_ad_and_gives_a_hint()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0));
        App.Instance.Metagame.Hints = 0;
        // Unlimited hints are turned off so the hint count and the free-hint rule actually apply.
        App.Instance.m_DebugOptions.m_UnlimitedHints = false;
        for (int i = 0; i < OMPApp.Config.failCountForFreeHint; i++)
        {
            Click("Replay");
            // Each Replay is a fail, and 130 frames give each restart time to finish before the
            // next click.
            Host.Frames(130);
        }
        Assert.True(OMPApp.HintAdAvailable);

        Click("Hint");
        // The 90 frames cover the rewarded ad; afterwards the hint is granted and the free offer
        // is used up.
        Host.Frames(90);

        Assert.Contains("Ad: video shown", Host.Log);
        Assert.Equal(1, App.Instance.Metagame.Hints);
        Assert.False(OMPApp.HintAdAvailable);
    }

    [Fact]
    public void Pause_shows_the_pause_view_and_resume_hides_it()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0));

        // Pausing must both set the game's paused flag and show the pause view; Resume must undo
        // both.
        Click("Pause");
        Host.Frames(3);
        Assert.True(Game.Instance.IsPaused);
        Assert.True(Shown<UIPause>());

        Click("Resume");
        Host.Frames(3);
        Assert.False(Game.Instance.IsPaused);
        Assert.False(Shown<UIPause>());
        Assert.True(Shown<UIGame>());
    }

    [Fact]
    public void Dragging_a_block_past_the_deadzone_swaps_it_with_its_neighbour()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0), "AB...\nBA...");
        var grid = Object.FindObjectOfType<GridUI>();
        // Picks the block resting at cell (0,0); y = 0 is the last row of the layout string, so
        // this is the B of "BA...".
        var block = grid.Blocks.Values.First(b => b.Block.Motion.StoppedAt.X == 0 && b.Block.Motion.StoppedAt.Y == 0);

        // The deadzone is measured in cell widths, so a drag 0.1 cell short of it must not count
        // as a move.
        Host.Drag(block.gameObject, new Vector2(grid.CellSize.x * (OMPApp.Config.dragDeadzone - 0.1f), 0f));
        Host.Frames(30);
        Assert.Equal(0, TestGame.Grid.MovesTaken);

        Host.Drag(block.gameObject, new Vector2(grid.CellSize.x, 0f));
        Host.Frames(30);
        // A drag of one full cell swaps the bottom row's B and A into "AB...", leaving it equal to
        // the row above with no line of three.
        Assert.Equal(".....\n.....\n.....\n.....\nAB...\nAB...", TestGame.Board());
    }

    [Fact]
    public void Every_third_finished_level_shows_an_ad_unless_ads_are_removed()
    {
        TestGame.Start();
        TestGame.Play(TestGame.Level(0, 0));
        // The first two finished levels show no ad; the third shows exactly one, as Assert.Single
        // requires one matching log line.
        for (int i = 0; i < 2; i++)
        {
            Click("Replay");
            Host.Frames(130);
        }
        Assert.DoesNotContain("Ad: video shown", Host.Log);
        Click("Replay");
        Host.Frames(130);
        Assert.Single(Host.Log, "Ad: video shown");

        // RemoveAds without a payment leaves ads on; RemoveAdsFree switches them off, so three
        // more finishes add no second ad.
        OMPApp.Instance.RemoveAds();
        Assert.False(OMPApp.Instance.IsAdsRemoved);
        OMPApp.Instance.RemoveAdsFree();
        for (int i = 0; i < 3; i++)
        {
            Click("Replay");
            Host.Frames(130);
        }
        Assert.Single(Host.Log, "Ad: video shown");
    }

    [Fact]
    public void Settings_mute_sound_and_music_and_are_kept_for_the_next_run()
    {
        TestGame.Start();
        Click("OpenSettings");
        Host.Frames(3);
        // Each click flips a toggle, so one click on each mutes sound and music.
        Click("Sound");
        Click("Music");
        Assert.True(Audio.SoundMuted);
        Assert.True(Audio.MusicMuted);
        Click("RemoveAds");
        Click("Restore");
        Assert.False(OMPApp.Instance.IsAdsRemoved);
        Assert.Contains("Purchase remove_ads: not paid (billing stand-in)", Host.Log);
        Assert.Contains("Restore purchases: nothing restored (billing stand-in)", Host.Log);
        // Quitting and starting again with kept data must restore both mutes; the Sound toggle
        // then reads off, meaning muted.
        Host.Quit();

        TestGame.Start(keepData: true);
        Assert.True(Audio.SoundMuted);
        Assert.True(Audio.MusicMuted);
        Click("OpenSettings");
        Host.Frames(3);
        Assert.False(TestGame.Find<Toggle>("Sound").isOn);
    }

    [Fact]
    public void Music_starts_after_a_level_starts_and_stops_on_quit()
    {
        TestGame.Start();
        var music = Object.FindObjectOfType<MusicController>();
        TestGame.Play(TestGame.Level(0, 0));
        // Music begins within 10 frames of the level starting, and quitting to level select must
        // stop it.
        Host.Frames(10);
        Assert.True(music.IsPlaying);

        Click("Quit");
        Host.Frames(3);
        Assert.False(music.IsPlaying);
        Assert.Equal(AppStates.LevelSelect, App.Instance.State);
        Assert.False(Shown<UIGame>());
    }
}
