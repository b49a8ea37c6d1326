// Stand-in for the Unity engine's SceneManager: scenes are not written, so it keeps the scene
// asked for, for a run to read.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static int RequestedScene { get; private set; } = -1;

        public static void LoadScene(int sceneBuildIndex)
        {
            RequestedScene = sceneBuildIndex;
            Debug.Log("[SceneManager] LoadScene " + sceneBuildIndex);
        }
    }
}
