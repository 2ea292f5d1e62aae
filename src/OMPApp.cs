/*
 * Acts as the app-wide singleton that joins the puzzle game to its UI: it exposes the config and
 * the current Game, wraps ads and in-app purchases, and forwards button actions to the app and the
 * game. Start registers purchasables before initializing IAP, sizes the block template,
 * initializes the grid, subscribes to game and app events, and loads every ILoadable under the UI
 * canvas. After that, game events drive the screens: a start shows UIGame and schedules music, a
 * win shows the level-complete screen and saves, a loss schedules a restart, and quitting resets
 * the fail count, music and screens. m_levelFails is shared by the free-hint rule, the ad-hint
 * reward and those event handlers.
 */
using NorvaFen.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games.Grids;
using MelvaTia.JuicyBlocks.Games.Levels;
using MelvaTia.JuicyBlocks.UI.Games.Grids;

using UnityEngine;
using UnityEngine.Analytics;

using SYLELIX;

using Game = MelvaTia.JuicyBlocks.Games.Game;

public class OMPApp : SingletonMono<OMPApp>
{
    [SerializeField] private OMPConfig config;

    [SerializeField] private GridUI grid;
    [SerializeField] private BlockUI block;
    [SerializeField] private MusicController musicController;

    [SerializeField] private AdCounter adCounter;

    private int m_levelFails;
    private int m_levelStars;
    private TSequence m_musicDelay;

    public static OMPConfig Config { get { return Instance.config; } }
    public static Game Game { get { return App.Instance.Metagame.Game; } }
    /// <summary>
    /// True while the hints used on the level do not exceed the moves made, with the move budget
    /// being puzzle moves plus extraMoves. For example, 10 puzzle moves, extraMoves 2 and 5 moves
    /// left means 7 moves made, so hints stay spendable while Hints is 7 or less.
    /// </summary>
    public static bool HintSpendable { get { return Game.Level.Hints <= (Game.Level.Config.m_PuzzleMoves + Config.extraMoves) - Game.Grid.MovesLeft; } }
    /// <summary>
    /// An ad hint needs three things: a spendable hint, no owned hints, and at least
    /// failCountForFreeHint failures in m_levelFails. A win, a quit or a watched hint ad resets
    /// that count to zero.
    /// </summary>
    public static bool HintAdAvailable { get { return HintSpendable && App.Instance.Metagame.HasHint == false && Instance.m_levelFails >= Config.failCountForFreeHint; } }

    public void Leaderboard()
    {
        
    }

    public void GameServiceToggle()
    {
        
    }

    public bool IsGameServiceConnected
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// With a callback, the reward runs only when the video result is Finished, so skipped or
    /// failed views grant nothing; without one, the video plays with no result handler.
    /// </summary>
    public void VideoAd(Action rewardCallback = null)
    {
        if (rewardCallback != null)
        {
            Ads.ShowVideo( (result) =>
            {
                if (result == UnityEngine.Advertisements.ShowResult.Finished)
                {
                    rewardCallback();
                }
            });
        }
        else
        {
            Ads.ShowVideo(null);
        }
    }

    /// <summary>
    /// OnComplete runs whether the purchase succeeded or not; only a success sets the ads-removed
    /// flag.
    /// </summary>
    public void RemoveAds(Action OnComplete = null)
    {
        IAPTools.Purchase(Config.adRemoval, (success) =>
        {
            if (success)
            {
                RemoveAdsFree();
            }

            if (OnComplete != null)
            {
                OnComplete();
            }
        });
    }

    public void RemoveAdsFree()
    {
        // Writes the flag that IsAdsRemoved reads; Save flushes it right away rather than waiting
        // for the app to quit.
        UnityEngine.PlayerPrefs.SetInt("ADS_REMOVED", 1);
        UnityEngine.PlayerPrefs.Save();
    }

    public bool IsAdsRemoved
    {
        get
        {
            // A missing key reads as 0, so ads count as present until RemoveAdsFree has run.
            return (UnityEngine.PlayerPrefs.GetInt("ADS_REMOVED") > 0);
        }
    }

    public void BuyHint(HintPurchaseSettings data, Action OnComplete = null)
    {
        // Adds data.Hints to the metagame only on success; OnComplete runs in both cases.
        IAPTools.Purchase(data, (success) =>
        {
            if (success)
            {
                App.Instance.Metagame.BuyHints(data.Hints);
            }

            if (OnComplete != null)
            {
                OnComplete();
            }
        });
    }

    public void WatchAdForHint(Action OnSuccess = null)
    {
        // Goes through VideoAd's reward path, so the hint is granted and the fail count reset only
        // for a finished video; the reset makes HintAdAvailable false until enough new failures
        // build up.
        Instance.VideoAd( () =>
        {
            App.Instance.Metagame.BuyHints(1);
            m_levelFails = 0;

            if (OnSuccess != null)
            {
                OnSuccess();
            }
        });
    }

    public void RestorePurchase()
    {
        IAPTools.RestorePurchases();
    }

    public void Share()
    {
     
    }

    public void Settings()
    {
        UI.Show<UISettings>();
    }

    /// <summary>
    /// Returns true only when a hint is actually used. If the level has no hint available it
    /// returns false with no UI; if the player owns no hints and the unlimited-hints debug option
    /// is off, it opens the hint shop and returns false.
    /// </summary>
    public bool Hint()
    {
        if (Game.Level.IsHintAvailable == false)
        {
            return false;
        }

        if (App.Instance.Metagame.HasHint == false && App.Instance.m_DebugOptions.m_UnlimitedHints == false)
        {
            UI.Show<UIHintShop>();
            return false;
        }

        Game.UseHint();
        return true;
    }

