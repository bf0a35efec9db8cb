// Part of the engine's plain stand-in: scene-loaded notification.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unity's Scene has members such as name and buildIndex; this stub has none.
    /// </summary>
    public struct Scene
    {
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
    }
}
