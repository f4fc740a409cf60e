// The host's frame loop of the Unity stand-in: the scene's objects, Awake/Start/Update calls,
// coroutines, invokes, fixed steps, end-of-frame destruction and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static float fixedAccumulator;

        /// <summary>Builds the scene of a level; set by the program that hosts the scripts.</summary>
        public static Action<int> loadLevel;
        internal static int levelToLoad = -1;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quit;
        /// <summary>Exceptions thrown by the scripts, counted as Unity logs them and goes on.</summary>
        public static int exceptions;

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float at;
            public float repeat;
        }

        internal static void Register(GameObject go) { roots.Add(go); }

        /// <summary>Makes a prefab: an asset object outside the scene, never updated or found.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            MakeAsset(go);
            return go;
        }

        internal static void MakeAsset(GameObject go)
        {
            roots.Remove(go);
            foreach (GameObject g in Hierarchy(go))
            {
                g.asset = true;
                foreach (Component c in g.components) if (c is Behaviour) behaviours.Remove((Behaviour)c);
            }
        }

        public static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject g in Hierarchy(root)) yield return g;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                foreach (GameObject root in roots.ToArray())
                {
                    if (!root.activeInHierarchy) continue;
                    if (root.name == path) return root;
                    if (name.StartsWith("/") || path.StartsWith(root.name + "/"))
                    {
                        if (!path.StartsWith(root.name + "/")) continue;
                        Transform t = root.transform.Find(path.Substring(root.name.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                        continue;
                    }
                }
                string[] parts = path.Split('/');
                foreach (GameObject g in Objects())
                {
                    if (g.name != parts[0] || !g.activeInHierarchy) continue;
                    Transform t = g.transform.Find(path.Substring(parts[0].Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject g in Objects())
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            var b = c as Behaviour;
            if (b == null || c.gameObject.asset) return;
            behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) Awake(b);
        }

        internal static void Wake(GameObject root)
        {
            foreach (GameObject g in Hierarchy(root))
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour) behaviours.Add((Behaviour)c);
            foreach (GameObject g in Hierarchy(root))
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour) Awake((Behaviour)c);
        }

        static void Awake(Behaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake", null);
            if (b.m_enabled && !b.destroyed) Call(b, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.asset) return;
            foreach (GameObject g in Hierarchy(go))
            {
                if (nowActive && !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null) continue;
                    if (nowActive)
                    {
                        if (!b.awoken) Awake(b);
                        else if (b.m_enabled) Call(b, "OnEnable", null);
                    }
                    else if (b.awoken)
                    {
                        if (b.m_enabled) Call(b, "OnDisable", null);
                        foreach (Coroutine co in coroutines) if (co.owner == (object)b) co.done = true;
                    }
                }
            }
        }

        static bool Live(Behaviour b) { return !b.destroyed && b.m_enabled && !b.gameObject.asset && b.gameObject.activeInHierarchy; }

        static MethodInfo Method(Type t, string name, bool withArg)
        {
            string key = t.FullName + ":" + name + ":" + withArg;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type bt = t; bt != null && m == null; bt = bt.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo mi in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0) none = mi;
                    else if (n == 1) one = mi;
                }
                m = withArg ? one ?? none : none ?? one;
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message method by name, with the argument if it takes one; starts it when it is a coroutine.</summary>
        internal static bool Call(Component c, string name, object arg)
        {
            MethodInfo m = Method(c.GetType(), name, arg != null);
            if (m == null) return false;
            object result = Invoke(c, m, arg);
            if (result is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
            return true;
        }

        internal static object Invoke(Component c, string name, object arg)
        {
            MethodInfo m = Method(c.GetType(), name, arg != null);
            return m == null ? null : Invoke(c, m, arg);
        }

        static object Invoke(Component c, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void ScheduleDestroy(Object obj, float at) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (GameObject g in Hierarchy(go))
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                foreach (GameObject g in Hierarchy(go)) g.destroyed = true;
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                else roots.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            var b = c as Behaviour;
            if (b != null && b.awoken)
            {
                if (b.m_enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
                Call(b, "OnDestroy", null);
            }
            c.destroyed = true;
            foreach (Coroutine co in coroutines) if (co.owner == (object)c) co.done = true;
        }

        /// <summary>Runs one frame of 1/60 s: fixed steps, Start, Update, coroutines, LateUpdate, then destruction and level loading.</summary>
        public static void Step()
        {
            // Every frame advances exactly 1/60 s, whatever real time has passed. Unity's
            // unscaledDeltaTime and realtimeSinceStartup follow the measured frame length.
            const float frame = 1f / 60f;
            Time.unscaledDeltaTime = frame;
            Time.realtimeSinceStartup += frame;
            Time.frameCount++;
            float dt = frame * Time.timeScale;
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // Only started behaviours get FixedUpdate, and Start runs after the fixed steps. A
                // behaviour therefore misses every fixed step of the frame in which it starts.
                // Unity calls Start before that frame's FixedUpdate.
                foreach (Behaviour b in behaviours.ToArray())
                    if (b.started && Live(b)) Call(b, "FixedUpdate", null);
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            Time.time += dt;

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started || !Live(b)) continue;
                    b.started = true;
                    any = true;
                    Call(b, "Start", null);
                }
                if (!any) break;
            }
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && Live(b)) Call(b, "Update", null);
            foreach (Invocation inv in invokes.ToArray())
            {
                if (Time.time < inv.at) continue;
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (inv.repeat >= 0f) inv.at += Mathf.Max(inv.repeat, 0.0001f);
                else invokes.Remove(inv);
                Call(inv.target, inv.method, null);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) continue;
                if (c.Ready) c.Advance();
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && Live(b)) Call(b, "LateUpdate", null);

            foreach (var pair in pendingDestroy.ToArray())
            {
                if (pair.Value > Time.time) continue;
                pendingDestroy.Remove(pair);
                DestroyNow(pair.Key);
            }
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
            if (levelToLoad >= 0) LoadPendingLevel();
        }

        static void LoadPendingLevel()
        {
            int level = levelToLoad;
            levelToLoad = -1;
            foreach (GameObject root in roots.ToArray())
                if (!root.keepOnLoad) DestroyNow(root);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
            invokes.RemoveAll(i => i.target.destroyed);
            pendingDestroy.Clear();
            Application.loadedLevel = level;
            if (loadLevel != null) loadLevel(level);
        }

        /// <summary>Empties the scene and resets the clock (a fresh start of the program).</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            Physics.Reset();
            Time.Reset();
            Input.Reset();
            levelToLoad = -1;
            quit = false;
            exceptions = 0;
            fixedAccumulator = 0f;
        }
    }
}