    public void Pause()
    {
        App.Instance.Pause();

        UI.Show<UIPause>();
    }

    public void Resume()
    {
        App.Instance.Resume();

        UI.Hide<UIPause>();
    }

    public void Restart()
    {
        Game.Restart();

        // The save runs 0.3 s after Game.Restart, through a Sequencer delay.
        Sequencer.Sequence().Wait(0.3f).Append(() => App.Instance.Save());
    }

    public void QuitAndRestart()
    {
        Game.End(false, true);
    }

    public void Quit()
    {
        App.Instance.Quit();
    }

    public void StartNextLevel()
    {
        // If the app reports that no next level could be started, this falls back to Quit.
        if (App.Instance.StartNextLevel() == false)
        {
            Quit();
        }
    }

    private void Start()
    {
        // Both purchasables are registered before Initialize so they are included when IAP
        // initializes.
        IAPTools.Register(Config.adRemoval);
        IAPTools.Register(Config.hintPurchaseSettings);
        IAPTools.Initialize();

        // With useNewMovement the block template is scaled to 1.5 times circleSize; for example,
        // circleSize 0.8 gives a scale of 1.2.
        block.transform.localScale = Vector3.one * Config.circleSize * (Config.useNewMovement ? 1.5f : 1f);
        block.m_DefaultSprite = Config.circleSprite;

        grid.Init();

        Game.GameFinished += OnGameFinished;
        Game.GameOver += OnGameOver;
        Game.PauseChanged += OnPauseChanged;
        Game.GameStarted += OnGameStarted;
        Game.OnInitialSpawn += OnInitialSpawn;

        App.Instance.GameQuit += OnGameQuit;

        // Passing true includes inactive children, so screens that are hidden get loaded too.
        var loadables = UI.Canvas.GetComponentsInChildren<ILoadable>(true);
        foreach(var loadable in loadables)
            loadable.Load();
    }

    /// <summary>
    /// Acts only on a change of state, so a repeated call with the same value neither restarts nor
    /// re-stops the music.
    /// </summary>
    public void PlayMusic(bool isPlaying)
    {
        if (isPlaying && musicController.IsPlaying == false)
        {
            musicController.Play();
        }
        else if (isPlaying == false && musicController.IsPlaying == true)
        {
            musicController.Stop();
        }
    }

    private void OnGameQuit()
    {
        m_levelFails = 0;
        // Kills any pending music delay so the music scheduled by OnGameStarted cannot begin after
        // the quit.
        if (m_musicDelay != null)
        {
            m_musicDelay.Kill();
        }
        UI.Hide<UILevelComplete>(false);
        UI.Hide<UIGame>();
        PlayMusic(false);
    }

    private void OnGameStarted(Level level)
    {
        UI.Show<UIGame>().Init(level);

        m_levelStars = level.Stars;

        // Music starts only after Config.musicDelay; the handle is kept so that OnGameQuit can
        // cancel it.
        m_musicDelay = Sequencer.Sequence().Wait(Config.musicDelay).Append(() =>
        {
            PlayMusic(true);
        });
    }

    private void OnInitialSpawn()
    {
        UI.Get<UIGame>().AnimateSpawn();
    }

    private void OnPauseChanged(bool isPaused)
    {
        
    }

    private void OnGameFinished()
    {
        // On a win: reset failures, send analytics, show level complete, then save after 0.3 s. On
        // a loss: count a failure, hide UIGame and call Restart after restartDelay.
        if (Game.PlayerWon)
        {
            m_levelFails = 0;
            FireAnalytics();

            UI.Show<UILevelComplete>().Init(Game);

            Sequencer.Sequence().Wait(0.3f).Append(() => App.Instance.Save());
        }
        else if (Game.PlayerLost)
        {
            m_levelFails++;
            UI.Hide<UIGame>(false);
            Sequencer.Sequence().Wait(Config.restartDelay).Append(Restart);
        }


        // Short-circuiting means adCounter is not advanced at all once ads are removed; otherwise
        // every finished game advances it, and a video plays when it signals.
        if (IsAdsRemoved == false && adCounter.Increment() == true)
        {
            VideoAd();
        }
    }

    private void FireAnalytics()
    {
        // A hint counts as used when at least one move was made with a hint.
        bool hintUsed = Game.Instance.Grid.MovesWithHint > 0;
        Analytics.CustomEvent("Level Complete",
            new Dictionary<String, object>
                {
                    { "Level", Game.Level.DisplayName },
                    { "Stars", Game.Instance.StarsObtained },
                    { "Plays", Game.Level.PlaysPerfectScore },
                    { "Hints Used", hintUsed }
                });
    }

    private void OnGameOver()
    {
        if (Game.PlayerLost)
        {
            Audio.Play("ingame_out_of_moves");
        }

        if (Game.PlayerWon)
        {
            Audio.Play("ingame_level_complete");
        }
    }

    public static string LevelDisplayNameColored(Level level)
    {
        // The pack name is colored with UX color 1 and followed by the 1-based level number passed
        // through NumberToText; for example, Index 4 passes 5.
        return string.Format("{0} {1}", level.Pack.DisplayName.SetColor(OMPApp.Config.GetUXColor(1)), (level.Index + 1).NumberToText());
    }
}
