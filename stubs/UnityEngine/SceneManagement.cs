// Stand-in for the Unity engine's scene manager (not the real engine): the host builds each scene
// when sceneLoaded is raised.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // Destroys the root objects not kept with DontDestroyOnLoad, then raises sceneLoaded.
        public static void LoadScene(string sceneName)
        {
            foreach (var g in GameObject.all.ToArray())
                if (g.transform.parent is null && !g.dontDestroy)
                    Object.DestroyImmediate(g);
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            active = default;
        }
    }
}
