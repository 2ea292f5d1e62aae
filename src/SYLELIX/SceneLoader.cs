/*
 * Load sets the overlay colour and asks SceneController to load SceneName with the configured fade
 * and delay, either on Start or when called.
 */
using UnityEngine;

namespace SYLELIX
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField]
        private bool LoadOnStart = false;

        [HideInInspector]
        public string SceneName;
        public float delay = 2.0f;
        public float fadeDuration = 0.3f;
        public Color fadeColor = Color.white;

        private void Start()
        {
            if (LoadOnStart) Load();
        }

        public void Load()
        {
            SceneController.SetColor(fadeColor);
            SceneController.LoadScene(SceneName, fadeDuration, delay);
        }
    }
}
