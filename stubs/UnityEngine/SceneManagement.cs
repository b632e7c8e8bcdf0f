// Stand-in for the game engine's scene loading: the host registers a builder for each scene name.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of this frame every scene object goes and the named scene is built; an unknown name gives an empty scene.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
