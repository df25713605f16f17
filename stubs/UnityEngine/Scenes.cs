// Stand-in of the Unity engine: scenes, made by the builders that the host registers with Player.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_active = new Scene { buildIndex = -1, name = "" };
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void SetActive(int index) { s_active = new Scene { buildIndex = index, name = Player.SceneName(index) }; }
        /// <summary>
        /// Always reports Single, since no load call here takes a LoadSceneMode.
        /// </summary>
        internal static void RaiseLoaded() { sceneLoaded?.Invoke(s_active, LoadSceneMode.Single); }

        public static Scene GetActiveScene() { return s_active; }
        public static void LoadScene(int sceneBuildIndex) { Player.LoadScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Player.LoadScene(Player.SceneIndex(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            sceneLoaded += Done;
            void Done(Scene s, LoadSceneMode m) { sceneLoaded -= Done; op.Complete(); }
            Player.LoadScene(sceneBuildIndex);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(Player.SceneIndex(sceneName)); }
    }
}
