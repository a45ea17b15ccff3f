// A plain stand-in for the engine's scene manager, UI, Input System and TextMeshPro: only the members
// that src/ and the start call. Scenes are built by the host's builders, one a build index.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The host's scene builders, by build index.</summary>
        public static Action[] scenes = new Action[0];
        internal static int active;
        internal static int? queued;

        public static int sceneCountInBuildSettings => scenes.Length;
        public static Scene GetActiveScene() => new Scene { buildIndex = active };
        /// <summary>Queued: the load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => queued = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class Button : Behaviour { }
}

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        readonly object value;
        public InputValue(object value) => this.value = value;
        public T Get<T>() => (T)value;
        public bool isPressed => value is float f && f >= 0.5f;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
