/*
 * Stand-in for the Unity engine's runtime services, not Unity's code: time, input set by the host,
 * the application, PlayerPrefs kept in a file, Resources read from Assets/Resources, and the
 * rendering and sound types, which keep their values and draw or play nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double fixedTimeD;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)timeD;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeD = fixedTimeD = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Axes and buttons as the host sets them (Host.SetAxis, SetButton, SetMouseButton); an axis
    /// never set reads 0.
    /// </summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> upFrame = new Dictionary<string, int>();

        internal static void SetHeld(string name, bool down)
        {
            if (down && held.Add(name))
            {
                downFrame[name] = Time.frameCount + 1;
            }
            else if (!down && held.Remove(name))
            {
                upFrame[name] = Time.frameCount + 1;
            }
        }

        internal static void Reset()
        {
            axes.Clear();
            held.Clear();
            downFrame.Clear();
            upFrame.Clear();
        }

        public static bool anyKey => held.Count > 0;

        /// <summary>
        /// Unity throws an ArgumentException for an axis or button not defined in its input
        /// settings, while here any name is accepted.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && downFrame[buttonName] == Time.frameCount;
        public static bool GetMouseButtonDown(int button) => GetButtonDown("mouse " + button);

        public static bool GetMouseButtonUp(int button)
        {
            return !held.Contains("mouse " + button) && upFrame.TryGetValue("mouse " + button, out int frame) && frame == Time.frameCount;
        }
    }

    public static class Application
    {
        private static string persistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");

        /// <summary>
        /// "Assets" under the current directory, as in a Unity project.
        /// </summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        /// <summary>
        /// A folder the stand-in creates; the setter is host-only.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        public static void Quit()
        {
            // Only raises the host's flag, whereas Unity's Quit ends the player.
            Host.QuitRequested = true;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json under persistentDataPath, written at every change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string file;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || file != path)
                {
                    file = path;
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reset()
        {
            values = null;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// Prefabs the host registers (Host.RegisterPrefab) and files under Application.dataPath/Resources:
    /// .xml and .txt as TextAsset, images as Texture2D, .mat as Material, named by file name.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

        internal static void Reset()
        {
            prefabs.Clear();
            art.Clear();
        }

        private static string Root => Path.Combine(Application.dataPath, "Resources");

        public static Object Load(string path)
        {
            path = path.Trim('/');
            if (prefabs.TryGetValue(path, out GameObject prefab))
            {
                return prefab;
            }
            string folder = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta"))
                : null;
            return file == null ? null : LoadFile(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Trim('/');
            string folder = Path.Combine(Root, path);
            IEnumerable<Object> files = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(LoadFile)
                : Enumerable.Empty<Object>();
            return prefabs.Where(p => p.Key.StartsWith(path + "/")).OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => (Object)p.Value).Concat(files).OfType<T>().ToArray();
        }

        private static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml":
                case ".txt":
                    // Only these extensions load. Unity also imports other text files such as
                    // .json and .bytes as TextAsset, and other image formats as textures, where
                    // this stub returns null.
                    return new TextAsset(File.ReadAllText(file)) { name = name };
                case ".png":
                case ".jpg":
                    return Art(file, () => new Texture2D(1, 1) { name = name });
                case ".mat":
                    return Art(file, () => new Material { name = name });
                default:
                    return null;
            }
        }

        private static Object Art(string file, Func<Object> make)
        {
            if (!art.TryGetValue(file, out Object asset))
            {
                asset = art[file] = make();
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored, whereas Unity's texture keeps them as its width and
        /// height.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 value) ? value : Vector4.zero;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class Shader : Object
    {
        internal static readonly HashSet<string> keywords = new HashSet<string>();

        public static void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public static bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];

        /// <summary>
        /// Copied on get and on set, as Unity's are.
        /// </summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalArray.Clone(); }
            set { normalArray = (Vector3[])value.Clone(); }
        }
    }

    public class Renderer : Component
    {
        public Material material;

        public Material sharedMaterial
        {
            // material and sharedMaterial are one field here. Unity's material getter gives the
            // renderer its own copy of the shared material.
            get { return material; }
            set { material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];
        public float startWidth;
        public float endWidth;

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            points[index] = position;
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.behaviours.OfType<Camera>().FirstOrDefault(c => !c.destroyed && Engine.Live(c.owner) && c.isActiveAndEnabled && c.tag == "MainCamera");
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Host-only: the clips PlayOneShot was given.
        /// </summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, since nothing plays. Unity clears it when the clip
            // ends.
            isPlaying = isActiveAndEnabled;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            OneShots.Add(clip);
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Host.GizmoLines.Add((from, to));
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            Host.GizmoSpheres.Add((center, radius));
        }
    }

    public static class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end)
        {
            Host.DebugLines.Add((start, end));
        }
    }
}
