/*
 * Covers the screen with a one-colour overlay whose alpha Update moves toward 0 or 1, and runs
 * scene changes behind it. loadScene starts loading the target scene at once but holds back
 * activation until a delayed callback sets isLoading; Update then lets the scene activate. When
 * sceneLoaded fires, the overlay fades back out. Static methods forward to the single instance,
 * and SetLocked pauses both the hand-off and the fade.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SYLELIX
{
    public class SceneController : SingletonMono<SceneController>
    {
        private int drawDepth = -1000;

        [SerializeField]
        private float fadeAlpha = 1.0f;

        [SerializeField]
        private int fadeDirection = -1;

        private Texture2D tex;

        [SerializeField]
        private Color fadeColor = Color.white;

        [SerializeField]
        private String sceneToLoad;

        [SerializeField]
        private float fadeTime;

        [SerializeField]
        private bool isLocked;

        private bool isLoading = false;

        // loading op
        private AsyncOperation m_loadingOperation;

        public string sceneName
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        // static access methods
        public static void LoadScene(string sceneName, float fadeDuration = 0f, float delay = 0f)
        {
            SceneController.Instance.loadScene(sceneName, fadeDuration, delay);
        }

        public static void SetColor(Color color)
        {
            SceneController.Instance.fadeColor = color;
        }

        public static void FadeIn(float duration, Color color)
        {
            SceneController.Instance.fadeIn(duration, color);
        }

        public static void FadeOut(float duration, Color color)
        {
            SceneController.Instance.fadeOut(duration, color);
        }

        public static void FadeIn()
        {
            SceneController.Instance.fadeIn(SceneController.Instance.fadeTime, SceneController.Instance.fadeColor);
        }

        public static void FadeOut()
        {
            SceneController.Instance.fadeOut(SceneController.Instance.fadeTime, SceneController.Instance.fadeColor);
        }

        /// <summary>
        /// Uses fadeColor like FadeIn()/FadeOut(). dt serves both as each fade's duration and as
        /// the time its sequence step is given.
        /// </summary>
        public static void FadeInOut(float fadeDuration, float showDuration)
        {
            float dt = fadeDuration;

            Sequencer.Sequence()
                .Append(() => FadeIn(dt, Instance.fadeColor), dt)
                .Wait(showDuration)
                .Append(() => FadeOut(dt, Instance.fadeColor), dt);
        }

        public static void SetLocked(bool isLocked)
        {
            SceneController.Instance.isLocked = isLocked;
        }

        // actual logic

        private void loadScene(string sceneName, float fadeDuration = 0f, float delay = 0.0f)
        {

            // The async load begins immediately with activation held back, so loading overlaps the
            // delay and the fade. After delay + 2 × fadeDuration the fade toward 1 starts, and
            // fadeDuration later isLoading lets Update activate the scene. For example, delay 2
            // and fadeDuration 0.3 start the fade at 2.6 s and allow activation at 2.9 s. With
            // fadeDuration 0, no fade starts and activation is allowed once delay passes.
            sceneToLoad = sceneName;
            isLoading = false;

            // start fade
            fadeAlpha = 0;

            Sequencer.Invoke(() =>
            {
                if (fadeDuration > 0f)
                {
                    Fade(1, fadeDuration);
                }

                Sequencer.Invoke(() =>
                {
                    isLoading = true;
                }, fadeDuration);

            }, delay + (fadeDuration * 2f));

            m_loadingOperation = SceneManager.LoadSceneAsync(sceneToLoad);
            m_loadingOperation.allowSceneActivation = false;
        }

        private void fadeIn(float duration, Color color)
        {
            fadeTime = duration;
            fadeColor = color;
            Fade(1, fadeTime);
        }

        private void fadeOut(float duration, Color color)
        {
            fadeTime = duration;
            fadeColor = color;
            Fade(-1, fadeTime);
        }

        /// <summary>
        /// Only sets direction and duration after the optional delay; Update performs the actual
        /// alpha change each frame.
        /// </summary>
        private void Fade(int direction, float duration, float delay = 0.0f)
        {
            Sequencer.Invoke(() =>
            {
                fadeDirection = direction;
                fadeTime = duration;
            }, delay);
        }

        protected override void OnInitialize()
        {
            Persist();
        }

        /// <summary>
        /// isLocked stops both loading and fading. Each frame fadeAlpha moves by fadeDirection ×
        /// deltaTime / fadeTime, clamped to 0–1, so a full fade takes fadeTime: with
        /// fadeTime 0.5, alpha changes by 2 per second. A fadeTime of 0 freezes the overlay. On a
        /// level's first frame, a fade-out starting from alpha 0 jumps to 1 so the new scene begins
        /// covered.
        /// </summary>
        void Update()
        {
            if (isLocked)
                return;

            // Until isLoading is set, allowSceneActivation stays false and the new scene waits
            // inactive. Once the load is done, the operation is dropped so this block stops
            // running.
            if (m_loadingOperation != null)
            {
                //wait for condition
                if (isLoading)
                {
                    m_loadingOperation.allowSceneActivation = true;
                    if (m_loadingOperation.isDone)
                    {
                        isLoading = false;
                        m_loadingOperation = null;
                        print("Loaded Scene: " + sceneToLoad);
                    }
                }
            }

            //------------------------------------

            if (fadeTime > 0f)
            {
                //initial fade in
                if (fadeDirection < 0 && fadeAlpha == 0f && Time.timeSinceLevelLoad == 0f)
                    fadeAlpha = 1f;

                //tween
                fadeAlpha += fadeDirection * Time.deltaTime / fadeTime;

                //clamp
                fadeAlpha = Mathf.Clamp01(fadeAlpha);
            }

        }

        /// <summary>
        /// The texture is built once and recoloured when fadeColor changes;
        /// only its alpha follows fadeAlpha, while the GUI tint's RGB is kept. GUI.depth draws
        /// lower values on top, so -1000 covers other OnGUI drawing.
        /// </summary>
        private void OnGUI()
        {
            if (tex == null)
            {
                tex = new Texture2D(1, 1);
            }
            if (tex.GetPixel(0, 0) != fadeColor)
            {
                tex.SetPixel(0, 0, fadeColor);
                tex.Apply();
            }
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, fadeAlpha);
            GUI.depth = drawDepth;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tex);
        }

        /// <summary>
        /// Runs on every scene load and fades out with the stored fadeTime and fadeColor, which
        /// uncovers the new scene after loadScene.
        /// </summary>
        protected virtual void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            FadeOut();
        }

        /// <summary>
        /// OnEnable subscribe to the sceneLoaded event
        /// </summary>
        protected virtual void OnEnable()
        {
            // Tell our 'OnLevelFinishedLoading' function to start listening for a scene change as soon as this script is enabled.
            SceneManager.sceneLoaded += Instance.OnLevelFinishedLoading;
        }

        /// <summary>
        /// OnDisable unsubscribe from the sceneLoaded event
        /// </summary>
        protected virtual void OnDisable()
        {
            // Tell our 'OnLevelFinishedLoading' function to stop listening for a scene change as soon as this script is disabled.
            // Remember to always have an unsubscription for every delegate you subscribe to!
            SceneManager.sceneLoaded -= Instance.OnLevelFinishedLoading;
        }
    }
}
