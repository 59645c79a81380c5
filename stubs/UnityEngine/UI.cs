/*
 * Stand-in for Unity's UI (UnityEngine.UI) and scene manager (UnityEngine.SceneManagement), not
 * Unity's code: the widgets keep their values and draw nothing; there is no event system, so the
 * host calls a button's handler itself while the button is interactable.
 */
using System.Collections;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class CanvasRenderer
    {
        private float alpha = 1f;

        public float GetAlpha() => alpha;

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }
    }

    public class Graphic : UIBehaviour
    {
        public readonly CanvasRenderer canvasRenderer = new CanvasRenderer();

        /// <summary>
        /// Moves the alpha to the target over duration seconds, in scaled or unscaled time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            StartCoroutine(Fade(alpha, duration, ignoreTimeScale));
        }

        private IEnumerator Fade(float target, float duration, bool ignoreTimeScale)
        {
            float start = canvasRenderer.GetAlpha();
            for (float elapsed = 0f; elapsed < duration;)
            {
                yield return null;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(start, target, elapsed / duration));
            }
            canvasRenderer.SetAlpha(target);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public class InputField : Selectable
    {
        internal bool focused;
        public string text = "";

        /// <summary>
        /// Set by the host (Host.Focus).
        /// </summary>
        public bool isFocused => focused;
    }

    /// <summary>
    /// The value is kept inside minValue..maxValue whenever it or the range changes.
    /// </summary>
    public class Slider : Selectable
    {
        private float min;
        private float max = 1f;
        private float current;

        public float minValue
        {
            get { return min; }
            set { min = value; this.value = current; }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = current; }
        }

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, min, max); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    /// <summary>
    /// Loads happen at the end of the frame; the build list is what the host registered
    /// (Host.RegisterScene).
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Load(Engine.scenes.FirstOrDefault(s => s.index == sceneBuildIndex), sceneBuildIndex.ToString());
        }

        public static void LoadScene(string sceneName)
        {
            Load(Engine.scenes.FirstOrDefault(s => s.name == sceneName), sceneName);
        }

        private static void Load(Engine.SceneEntry scene, string asked)
        {
            if (scene == null)
            {
                Engine.Report(new System.ArgumentException("Scene '" + asked + "' is not in the build list"));
                return;
            }
            Engine.pendingScene = scene;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Engine.activeScene.index, name = Engine.activeScene.name };
        }
    }
}
