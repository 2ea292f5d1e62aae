/*
 * Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement): scenes are
 * registered by the host (Host.RegisterScene) under a name and build index; LoadScene swaps the
 * scene at the end of the frame, LoadSceneAsync once allowSceneActivation is set.
 */
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        static SceneManager()
        {
            Host.Resetting += () => sceneLoaded = null;
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = Host.SceneName(Host.ActiveScene), buildIndex = Host.ActiveScene };
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Host.RequestScene(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return new AsyncOperation(Host.SceneIndex(sceneName));
        }

        internal static void RaiseLoaded(int index)
        {
            if (sceneLoaded != null)
            {
                sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>A scene loading in the background: ready (progress 0.9) after a frame, activated at the end
    /// of the first frame in which allowSceneActivation is set; then isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly int m_Scene;
        bool m_Requested;

        internal AsyncOperation(int scene)
        {
            m_Scene = scene;
            allowSceneActivation = true;
            Host.AfterUpdate += Advance;
            Host.Resetting += () => Host.AfterUpdate -= Advance;
        }

        public bool allowSceneActivation { get; set; }
        public bool isDone { get; private set; }
        public float progress { get; private set; }

        void Advance()
        {
            if (m_Requested)
            {
                isDone = true;
                progress = 1f;
                Host.AfterUpdate -= Advance;
            }
            else if (progress < 0.9f)
            {
                progress = 0.9f;
            }
            else if (allowSceneActivation)
            {
                m_Requested = true;
                Host.RequestScene(m_Scene);
            }
        }
    }
}
