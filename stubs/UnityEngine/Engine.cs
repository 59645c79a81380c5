/*
 * Stand-in for the Unity engine's player loop, not Unity's code: the lifecycle messages (Awake,
 * OnEnable, Start, Update, FixedUpdate, OnDisable), coroutines, Instantiate's deep copy, Destroy at
 * the end of the frame, scene loads and the host's part (class Host, host-only: frames, scenes,
 * prefabs, input and what was recorded).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<BoxCollider> boxes = new List<BoxCollider>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int building;
        internal static SceneEntry activeScene = new SceneEntry(-1, "", null);
        internal static SceneEntry pendingScene;
        internal static readonly List<SceneEntry> scenes = new List<SceneEntry>();

        internal sealed class SceneEntry
        {
            internal readonly int index;
            internal readonly string name;
            internal readonly Action build;

            internal SceneEntry(int index, string name, Action build)
            {
                this.index = index;
                this.name = name;
                this.build = build;
            }
        }

        internal static void Created(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static void Attached(Component component)
        {
            if (component is Behaviour behaviour)
            {
                behaviours.Add(behaviour);
            }
            if (component is BoxCollider box)
            {
                boxes.Add(box);
            }
        }

        internal static bool Live(GameObject gameObject)
        {
            return !gameObject.isAsset && !gameObject.destroyed;
        }

        /// <summary>
        /// Brings one object's behaviours in line with its state: Awake once when first active,
        /// OnEnable and OnDisable as enabled and active change.
        /// </summary>
        internal static void Sync(GameObject gameObject)
        {
            if (building > 0 || !Live(gameObject))
            {
                return;
            }
            foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToArray())
            {
                if (behaviour.destroyed)
                {
                    continue;
                }
                if (gameObject.activeInHierarchy && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                if (gameObject.activeInHierarchy && behaviour.on && behaviour.awoken && !behaviour.enableSent)
                {
                    behaviour.enableSent = true;
                    Send(behaviour, "OnEnable");
                }
                else if ((!gameObject.activeInHierarchy || !behaviour.on) && behaviour.enableSent)
                {
                    behaviour.enableSent = false;
                    Send(behaviour, "OnDisable");
                }
            }
            if (!gameObject.activeInHierarchy)
            {
                coroutines.RemoveAll(c => c.owner.gameObject == gameObject);
            }
        }

        internal static void SyncTree(GameObject gameObject)
        {
            Sync(gameObject);
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                SyncTree(child.gameObject);
            }
        }

        internal static void Send(Component target, string message, object argument = null)
        {
            int count = argument is null ? 0 : 1;
            if (!messages.TryGetValue((target.GetType(), message, count), out MethodInfo method))
            {
                for (Type type = target.GetType(); type != null && method is null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == count);
                }
                messages[(target.GetType(), message, count)] = method;
            }
            try
            {
                method?.Invoke(target, count == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException exception)
            {
                Report(exception.InnerException);
            }
        }

        internal static void Report(Exception exception)
        {
            Host.Errors.Add(exception);
            Console.Error.WriteLine(exception);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception exception)
            {
                Report(exception);
                more = false;
            }
            coroutines.Remove(coroutine);
            if (more)
            {
                coroutine.wait = coroutine.routine.Current;
                coroutine.frame = Time.frameCount;
                coroutine.resumeAt = Time.timeD + ((coroutine.wait as WaitForSeconds)?.seconds ?? 0f);
                coroutines.Add(coroutine);
            }
        }

        private static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutines.Contains(coroutine))
                {
                    continue;
                }
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if (ready(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        private static IEnumerable<Behaviour> Running()
        {
            return behaviours.Where(b => !b.destroyed && b.started && b.on && Live(b.owner) && b.owner.activeInHierarchy).ToArray();
        }

        private static void RunStarts()
        {
            while (true)
            {
                Behaviour[] pending = behaviours.Where(IsStartPending).ToArray();
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (Behaviour behaviour in pending.Where(IsStartPending))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        private static bool IsStartPending(Behaviour b)
        {
            return !b.destroyed && !b.started && b.awoken && b.on && Live(b.owner) && b.owner.activeInHierarchy;
        }

        /// <summary>
        /// Each frame runs the fixed steps and then Update, and never sends LateUpdate, which Unity
        /// sends after Update. The fixed loop also runs as many steps as the elapsed time needs,
        /// while Unity stops catching up once Time.maximumDeltaTime is reached.
        /// </summary>
        internal static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            float scaled = deltaTime * Time.timeScale;
            Time.timeD += scaled;
            Time.deltaTime = scaled;
            RunStarts();
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (Behaviour behaviour in Running())
                {
                    Send(behaviour, "FixedUpdate");
                }
                Physics.CheckTriggers();
                Resume(c => c.wait is WaitForFixedUpdate);
            }
            Time.deltaTime = scaled;
            RunStarts();
            foreach (Behaviour behaviour in Running())
            {
                Send(behaviour, "Update");
            }
            // Any yielded value other than WaitForSeconds or WaitForFixedUpdate resumes after the
            // next frame's Update. A yielded Coroutine here therefore does not wait for that
            // coroutine to finish, as it does in Unity.
            Resume(c => c.frame < Time.frameCount && !(c.wait is WaitForFixedUpdate) && Time.timeD >= c.resumeAt);
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            foreach (Object obj in doomed.ToArray())
            {
                DestroyNow(obj);
            }
            doomed.Clear();
            if (pendingScene != null)
            {
                SceneEntry scene = pendingScene;
                pendingScene = null;
                foreach (GameObject root in objects.Where(o => o.transform.parent is null && !o.keepOnLoad).ToArray())
                {
                    DestroyNow(root);
                }
                activeScene = scene;
                Build(scene.build);
            }
        }

        /// <summary>
        /// Runs the host's building code with lifecycle calls held back, then sends Awake and
        /// OnEnable to what is active.
        /// </summary>
        internal static void Build(Action build)
        {
            building++;
            try
            {
                build?.Invoke();
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                foreach (GameObject root in objects.Where(o => o.transform.parent is null).ToArray())
                {
                    SyncTree(root);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null) && !doomed.Contains(obj))
            {
                doomed.Add(obj);
            }
        }

        /// <summary>
        /// Destroying sends only OnDisable, with no OnDestroy, which Unity also sends to the
        /// scripts of a destroyed object that had been active and to a destroyed script.
        /// </summary>
        private static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.self = false;
                SyncTree(gameObject);
                MarkDestroyed(gameObject);
                gameObject.transform.Link(null);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour && behaviour.enableSent)
                {
                    behaviour.enableSent = false;
                    Send(behaviour, "OnDisable");
                }
                component.destroyed = true;
                component.owner.components.Remove(component);
                Forget(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
                Forget(component);
            }
        }

        private static void Forget(Component component)
        {
            behaviours.Remove(component as Behaviour);
            boxes.Remove(component as BoxCollider);
            coroutines.RemoveAll(c => c.owner == component);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            Transform root = gameObject.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.keepOnLoad = true;
        }

        internal static void MarkAsset(GameObject gameObject)
        {
            gameObject.isAsset = true;
            objects.Remove(gameObject);
            foreach (Component component in gameObject.components)
            {
                Forget(component);
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkAsset(child.gameObject);
            }
        }

        /// <summary>
        /// Deep copy of the whole hierarchy: tags, active and enabled flags and serialized fields
        /// are copied, references inside the copy point at the copy's counterparts.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            building++;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
                copy.transform.Link(parent);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                SyncTree(copy);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, self = source.self };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component twin = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(twin);
                map[component] = twin;
            }
            foreach (Transform child in source.transform.children.Where(c => !c.destroyed))
            {
                CloneTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// A field holding a plain class object is copied as the same reference, so the copy and
        /// the original share that object; Unity gives the copy its own instance of a
        /// [Serializable] class. A field of a type Unity does not serialize, such as a Dictionary,
        /// also ends up shared here, while in Unity the copy keeps what its constructor set.
        /// </summary>
        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Engine).Assembly;
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = type.Assembly == engine
                        || (field.IsPublic && (field.Attributes & FieldAttributes.NotSerialized) == 0)
                        || field.IsDefined(typeof(SerializeField), false);
                    if (serialized && !field.IsInitOnly)
                    {
                        field.SetValue(copy, Map(field.GetValue(source), map));
                    }
                }
            }
            if (source is Behaviour behaviour)
            {
                ((Behaviour)copy).on = behaviour.on;
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out Object twin) ? twin : obj;
                case AnimationCurve curve:
                    return new AnimationCurve(curve.keys);
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Map(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Map(item, map));
                    }
                    return listCopy;
                default:
                    return value;
            }
        }

        internal static void Reset()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            boxes.Clear();
            coroutines.Clear();
            doomed.Clear();
            scenes.Clear();
            building = 0;
            pendingScene = null;
            activeScene = new SceneEntry(-1, "", null);
        }
    }

    /// <summary>
    /// Host-only: what the engine's host does around the game's scripts. Tests and the start
    /// example build scenes, register prefabs, set input and advance frames through it.
    /// </summary>
    public static class Host
    {
        public static readonly List<Exception> Errors = new List<Exception>();
        public static readonly List<(Vector3 from, Vector3 to)> GizmoLines = new List<(Vector3, Vector3)>();
        public static readonly List<(Vector3 center, float radius)> GizmoSpheres = new List<(Vector3, float)>();
        public static readonly List<(Vector3 from, Vector3 to)> DebugLines = new List<(Vector3, Vector3)>();
        public static bool QuitRequested;

        /// <summary>
        /// Drops every object, scene, prefab, input and record, and starts time again at zero.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            Resources.Reset();
            Input.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            Shader.keywords.Clear();
            Physics.Reset();
            Errors.Clear();
            GizmoLines.Clear();
            GizmoSpheres.Clear();
            DebugLines.Clear();
            QuitRequested = false;
        }

        /// <summary>
        /// Adds a scene to the build list; build makes its content when it loads.
        /// </summary>
        public static void RegisterScene(int buildIndex, string name, Action build = null)
        {
            Engine.scenes.RemoveAll(s => s.index == buildIndex || s.name == name);
            Engine.scenes.Add(new Engine.SceneEntry(buildIndex, name, build));
        }

        /// <summary>
        /// Makes a prefab asset at a Resources path; it is in no scene and gets no lifecycle calls.
        /// </summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            Engine.building++;
            try
            {
                GameObject prefab = build();
                Engine.MarkAsset(prefab);
                Resources.prefabs[path] = prefab;
                return prefab;
            }
            finally
            {
                Engine.building--;
            }
        }

        /// <summary>
        /// Builds objects in the current scene, then sends them Awake and OnEnable.
        /// </summary>
        public static void Build(Action build)
        {
            Engine.Build(build);
        }

        /// <summary>
        /// Loads a scene at once, as the end of a frame would.
        /// </summary>
        public static void Load(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            Engine.EndOfFrame();
        }

        public static void Load(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            Engine.EndOfFrame();
        }

        public static void Frame(float deltaTime = 0.02f)
        {
            Engine.Frame(deltaTime);
        }

        public static void Frames(int count, float deltaTime = 0.02f)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame(deltaTime);
            }
        }

        public static void SetAxis(string name, float value)
        {
            Input.axes[name] = value;
        }

        public static void SetButton(string name, bool down)
        {
            Input.SetHeld(name, down);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Input.SetHeld("mouse " + button, down);
        }

        public static void Focus(InputField field, bool focused)
        {
            field.focused = focused;
        }
    }
}
