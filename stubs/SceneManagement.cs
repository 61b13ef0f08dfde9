// Stand-in for UnityEngine.SceneManagement: no scenes are loaded; LoadScene only records the index as the active scene's.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => active.buildIndex = sceneBuildIndex;
    }
}
