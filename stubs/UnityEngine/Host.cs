// Part of the engine's plain stand-in: the host calls that drive frames, taps, clicks, prefabs and scenes (no engine counterpart).
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        // One frame: pending destroys, Start where not yet started, Update, destroys again, one-frame input cleared.
        public static void RunFrame(float deltaTime = 0.1f)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Object.FlushDestroys();
            var behaviours = Object.live.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled && !b.destroyed).ToArray();
            foreach (var b in behaviours)
            {
                if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            foreach (var b in behaviours)
            {
                if (!b.destroyed && b.isActiveAndEnabled)
                {
                    b.Send("Update");
                }
            }
            Object.FlushDestroys();
            Input.pressed = false;
        }

        // Presses mouse button 0 at the screen point for one frame and runs that frame.
        public static void Tap(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.pressed = true;
            RunFrame();
        }

        public static bool Click(Button button)
        {
            if (button == null || !button.isActiveAndEnabled || !button.interactable)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        // A root that is no part of the scene: never active in hierarchy, so nothing under it gets messages.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        public static void LoadScene() => SceneManager.RaiseLoaded(new Scene(), LoadSceneMode.Single);

        // Destroys every scene root not kept by DontDestroyOnLoad, at once, and resets the time scale.
        public static void NewScene()
        {
            foreach (var go in Object.live.OfType<GameObject>().ToArray())
            {
                if (!go.destroyed && go.parent is null && !go.isPrefab && !go.keepOnLoad)
                {
                    Object.Destroy(go);
                }
            }
            Object.FlushDestroys();
            Time.timeScale = 1f;
        }
    }
}
