/*
 * The game scene, built in code the way the scene file would hold it: every object, component
 * and serialized field the scripts need. The host loads it as scene 0; the engine stand-in then
 * wakes the objects (App first) and runs them. No game logic lives here.
 */
using System;
using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.UI;
using MelvaTia.JuicyBlocks.UI.Games.Grids;
using MelvaTia.JuicyBlocks.UI.Games.Levels;
using Quatatix.Utils;
using SYLELIX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class GameScene
    {
        /// <summary>
        /// Pixel side of one board cell. The board's size is the configured level width and height
        /// times this value.
        /// </summary>
        public const float CellSize = 150f;

        /// <summary>The placeholder clips, under the names the code plays (blank: no sound can be had).</summary>
        static readonly string[] s_Sounds =
        {
            "ingame_out_of_moves", "ingame_level_complete", "ingame_stars_0", "ingame_stars_1", "ingame_stars_2", "ingame_stars_3",
            "button_click_standard", "button_click_level_locked"
        };
        /// <summary>
        /// The music clips are added to Audio's clip list and also given to MusicController's clips
        /// field.
        /// </summary>
        static readonly string[] s_Music = { "music_1", "music_2" };

        public static void Build()
        {
            // App is created first, and its config is the AppConfig resource named APP.
            var app = new GameObject("App").AddComponent<App>();
            app.m_Config = Resources.Load<AppConfig>("APP");

            var audio = new GameObject("Audio").AddComponent<Audio>();
            foreach (var name in s_Sounds)
            {
                // Each sound is 22050 mono samples at 44100 Hz, which is half a second.
                audio.clips.Add(AudioClip.Create(name, 22050, 1, 44100, false));
            }
            var music = new AudioClip[s_Music.Length];
            for (int i = 0; i < music.Length; i++)
            {
                // Each music clip is 44100 × 90 samples, which is 90 seconds.
                music[i] = AudioClip.Create(s_Music[i], 44100 * 90, 1, 44100, false);
                audio.clips.Add(music[i]);
            }
            var musicController = new GameObject("MusicController").AddComponent<MusicController>();
            // Fields named by a string are filled through Host.Set; public fields such as m_Config
            // are assigned directly.
            Host.Set(musicController, "clips", music);

            // The EventSystem delivers pointer events, including the drag callbacks that BlockUI
            // implements.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            var ui = canvas.AddComponent<UI>();
            Host.Set(ui, "canvas", canvas.GetComponent<Canvas>());
            var root = canvas.transform;

            // Canvas children are added in this order: screens, game view, other views, and the
            // popup background last. At build time the background is therefore the last sibling
            // and draws over the earlier ones.
            BuildScreens(root);
            var game = BuildGameView(root);
            BuildViews(root);
            ui.backgroundLayer = NewPanel("PopupBackground", root).GetComponent<RectTransform>();
            ui.backgroundLayer.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);

            var omp = new GameObject("OMPApp").AddComponent<OMPApp>();
            Host.Set(omp, "config", Resources.Load<OMPConfig>("OMP"));
            // OMPApp's grid is the board's GridUI, and its block is the same template that GridUI
            // holds.
            Host.Set(omp, "grid", game);
            Host.Set(omp, "block", game.m_BlockTemplate);
            Host.Set(omp, "musicController", musicController);
            Host.Set(omp, "adCounter", omp.gameObject.AddComponent<AdCounter>());

            // Localisation, the promotions and the debug menu come after OMPApp, and none of their
            // fields are filled here.
            new GameObject("Localisation").AddComponent<Localisation>();
            var promotions = new GameObject("Promotions");
            promotions.AddComponent<Promotions>();
            promotions.AddComponent<PromotionsImpl>();
            new GameObject("DebugMenu").AddComponent<DebugMenu>();
        }

        /// <summary>ScreenManager with its eight screens; the pack and level lists live on their screens.</summary>
        static void BuildScreens(Transform root)
        {
            // The manager sits outside the Canvas, while the screens it is given are children of
            // the Canvas.
            var manager = new GameObject("ScreenManager").AddComponent<ScreenManager>();
            // The Screens value is filled field by field and handed to the manager at the end of
            // the method.
            var screens = new ScreenManager.Screens();

            screens.m_SplashScreen = NewScreen("SplashScreen", root);
            NewLabel("Title", screens.m_SplashScreen.transform, "Juicy Blocks");

            screens.m_LevelPackSelectScreen = NewScreen("LevelPackSelectScreen", root);
            var packs = screens.m_LevelPackSelectScreen.transform;
            NewLabel("Title", packs, "Level Packs");
            // The lambda reads OMPApp.Instance when the button is clicked, not now, which matters
            // because OMPApp is created later in Build.
            NewButton("OpenSettings", packs, "Settings").onClick.AddListener(() => OMPApp.Instance.Settings());
            var packList = NewPanel("LevelPacksList", packs).AddComponent<LevelPacksList>();
            // This button is kept under the list and serves as the prefab for the pack buttons.
            // Its Button and its Label text are wired in by hand.
            var packButton = NewButton("PackButton", packList.transform, "Pack").gameObject.AddComponent<LevelPackButton>();
            packButton.m_Button = packButton.GetComponent<Button>();
            // The true flag lets the search find the Label even on an inactive object.
            packButton.m_Title = packButton.GetComponentInChildren<Text>(true);
            packList.m_LevelPackButtonPrefab = packButton;

            screens.m_LevelSelectScreen = NewScreen("LevelSelectScreen", root);
            var levels = screens.m_LevelSelectScreen.transform;
            NewLabel("Title", levels, "Levels");
            NewButton("BackToPacks", levels, "Back").onClick.AddListener(() => App.Instance.GoToLevelPackSelect());
            var levelList = NewPanel("LevelsList", levels).AddComponent<LevelsList>();
            // As with packs, a level button under the list serves as its prefab.
            levelList.m_LevelButtonPrefab = LevelButton(levelList.transform);

            screens.m_GameScreen = NewScreen("GameScreen", root);
            screens.m_PauseScreen = NewScreen("PauseScreen", root);
            screens.m_VictoryOverlay = NewScreen("VictoryOverlay", root);
            NewLabel("Title", screens.m_VictoryOverlay.transform, "Complete");
            screens.m_DefeatOverlay = NewScreen("DefeatOverlay", root);
            NewLabel("Title", screens.m_DefeatOverlay.transform, "Out of moves");
            screens.m_VictoryScreen = NewScreen("VictoryScreen", root);
            manager.m_Screens = screens;
        }

        static UILevel LevelButton(Transform parent)
        {
            var button = NewButton("LevelButton", parent, "Level");
            var level = button.gameObject.AddComponent<UILevel>();
            button.gameObject.AddComponent<UIContext>();
            Host.Set(level, "B_Level", button);
            Host.Set(level, "title", button.GetComponentInChildren<Text>(true));
            // Three images named Star, the name that Commands.Stars looks for when it prints.
            Host.Set(level, "stars", NewStars(button.transform));
            // This is the AudioPlay that NewButton adds for the click sound.
            Host.Set(level, "audio", button.GetComponent<AudioPlay>());
            var locked = NewLabel("Locked", button.transform, "Locked").gameObject.AddComponent<LevelStateUI>();
            locked.m_ShowWhileLocked = locked.m_ShowWhileIncomplete = locked.m_ShowWhileCompleted = true;
            return level;
        }

        /// <summary>UIGame: title, moves, hints, its buttons, the row decorations and the board (GridUI).</summary>
        static GridUI BuildGameView(Transform root)
        {
            // NewView builds the game view inactive.
            var view = NewView("UIGame", root).AddComponent<UIGame>();
            var t = view.transform;
            Host.Set(view, "title", NewLabel("Title", t, ""));
            Host.Set(view, "moves", NewLabel("Moves", t, "Moves"));
            Host.Set(view, "B_Pause", NewButton("Pause", t, "Pause"));
            var hint = NewButton("Hint", t, "Hint");
            Host.Set(view, "B_Hint", hint);
            Host.Set(view, "hints", NewLabel("Hints", hint.transform, ""));
            Host.Set(view, "m_hintColor", hint.gameObject.AddComponent<UIColorSetter>());
            Host.Set(view, "B_Replay", NewButton("Replay", t, "Restart"));
            Host.Set(view, "B_Quit", NewButton("Quit", t, "Quit"));

            var rows = NewPanel("Rows", t);
            // UIGame's grid field gets the Rows panel, not the board; the board is passed as
            // gridUI.
            Host.Set(view, "grid", rows.transform);
            // Each row fills three fields, for example row_top, row_top_section and row_top_end.
            foreach (var row in new[] { "top", "bottom" })
            {
                var rowObject = NewPanel("Row_" + row, rows.transform);
                Host.Set(view, "row_" + row, rowObject.transform);
                Host.Set(view, "row_" + row + "_section", NewPanel("Section", rowObject.transform).transform);
                Host.Set(view, "row_" + row + "_end", NewPanel("End", rowObject.transform).transform);
            }

            var config = Resources.Load<AppConfig>("APP").m_Metagame.m_Game.m_Grid;
            // The board uses NewObject, not NewPanel, so its anchors stay fixed and its sizeDelta
            // is its actual size. A level 6 cells wide and 8 high gives 900 by 1200, and
            // GridUI.CellSize then yields 150 per cell when the played grid has those dimensions.
            var board = NewObject("Board", t);
            ((RectTransform)board.transform).sizeDelta = new Vector2(config.m_LevelWidth, config.m_LevelHeight) * CellSize;
            var gridUI = board.AddComponent<GridUI>();
            Host.Set(view, "gridUI", gridUI);

            // The template lives under the board, so GridUI.Init hides it and every copy is
            // instantiated next to it.
            var block = NewObject("Block", board.transform).AddComponent<BlockUI>();
            block.m_Image = block.gameObject.AddComponent<Image>();
            gridUI.m_BlockTemplate = block;

            var hints = NewPanel("HintLayer", board.transform);
            Host.Set(view, "hintParent", hints.transform);
            // The arrow is one cell square, inside a layer that stretches over the whole board, so
            // its anchored position uses the same rect as ToLocal.
            gridUI.m_HintArrow = (RectTransform)NewPanel("HintArrow", hints.transform).transform;
            gridUI.m_HintArrow.gameObject.AddComponent<Image>();
            gridUI.m_HintArrow.sizeDelta = Vector2.one * CellSize;
            return gridUI;
        }

        /// <summary>The SYLELIX views other than UIGame; all start hidden, as UI shows them.</summary>
        static void BuildViews(Transform root)
        {
            var complete = NewView("UILevelComplete", root).AddComponent<UILevelComplete>();
            var t = complete.transform;
            Host.Set(complete, "title", NewLabel("Title", t, ""));
            Host.Set(complete, "time", NewLabel("Time", t, ""));
            Host.Set(complete, "tries", NewLabel("Tries", t, ""));
            Host.Set(complete, "B_Back", NewButton("Back", t, "Back"));
            Host.Set(complete, "B_Play", NewButton("Next", t, "Next"));
            Host.Set(complete, "B_Restart", NewButton("Restart", t, "Restart"));
            Host.Set(complete, "B_Share", NewButton("Share", t, "Settings"));
            Host.Set(complete, "stars", NewStars(t));

            var shop = NewView("UIHintShop", root).AddComponent<UIHintShop>();
            var layout = NewPanel("Grid", shop.transform).AddComponent<UILayout>();
            Host.Set(shop, "Grid", layout);
            // The hint item is a template: its fields are set first, then it is deactivated before
            // being handed to the shop.
            var item = NewPanel("HintItem", layout.transform).AddComponent<UIHintItem>();
            Host.Set(item, "hints", NewLabel("Hints", item.transform, ""));
            Host.Set(item, "price", NewLabel("Price", item.transform, ""));
            Host.Set(item, "B_Buy", NewButton("Buy", item.transform, "Buy"));
            item.gameObject.SetActive(false);
            Host.Set(shop, "P_HintItem", item);
            // Close buttons get a UIBackButton instead of a click listener.
            NewButton("Close", shop.transform, "Close").gameObject.AddComponent<UIBackButton>();

            var pause = NewView("UIPause", root).AddComponent<UIPause>();
            Host.Set(pause, "B_Resume", NewButton("Resume", pause.transform, "Resume"));
            Host.Set(pause, "B_Quit", NewButton("QuitLevel", pause.transform, "Quit"));

            var settings = NewView("UISettings", root).AddComponent<UISettings>();
            Host.Set(settings, "T_Sound", NewToggle("Sound", settings.transform, "Sound"));
            Host.Set(settings, "T_Music", NewToggle("Music", settings.transform, "Music"));
            // Like the Settings button, these read OMPApp.Instance at click time.
            NewButton("RemoveAds", settings.transform, "Remove Ads").onClick.AddListener(() => OMPApp.Instance.RemoveAds());
            NewButton("Restore", settings.transform, "Restore Purchases").onClick.AddListener(() => OMPApp.Instance.RestorePurchase());
            NewButton("Close", settings.transform, "Close").gameObject.AddComponent<UIBackButton>();
        }

        #region Building blocks

        static GameObject NewObject(string name, Transform parent)
        {
            // Creating the object with a RectTransform makes it a UI element, and SetParent with
            // false keeps its local layout instead of its world position.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject NewPanel(string name, Transform parent)
        {
            var go = NewObject(name, parent);
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // Anchors from 0 to 1 with a zero sizeDelta make the panel fill its parent exactly.
            rect.sizeDelta = Vector2.zero;
            return go;
        }

        static UIScreen NewScreen(string name, Transform parent)
        {
            return NewPanel(name, parent).AddComponent<UIScreen>();
        }

        static GameObject NewView(string name, Transform parent)
        {
            var go = NewPanel(name, parent);
            // Views start inactive, so none shows until code activates it.
            go.SetActive(false);
            return go;
        }

        static Text NewLabel(string name, Transform parent, string text)
        {
            var go = NewObject(name, parent);
            var label = go.AddComponent<Text>();
            label.text = text;
            return label;
        }

        static Button NewButton(string name, Transform parent, string label)
        {
            var go = NewObject(name, parent);
            go.AddComponent<Image>();
            NewLabel("Label", go.transform, label);
            var click = go.AddComponent<AudioPlay>();
            // Every button plays button_click_standard when clicked, which is one of the clips
            // that Build creates.
            click.key = "button_click_standard";
            click.theEvent = SYLELIX.EventType.OnClick;
            // The Button is returned so that callers can add listeners or hand it to fields.
            return go.AddComponent<Button>();
        }

        static Toggle NewToggle(string name, Transform parent, string label)
        {
            var go = NewObject(name, parent);
            NewLabel("Label", go.transform, label);
            // The toggle gets no graphic; only its label is built.
            return go.AddComponent<Toggle>();
        }

        static Image[] NewStars(Transform parent)
        {
            var stars = new Image[3];
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = NewObject("Star", parent).AddComponent<Image>();
            }
            return stars;
        }

        #endregion
    }
}
