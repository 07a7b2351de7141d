// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement) and the namespaces UnityEngine.Networking / UnityEngine.SocialPlatforms.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int index;
        public int buildIndex { get { return index; } }
        public string name { get { return index >= 0 ? SceneManager.build[index] : ""; } }
    }

    // Build order 0 Loading, 1 PlayOption, 2 Main, 3 Game. A load takes effect at the end of the current frame
    // (or at the start of the next one when asked between frames): unkept objects are destroyed, then sceneLoaded is raised.
    public static class SceneManager
    {
        internal static readonly string[] build = { "Loading", "PlayOption", "Main", "Game" };
        static int active = -1;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { index = active }; }

        public static void LoadScene(string sceneName) { LoadScene(Array.IndexOf(build, sceneName), sceneName); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, "#" + sceneBuildIndex); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(sceneBuildIndex); }

        static void LoadScene(int index, string what)
        {
            if (index < 0 || index >= build.Length) { Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings."); return; }
            Engine.pendingScene = index;
        }

        internal static void SetActive(int index)
        {
            active = index;
            Scene s = GetActiveScene();
            foreach (Delegate d in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try { ((UnityAction<Scene, LoadSceneMode>)d)(s, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset() { active = -1; sceneLoaded = null; }
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceAnchor { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceAnchor { }
}
