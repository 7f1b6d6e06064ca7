// Stand-in for the Unity engine's scene management: the members that src/ calls. A scene load is
// applied by PlayerLoop at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static int sceneCountInBuildSettings { get; internal set; }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.pendingScene = sceneBuildIndex;
    }
}
