// Stand-in for Unity: the player loop. It runs frames of a fixed 0.02 s (input, Start, the ML-Agents
// academy step, Update, Invokes and coroutines, deferred Destroy, scene loads), sends messages by
// reflection, copies objects for Instantiate and takes the host's input. Nothing of it is Unity's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Unity.MLAgents;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, List<GameObject>> byName = new Dictionary<string, List<GameObject>>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour behaviour, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly Queue<Action> input = new Queue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static GameObject hovered;
        internal static GameObject pointerTarget;
        internal static bool mouseDown;
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;

        public static int FrameCount { get; private set; }

        /// <summary>The name of the scene loaded last.</summary>
        public static string Scene { get; private set; }

        /// <summary>Where the host's reports go ("no active object named ...").</summary>
        public static Action<string> Report = Console.WriteLine;

        /// <summary>
        /// Clears every object, routine and clock, for a host or test that starts over.
        /// </summary>
        public static void Reset()
        {
            ClearScene();
            input.Clear();
            pointerTarget = null;
            Scene = null;
            FrameCount = 0;
            Time.Reset();
            Application.isQuitting = false;
            Debug.Clear();
        }

        /// <summary>Every scene object, routine, Invoke and pending load goes.</summary>
        static void ClearScene()
        {
            foreach (GameObject go in objects)
                MarkDestroyed(go);
            objects.Clear();
            byName.Clear();
            behaviours.Clear();
            toDestroy.Clear();
            routines.Clear();
            invokes.Clear();
            hovered = null;
            pendingScene = null;
            pendingAsync = null;
        }

        /// <summary>A GameObject outside the scene, for Instantiate to copy.</summary>
        public static GameObject NewPrefab(string name, GameObject parent = null)
        {
            GameObject go = new GameObject(name, false);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }

        // ---------------------------------------------------------------- lookups

        internal static void Rename(GameObject go, string oldName, string newName)
        {
            if (!go.inScene)
                return;
            if (oldName != null && byName.TryGetValue(oldName, out List<GameObject> list))
                list.Remove(go);
            if (!byName.TryGetValue(newName, out list))
                byName[newName] = list = new List<GameObject>();
            int i = list.Count;
            while (i > 0 && list[i - 1].id > go.id)
                i--;
            list.Insert(i, go);
        }

        internal static GameObject Find(string name)
        {
            if (name != null && byName.TryGetValue(name, out List<GameObject> list))
                foreach (GameObject go in list)
                    if (!go.destroyed && go.activeInHierarchy)
                        return go;
            return null;
        }

        internal static IEnumerable<Component> ComponentsOf(Type type)
        {
            foreach (GameObject go in objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (!c.destroyed && type.IsInstanceOfType(c))
                            yield return c;
        }

        // ---------------------------------------------------------------- components

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.owner = go;
            go.components.Add(c);
            Serialized.FillDefaults(c);
            Register(c);
            if (!building && go.inScene)
                Wake(c);
            return c;
        }

        static void Register(Component c)
        {
            if (c is MonoBehaviour b && c.owner.inScene)
                behaviours.Add(b);
        }

        static void Wake(Component c)
        {
            if (c is MonoBehaviour b && c.owner.activeInHierarchy)
                Enable(b);
        }

        /// <summary>Awake the first time, then OnEnable if the behaviour is enabled.</summary>
        static void Enable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledFlag)
                Send(b, "OnEnable");
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value)
                return;
            b.enabledFlag = value;
            if (b is MonoBehaviour m && b.owner.activeInHierarchy && b.owner.inScene && !building)
            {
                if (value)
                    Enable(m);
                else
                    Send(m, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeFlag == value)
                return;
            List<MonoBehaviour> affected = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in go.GetAll<MonoBehaviour>())
                if (b.owner.activeInHierarchy != value)
                    affected.Add(b);
            go.activeFlag = value;
            if (!go.inScene || building)
                return;
            foreach (MonoBehaviour b in affected)
            {
                if (b.owner.activeInHierarchy != value)
                    continue;
                if (value)
                    Enable(b);
                else
                {
                    // Coroutines stop with their object; Invokes go on.
                    StopCoroutines(b);
                    if (b.enabledFlag)
                        Send(b, "OnDisable");
                }
            }
        }

        static IEnumerable<T> GetAll<T>(this GameObject go)
        {
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed)
                    yield return t;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (T t in child.gameObject.GetAll<T>())
                    yield return t;
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message if the behaviour has it; an exception is printed, as Unity does.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null)
                return;
            Guard(() => m.Invoke(b, null));
        }

        internal static object Call(MonoBehaviour b, string method)
        {
            MethodInfo m = Method(b.GetType(), method);
            if (m == null)
                throw new MissingMethodException(b.GetType().Name, method);
            return m.Invoke(b, null);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                string where = e.StackTrace?.Split('\n')[0].Trim() ?? "";
                Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
            }
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (!b.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { behaviour = b, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more)
            {
                c.done = true;
                return;
            }
            object current = c.routine.Current;
            c.resumeFrame = FrameCount + 1;
            c.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in routines)
                if (c.behaviour == (object)b)
                    c.done = true;
        }

        internal static void Invoke(MonoBehaviour b, string method, float time)
        {
            invokes.Add((b, method, Time.time + time));
        }

        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return invokes.Exists(i => i.behaviour == (object)b && i.method == method);
        }

        // ---------------------------------------------------------------- Destroy and Instantiate

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed)
                toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour b in go.GetAll<MonoBehaviour>().ToArray())
                        if (b.enabledFlag)
                            Send(b, "OnDisable");
                go.transform.SetParent(null, false);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b.isActiveAndEnabled)
                    Send(b, "OnDisable");
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
            if (hovered == go)
                hovered = null;
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null)
                copy.transform.SetParent(parent, false);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from)
                    Serialized.Copy(from, (Component)pair.Value, map);
            foreach (Component c in copy.GetAll<Component>().ToArray())
                Wake(c);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.activeFlag = source.activeFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.owner = go;
                go.components.Add(n);
                Register(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>Loads a scene now: the old scene's objects, routines and Invokes go.</summary>
        public static void Load(string scene)
        {
            ClearScene();
            Scene = scene;
            building = true;
            try
            {
                SceneManager.builders[scene]();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                Wake(b);
        }

        // ---------------------------------------------------------------- the frame

        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameTime);
            mouseDown = false;
            pointerTarget = null;

            // 1. input
            while (input.Count > 0)
                input.Dequeue()();

            // 2. Start, until no behaviour is left unstarted
            while (true)
            {
                MonoBehaviour[] fresh = behaviours.Where(b => !b.started && b.isActiveAndEnabled).ToArray();
                if (fresh.Length == 0)
                    break;
                foreach (MonoBehaviour b in fresh)
                {
                    if (b.started || !b.isActiveAndEnabled)
                        continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }

            // 3. the academy step
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b is Agent agent && b.started && b.isActiveAndEnabled)
                    Guard(() => Academy.Step(agent));

            // 4. Update, then OnMouseOver on the hovered object
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled)
                    Send(b, "Update");
            if (hovered != null && !hovered.destroyed)
                foreach (MonoBehaviour b in Handlers<MonoBehaviour>(hovered).ToArray())
                    Send(b, "OnMouseOver");

            // 5. due Invokes, then coroutines
            foreach (var call in invokes.Where(i => i.due <= Time.time + 1e-6).OrderBy(i => i.due).ToArray())
            {
                invokes.Remove(call);
                if (!call.behaviour.destroyed)
                    Guard(() => Call(call.behaviour, call.method));
            }
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.resumeFrame > FrameCount || c.resumeAt > Time.time + 1e-6)
                    continue;
                if (c.behaviour.destroyed || !c.behaviour.owner.activeInHierarchy)
                    c.done = true;
                else
                    Step(c);
            }
            routines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => i.behaviour.destroyed);

            // 6. Destroy
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
            if (objects.Any(go => go.destroyed))
            {
                foreach (GameObject go in objects.Where(go => go.destroyed).ToArray())
                {
                    objects.Remove(go);
                    if (byName.TryGetValue(go.name, out List<GameObject> list))
                        list.Remove(go);
                }
                behaviours.RemoveAll(b => b.destroyed);
            }

            // 7. a scene load
            if (pendingAsync != null && pendingAsync.allowSceneActivation)
            {
                AsyncOperation op = pendingAsync;
                Load(op.scene);
                op.isDone = true;
            }
            else if (pendingScene != null)
                Load(pendingScene);
        }

        // ---------------------------------------------------------------- the host's input

        static GameObject Target(string name)
        {
            GameObject go = Find(name);
            if (go == null)
                Report("no active object named '" + name + "'");
            return go;
        }

        static IEnumerable<T> Handlers<T>(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    yield return t;
        }

        /// <summary>Clicks the active object of that name in the next frame, and runs that frame.</summary>
        public static void Click(string name)
        {
            input.Enqueue(() =>
            {
                GameObject go = Target(name);
                if (go == null)
                    return;
                mouseDown = true;
                pointerTarget = go;
                PointerEventData data = new PointerEventData(null);
                foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(go))
                    Guard(() => h.OnPointerDown(data));
                foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(go))
                    Guard(() => h.OnPointerUp(data));
                foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(go))
                    Guard(() => h.OnPointerClick(data));
                BoxCollider2D box = go.GetComponent<BoxCollider2D>();
                if (box != null && box.enabled)
                    foreach (MonoBehaviour b in Handlers<MonoBehaviour>(go))
                        Send(b, "OnMouseUpAsButton");
                Button button = go.GetComponent<Button>();
                if (button != null && button.interactable)
                    Guard(() => button.onClick.Invoke());
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null)
                    Guard(() => toggle.isOn = !toggle.isOn);
            });
            Frame();
        }

        /// <summary>Moves the pointer onto the active object of that name.</summary>
        public static void Hover(string name)
        {
            input.Enqueue(() =>
            {
                GameObject go = Target(name);
                if (go == null)
                    return;
                Exit();
                hovered = go;
                PointerEventData data = new PointerEventData(null);
                foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(go))
                    Guard(() => h.OnPointerEnter(data));
                foreach (MonoBehaviour b in Handlers<MonoBehaviour>(go))
                    Send(b, "OnMouseEnter");
            });
            Frame();
        }

        /// <summary>Moves the pointer off whatever it was over.</summary>
        public static void Leave()
        {
            input.Enqueue(Exit);
            Frame();
        }

        static void Exit()
        {
            GameObject go = hovered;
            hovered = null;
            if (go == null || go.destroyed)
                return;
            PointerEventData data = new PointerEventData(null);
            foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(go))
                Guard(() => h.OnPointerExit(data));
            foreach (MonoBehaviour b in Handlers<MonoBehaviour>(go))
                Send(b, "OnMouseExit");
        }

        /// <summary>Runs frames for that much unscaled time.</summary>
        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Application.isQuitting; i++)
                Frame();
        }

        /// <summary>Every active object with an enabled Text, in creation order, as "name: text".</summary>
        public static string Look()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled)
                    sb.Append(go.name).Append(": ").Append((text.text ?? "").Replace("\r\n", " | ").Replace("\n", " | ")).Append('\n');
            }
            return sb.ToString();
        }
    }
}
