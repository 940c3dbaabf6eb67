/*
 * Stand-in for Unity's UnityEngine.SceneManagement: LoadScene destroys every object but the
 * DontDestroyOnLoad ones at the end of the frame, makes the scene active, lets the host build its
 * objects (Engine.SceneBuilders) and raises sceneLoaded. Scenes themselves are not written.
 */
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        internal static void Activate(string name) { active = new Scene { name = name }; }
        internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(active, LoadSceneMode.Single); }
        internal static void Reset(string name) { sceneLoaded = null; Activate(name); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
