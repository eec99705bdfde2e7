// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered builders.
// Loads and unloads take effect at the end of the frame; sceneCount counts a scene from its load.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static int sceneCount
        {
            get { return Engine.scenes.Count; }
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneBuildIndex, mode == LoadSceneMode.Additive);
        }

        public static void UnloadSceneAsync(int sceneBuildIndex)
        {
            Engine.UnloadScene(sceneBuildIndex);
        }
    }
}
