/*
 * Hidden debug overlay that opens or closes when three fingers touch twice, or F1 is pressed
 * twice, within one second. Update detects the gesture and mirrors the visibility onto
 * m_ShowObjects. While the menu is visible, OnGUI draws an immediate-mode menu. The main screen
 * offers level selection and a data reset that reloads the scene. The levels screen lists every
 * level of every pack and starts the one chosen. ActiveScreen keeps its value between openings.
 */
using System.Linq;
using UnityEngine;

using MelvaTia.JuicyBlocks;
using MelvaTia.JuicyBlocks.Games;
using MelvaTia.JuicyBlocks.Utils;
using MelvaTia.JuicyBlocks.Games.Levels;
using NorvaFen.Tools;

namespace Quatatix.Utils
{
    public class DebugMenu : MonoSingleton<DebugMenu>
    {
        #region ENUMS

        public enum Screens
        {
            Main,
            Levels
        }

        #endregion

        /// <summary>
        /// Scroll offset of the levels list; it returns to zero each time the levels screen is
        /// entered from the main screen.
        /// </summary>
        private Vector2 m_LevelsScrollPos;

        /// <summary>
        /// Update sets the active state of these objects every frame from IsVisible, so they follow
        /// the menu whatever else toggles them.
        /// </summary>
        public GameObject[] m_ShowObjects = new GameObject[0];

        #region INIT AND DESTROY MONOBEHAVIOUR

        protected override void OnInitOrAwake()
        {
            base.OnInitOrAwake();

            // The menu starts hidden on the main screen.
            IsVisible = false;

            TripleTouchLastUpdate = false;
            // Infinity means the first gesture after start can never toggle; it only opens the
            // one-second window.
            TimeSinceTripleTouch = float.PositiveInfinity;

            ActiveScreen = Screens.Main;
        }

        #endregion

        #region PUBLIC PROPS

        public bool IsVisible
        {
            get;
            private set;
        }

        public Screens ActiveScreen
        {
            get;
            private set;
        }

        #endregion

        #region PRIVATE PROPS

        private bool TripleTouchLastUpdate
        {
            get;
            set;
        }

        private float TimeSinceTripleTouch
        {
            get;
            set;
        }

        #endregion

        private void Update()
        {
            // Unscaled time, so the window still advances while the game's time scale is zero.
            TimeSinceTripleTouch += Time.unscaledDeltaTime;

            var isTripleTouching =
                Input.touchCount >= 3 ||
                Input.GetKeyDown(KeyCode.F1);

            // Edge detection: only the frame where the gesture begins counts, so holding three
            // fingers does not retrigger. Example: a gesture at 0s opens the window, and a second
            // at 0.4s toggles; one at 1.2s would only reopen the window.
            if (isTripleTouching && !TripleTouchLastUpdate)
            {
                if (TimeSinceTripleTouch < 1.0f)
                    IsVisible = !IsVisible;

                TimeSinceTripleTouch = 0.0f;
            }

            TripleTouchLastUpdate = isTripleTouching;

            foreach (var showObject in m_ShowObjects)
            {
                showObject.SetActive(IsVisible);
            }
        }
        
        private void OnGUI()
        {
            if (!IsVisible)
                return;
            
            // ReSharper disable once PossibleLossOfFraction
            var fontSize = (int)(Screen.height * 0.025f);
            var buttonStyle = new GUIStyle(GUI.skin.button)
            {
                fontSize = fontSize
            };
            
            // The layout area covers the whole screen, so buttons stretch to full width.
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

            switch (ActiveScreen)
            {
                case Screens.Main:
                    GUILayout.BeginVertical();

                    if (GUILayout.Button("Levels", buttonStyle))
                    {
                        ActiveScreen = Screens.Levels;
                        // Entering the list always starts at the top.
                        m_LevelsScrollPos = Vector2.zero;
                    }

                    if (GUILayout.Button("Reset Data", buttonStyle))
                    {
                        App.Instance.ResetData();
                        // Reloads the active scene by build index so everything is rebuilt from
                        // the reset data.
                        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
                    }

                    GUILayout.EndVertical();
                    break;
                case Screens.Levels:
                    m_LevelsScrollPos = GUILayout.BeginScrollView(m_LevelsScrollPos);
                    GUILayout.BeginVertical();

                    if (GUILayout.Button("Back", buttonStyle))
                    {
                        ActiveScreen = Screens.Main;
                    }

                    // Rebuilt on every OnGUI call: flattens the levels of all packs, sorts them by
                    // ID with AlphaNumericComparer, then drops repeated entries by the type's
                    // default equality while keeping the sorted order.
                    var flatLevelList = from p in Metagame.Instance.LevelPacks
                                        from l in p.Levels
                                        select l;
                    flatLevelList = flatLevelList.OrderBy(l => l.ID, AlphaNumericComparer.Default);
                    flatLevelList = flatLevelList.Distinct();

                    foreach (var level in flatLevelList)
                    {
                        // Picking a level leaves ActiveScreen on Levels, so the list reappears the
                        // next time the menu opens.
                        if (GUILayout.Button($"{level.ID} ({level.Pack.ID} {level.Number})", buttonStyle))
                        {
                            // End any existing games
                            App.Instance.EndGame(false, false);
                            // Start chosen level
                            App.Instance.StartNewGame(level);
                            // Close debug menu
                            IsVisible = false;
                        }
                    }

                    // The layout groups close in the reverse order they were opened; IMGUI reports
                    // errors when Begin and End calls do not pair.
                    GUILayout.EndVertical();
                    GUILayout.EndScrollView();
                    break;
            }
            
            GUILayout.EndArea();
        }
    }
}
