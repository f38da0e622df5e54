// Stand-in for the Unity engine's object model and player loop (no renderer): objects, components,
// lifecycle messages, coroutines, prefabs and scenes. What a player would see is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As Unity: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only a GameObject original works here, since a component fails the cast. Unity clones
        /// the component's whole object and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)(Object)Host.Clone((GameObject)(Object)original, parent);
        }

        public static void Destroy(Object obj) { Host.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj) { Host.Destroy(obj); }

        public static Object FindObjectOfType(Type type)
        {
            return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }

        public static void DontDestroyOnLoad(Object obj) { ((obj as Component)?.gameObject ?? (GameObject)obj).keep = true; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, keep;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return active; } }

        internal bool IsAsset { get { return transform.parent == null ? asset : transform.parent.gameObject.IsAsset; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!Host.building && !IsAsset) Console.WriteLine("[UI] " + name + (value ? " shown" : " hidden"));
            if (value) Host.Wake(this);
            else if (was) Host.Sleep(this);
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Host.Wake(this);
            return c;
        }

        public static GameObject Find(string name)
        {
            // Compares whole names only, while Unity also accepts a slash path such as
            // Canvas/MainMenu.
            return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SendMessage(string methodName)
        {
            // A message that no script answers is dropped silently, while Unity's default
            // RequireReceiver option logs an error.
            foreach (Component c in components.ToArray()) Host.Call(c, methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray()) Host.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledNow, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this, frame = Host.frame };
            co.stack.Push(routine);
            if (!Host.Advance(co)) Host.coroutines.Add(co);
            return co;
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal int frame;
        internal object waitingFor;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }

        public Vector3 localScale = Vector3.one;
        public Vector3 localPosition;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            Host.Wake(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    /// The host's player loop: what the Unity player does between the scripts' calls.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> pendingStarts = new List<Component>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<string> sceneOrder = new List<string>();
        internal static int frame;
        internal static bool building;
        static string sceneToLoad;
        static AsyncOperation sceneOperation;

        // Cleared with the rest of the stand-ins' static state when the host starts again.
        internal static event Action Resetting;

        public static void AddScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        public static void AddPrefab(string path, GameObject root)
        {
            root.asset = true;
            root.active = true;
            prefabs[path] = root;
        }

        /// Native plug-ins answer between frames, as UnitySendMessage does.
        internal static void Post(Action answer) { posted.Add(answer); }

        internal static AsyncOperation QueueScene(string name)
        {
            sceneToLoad = name;
            return sceneOperation = new AsyncOperation();
        }

        internal static void Load(string name)
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.keep && !o.asset).ToArray()) Destroy(root);
            Console.WriteLine("[Scene] " + name + " loaded");
            building = true;
            try { scenes[name](); }
            finally { building = false; }
        }

        /// <summary>
        /// No Update, LateUpdate or FixedUpdate is ever sent. A frame here only starts scripts,
        /// advances coroutines, runs posted answers, loads a queued scene and destroys objects,
        /// while Unity calls Update on each enabled script every frame.
        /// </summary>
        public static void Step()
        {
            frame++;
            foreach (Component c in pendingStarts.ToArray())
            {
                pendingStarts.Remove(c);
                if (!c.started && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                // Any yield other than an unfinished WWW or AsyncOperation resumes on the next
                // frame. A WaitForSeconds therefore waits one frame here, unlike Unity, which
                // waits out its time.
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (co.frame < frame && !(co.waitingFor is WWW www && !www.isDone)
                    && !(co.waitingFor is AsyncOperation op && !op.isDone) && Advance(co)) coroutines.Remove(co);
            }
            foreach (Action answer in posted.ToArray())
            {
                posted.Remove(answer);
                Guard(answer);
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                Load(name);
                sceneOperation.isDone = true;
            }
            foreach (Object obj in destroyQueue.ToArray()) Destroy(obj);
            destroyQueue.Clear();
        }

        public static bool Idle
        {
            get { return pendingStarts.Count == 0 && coroutines.Count == 0 && posted.Count == 0 && sceneToLoad == null && destroyQueue.Count == 0; }
        }

        /// Runs frames until nothing is pending (network waits included, for at most half a minute).
        public static void RunUntilIdle()
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!Idle && DateTime.Now < end)
            {
                Step();
                if (coroutines.Count > 0 && coroutines.All(c => c.waitingFor is WWW)) Thread.Sleep(5);
            }
        }

        /// OnApplicationPause to every active script, as when the player leaves or returns to the app.
        public static void Pause(bool paused)
        {
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy).ToArray())
                foreach (Component c in o.components.ToArray()) Call(c, "OnApplicationPause", paused);
        }

        /// A fresh start of the player: every object goes, and so do the stand-ins' static states.
        public static void Reset()
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.asset).ToArray()) Destroy(root);
            pendingStarts.Clear();
            coroutines.Clear();
            posted.Clear();
            destroyQueue.Clear();
            sceneToLoad = null;
            Time.timeScale = 1f;
            Resetting?.Invoke();
        }

        internal static bool Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved = false;
                if (!Guard(() => moved = top.MoveNext())) return true;
                if (!moved) co.stack.Pop();
                else if (top.Current is IEnumerator nested) co.stack.Push(nested);
                else
                {
                    co.waitingFor = top.Current;
                    return false;
                }
            }
            return true;
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (!go.activeInHierarchy) return;
                if (!c.enabledNow && !c.destroyed)
                {
                    c.enabledNow = true;
                    Call(c, "OnEnable");
                }
                if (!go.activeInHierarchy) return;
                if (!c.started && !pendingStarts.Contains(c)) pendingStarts.Add(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.Where(c => c.enabledNow).ToArray())
            {
                c.enabledNow = false;
                Call(c, "OnDisable");
            }
            foreach (Transform child in go.transform.children.Where(t => t.gameObject.active).ToArray()) Sleep(child.gameObject);
        }

        /// <summary>
        /// No OnDestroy is sent, and a component destroyed on its own gets no OnDisable. Unity
        /// sends both to the scripts of an object that had been active.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null)
            {
                if (obj is Component c && !c.destroyed) c.gameObject.components.Remove(c);
                if (!ReferenceEquals(obj, null)) obj.destroyed = true;
                return;
            }
            if (go.activeInHierarchy) Sleep(go);
            go.transform.parent?.children.Remove(go.transform);
            Forget(go);
        }

        static void Forget(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) Forget(child.gameObject);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            // Transforms are left out, so a copy's positions, scale and sizeDelta start at their
            // defaults, whereas Unity copies them. Public fields marked NonSerialized are copied
            // as well, which Unity's serializer skips.
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            }
            copy.transform.SetParent(parent);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, where Unity appends "(Clone)" to the copied
            // root's name.
            GameObject copy = new GameObject(original.name) { active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Other values, including [Serializable] class instances, stay shared with the
            // original, while Unity's Instantiate gives the copy its own.
            return value;
        }

        /// Calls a script's message by name, as Unity does; an exception is logged and the loop goes on.
        internal static void Call(Component target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length
                        && x.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
                if (m != null)
                {
                    // A returned IEnumerator is dropped, so an IEnumerator Start does nothing
                    // here, while Unity runs it as a coroutine.
                    Guard(() => m.Invoke(target, args));
                    return;
                }
            }
        }

        internal static bool Guard(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException ? e.InnerException : e;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
                return false;
            }
        }
    }
}
