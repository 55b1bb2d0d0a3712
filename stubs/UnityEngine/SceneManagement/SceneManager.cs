// Stands in for the engine: scene loading (scenes are declared through EngineHost.DefineScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene s_Active = new Scene("");

        public static Scene GetActiveScene() => s_Active;

        /// <summary>Loads at the start of the next frame: root objects not kept by DontDestroyOnLoad go, the
        /// scene's declared root objects come.</summary>
        public static void LoadScene(string sceneName)
        {
            if (EngineHost.HasScene(sceneName)) EngineHost.s_PendingScene = sceneName;
            else Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        }
    }
}
