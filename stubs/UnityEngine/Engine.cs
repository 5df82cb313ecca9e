// Stands in for the Unity player loop: object lifecycle, frames, coroutines, destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal bool done;
        internal double until;
        internal int frame;

        internal void Step()
        {
            frame = Time.frameCount;
            wait = null;
            try
            {
                if (!routine.MoveNext()) { Stop(); return; }
            }
            catch (Exception e) { Debug.LogException(e); Stop(); return; }
            wait = routine.Current;
            if (wait is WaitForSeconds s) until = Time.time + s.seconds - 1e-4;
            else if (wait is WaitForSecondsRealtime r) until = Time.realtimeSinceStartup + r.seconds - 1e-4;
            else if (wait is IEnumerator e && !(wait is CustomYieldInstruction)) wait = owner.StartCoroutine(e);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || frame >= Time.frameCount) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= until;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= until;
                case Coroutine c: return c.done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        internal void Stop() { done = true; Engine.coroutines.Remove(this); }
    }

    /// <summary>What the host drives: frames, scenes and the object registry.</summary>
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static List<Transform> roots = new List<Transform>();
        internal static HashSet<GameObject> keep = new HashSet<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<(Object, float)> delayedDestroy = new List<(Object, float)>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static HashSet<Behaviour> started = new HashSet<Behaviour>();
        static int deferring;
        static List<Component> pending = new List<Component>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Objects outside the world: prefabs that Resources hands out.</summary>
        internal static HashSet<Transform> stored = new HashSet<Transform>();
        /// <summary>Set by the host: the scenes, by build index, each a builder.</summary>
        public static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1;
        internal static int pendingScene = -1;
        internal static AsyncOperation pendingOperation;

        /// <summary>Empties the world, for a host that starts again in the same process.</summary>
        public static void Reset()
        {
            roots.Clear(); keep.Clear(); coroutines.Clear(); destroyQueue.Clear(); delayedDestroy.Clear(); invokes.Clear();
            awoken.Clear(); started.Clear(); pending.Clear(); stored.Clear(); scenes.Clear(); later.Clear();
            deferring = 0; activeScene = pendingScene = -1; pendingOperation = null;
            Input.Reset();
            Application.Reset();
        }

        /// <summary>Takes an object out of the world, as a prefab asset that code instantiates.</summary>
        public static void Store(GameObject g) { roots.Remove(g.transform); stored.Add(g.transform); }

        /// <summary>Loads the scene asked for at once, as the player does at start.</summary>
        public static void Boot(int scene) { pendingScene = scene; pendingOperation = null; LoadNow(); }

        /// <summary>The root objects of the world.</summary>
        public static List<GameObject> Roots() => roots.Where(InWorld).Select(t => t.gameObject).ToList();

        internal static bool InWorld(Transform root) => !stored.Contains(root);
        internal static void Walk(Transform t, Action<Transform> a) { a(t); foreach (Transform c in t.children.ToArray()) Walk(c, a); }
        internal static IEnumerable<GameObject> AllObjects()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (Transform r in roots.ToArray()) if (InWorld(r)) Walk(r, t => l.Add(t.gameObject));
            return l;
        }
        internal static string PathOf(Transform t) => t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && (args < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == args))
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name, args)] = m;
        }

        /// <summary>Calls a message such as Update on a behaviour; an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(Behaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>As the engine makes a component: its parameterless constructor, or none when it has none.</summary>
        internal static Component Create(Type type) => (Component)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (deferring > 0) { pending.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (b.destroyed || !awoken.Add(b)) return;
            Call(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "OnEnable");
        }

        /// <summary>Holds Awake back while a scene or a copy is put together, as Unity does.</summary>
        public static void Defer() => deferring++;
        public static void Release()
        {
            if (--deferring > 0) return;
            List<Component> l = pending.ToList();
            pending.Clear();
            foreach (Component c in l) if (c.gameObject.activeInHierarchy) Awaken((Behaviour)c);
        }

        static List<Behaviour> BehavioursOf(GameObject g, bool onlyActive)
        {
            List<Behaviour> l = new List<Behaviour>();
            void Visit(Transform t)
            {
                if (onlyActive && !t.gameObject.active) return;
                l.AddRange(t.gameObject.components.OfType<Behaviour>());
                foreach (Transform c in t.children.ToArray()) Visit(c);
            }
            Visit(g.transform);
            return l;
        }

        internal static void Activated(GameObject g)
        {
            if (g == null || !g.activeInHierarchy) return;
            foreach (Behaviour b in BehavioursOf(g, true))
            {
                if (!b.gameObject.activeInHierarchy || b.destroyed) continue;
                if (deferring > 0) { if (!pending.Contains(b) && !awoken.Contains(b)) pending.Add(b); continue; }
                if (!awoken.Contains(b)) Awaken(b);
                else if (b.enabled) Call(b, "OnEnable");
            }
        }

        internal static void Deactivating(GameObject g, bool wasActive)
        {
            if (!wasActive) return;
            foreach (Behaviour b in BehavioursOf(g, true))
            {
                if (awoken.Contains(b) && b.enabled) Call(b, "OnDisable");
                foreach (Coroutine c in coroutines.ToArray()) if (c.owner == b) c.Stop();
            }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (!was && now) Activated(g);
            else if (was && !now) Deactivating(g, true);
        }

        /// <summary>UI components live on a RectTransform, as Unity requires.</summary>
        internal static bool NeedsRect(Type t) => typeof(RectTransform).IsAssignableFrom(t) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) && t != typeof(EventSystems.EventSystem) || t == typeof(Canvas);

        internal static void MakeRect(GameObject g)
        {
            Transform old = g.transform;
            RectTransform r = new RectTransform { gameObject = g, _parent = old._parent, children = old.children };
            r.localPosition = old.localPosition; r.localRotation = old.localRotation; r.localScale = old.localScale;
            foreach (Transform c in r.children) c._parent = r;
            List<Transform> l = old._parent == null ? roots : old._parent.children;
            l[l.IndexOf(old)] = r;
            if (stored.Remove(old)) stored.Add(r);
            g.components[g.components.IndexOf(old)] = r;
            g.transform = r;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                Deactivating(g, g.activeInHierarchy);
                List<Transform> all = new List<Transform>();
                Walk(g.transform, t => all.Add(t));
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToArray())
                        if (c is Behaviour b && awoken.Contains(b)) Call(b, "OnDestroy");
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform); else roots.Remove(g.transform);
                stored.Remove(g.transform);
                keep.Remove(g);
                foreach (Transform t in all)
                {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components) Forget(c);
                }
            }
            else if (o is Transform) DestroyNow(((Component)o).gameObject);
            else if (o is Component c)
            {
                if (c is Behaviour b && awoken.Contains(b))
                {
                    if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else o.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Behaviour b) { awoken.Remove(b); started.Remove(b); }
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == c) co.Stop();
            invokes.RemoveAll(i => i.owner == c);
        }

        /// <summary>Unity's Instantiate: copies a GameObject with its children and components.</summary>
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot, bool wake = true)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.Copy();
            Dictionary<object, object> map = new Dictionary<object, object>();
            Defer();
            GameObject copy = CopyTree(source, null, map);
            copy.name += "(Clone)";
            foreach (KeyValuePair<object, object> p in map.ToList())
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (place) { copy.transform.position = pos; copy.transform.rotation = rot; }
            pending.RemoveAll(x => map.ContainsValue(x));
            Release();
            if (wake) Activated(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject g, Transform parent, Dictionary<object, object> map)
        {
            GameObject n = g.transform is RectTransform ? new GameObject(g.name, typeof(RectTransform)) : new GameObject(g.name);
            n.active = g.active; n.layer = g.layer; n.tag = g.tag;
            map[g] = n; map[g.transform] = n.transform;
            CopyFields(g.transform, n.transform, map);
            if (parent != null) { roots.Remove(n.transform); n.transform._parent = parent; parent.children.Add(n.transform); }
            foreach (Component c in g.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = Create(c.GetType());
                nc.gameObject = n;
                n.components.Add(nc);
                map[c] = nc;
                if (nc is Behaviour) pending.Add(nc);
            }
            foreach (Transform t in g.transform.children) CopyTree(t.gameObject, n.transform, map);
            return n;
        }

        static readonly string[] skip = { "_parent", "children", "destroyed", "<gameObject>k__BackingField", "_name" };
        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || skip.Contains(f.Name)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);
        }
        static bool SerializableType(Type t)
        {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
                || (t.IsDefined(typeof(SerializableAttribute)) && !t.IsGenericType && t.Assembly != typeof(int).Assembly);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v is Events.UnityEventBase e) return e.CopyPersistent(x => Remap(x, map));
            if (v is Array a)
            {
                Array n = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) n.Add(Remap(x, map));
                return n;
            }
            if (v.GetType().IsDefined(typeof(SerializableAttribute)) && v.GetType().Assembly != typeof(int).Assembly)
            {
                object n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> l = new List<Behaviour>();
            foreach (Transform r in roots.ToArray()) if (InWorld(r)) l.AddRange(BehavioursOf(r.gameObject, true));
            return l;
        }

        /// <summary>One frame: Start, Update, invokes, coroutines, LateUpdate, end of frame, destruction, scene loads.</summary>
        static List<Action> later = new List<Action>();
        /// <summary>Runs an action at the start of the next frame (what an outside SDK's callbacks do).</summary>
        public static void Later(Action a) => later.Add(a);

        /// <summary>
        /// This frame never calls FixedUpdate or OnGUI, which Unity calls on the behaviours it
        /// runs, so code that relies on those messages does nothing under this stub.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            List<Action> now = later.ToList();
            later.Clear();
            foreach (Action a in now) a();
            foreach (Behaviour b in LiveBehaviours())
                if (b is MonoBehaviour && b.isActiveAndEnabled && !b.destroyed && awoken.Contains(b) && started.Add(b)) Call(b, "Start");
            foreach (Behaviour b in LiveBehaviours())
                if (b.isActiveAndEnabled && !b.destroyed && started.Contains(b)) Call(b, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time + 1e-4f || i.owner.destroyed) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                try { m?.Invoke(i.owner, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(false)) c.Step();
            foreach (Behaviour b in LiveBehaviours())
                if (b.isActiveAndEnabled && !b.destroyed && started.Contains(b)) Call(b, "LateUpdate");
            // The render step: each enabled camera's behaviours hear OnPreRender and OnPostRender,
            // then every behaviour OnRenderObject.
            List<Behaviour> live = LiveBehaviours();
            // Nothing is drawn here, so OnPreRender and OnPostRender run back to back on each
            // behaviour, unlike Unity, which renders the camera's view between the two calls.
            foreach (Behaviour b in live)
                if (b.isActiveAndEnabled && started.Contains(b) && b.GetComponent<Camera>() is Camera cam && cam.enabled)
                { Call(b, "OnPreRender"); Call(b, "OnPostRender"); }
            foreach (Behaviour b in live)
                if (b.isActiveAndEnabled && started.Contains(b)) Call(b, "OnRenderObject");
            foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(true)) c.Step();
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            foreach ((Object o, float t) in delayedDestroy.ToArray())
                if (t <= Time.time + 1e-4f) { delayedDestroy.Remove((o, t)); destroyQueue.Add(o); }
            // Objects in destroyQueue are destroyed only here, after the render step and the
            // end-of-frame coroutines, unlike Unity, which destroys them after the Update loop but
            // before rendering, so an object queued during Update still takes part in OnPreRender,
            // OnRenderObject and WaitForEndOfFrame in this stub.
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene >= 0 && (pendingOperation == null || pendingOperation.allowSceneActivation)) LoadNow();
            Input.EndFrame();
        }

        static void LoadNow()
        {
            int index = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = -1;
            pendingOperation = null;
            foreach (Transform r in roots.ToArray()) if (InWorld(r) && !keep.Contains(r.gameObject)) DestroyNow(r.gameObject);
            activeScene = index;
            Defer();
            scenes[index].build();
            Release();
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }
    }
}
