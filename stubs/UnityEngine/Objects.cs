// Stands in for the Unity engine's object model: Object, GameObject, Component, Transform, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model. Object equality treats a destroyed object as null. A
    /// GameObject owns a component list whose first entry is its Transform, and Transforms form a
    /// parent and child tree whose top-level members sit in Engine.roots. Destroying, cloning,
    /// activation, OnEnable/OnDisable calls and coroutines are all handed to the static Engine
    /// class, so these types mostly keep state and forward to it. World position, rotation and
    /// scale are worked out on every read by walking up the parent chain. The inspector attributes
    /// are empty markers that drop their arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }

    public enum Space { World, Self }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Object
    {
        string _name = "";
        internal bool destroyed;
        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";
        /// <summary>
        /// Returns the base hash code, which .NET does not promise to be unique, whereas Unity
        /// gives each live object a unique ID.
        /// </summary>
        public int GetInstanceID() => base.GetHashCode();

        public static void Destroy(Object o) { if (!IsNull(o)) Engine.destroyQueue.Add(o); }
        public static void Destroy(Object o, float t) { if (t <= 0) Destroy(o); else Engine.delayedDestroy.Add((o, Time.time + t)); }
        public static void DestroyImmediate(Object o) { if (!IsNull(o)) Engine.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (g != null) Engine.keep.Add(g.transform.root.gameObject);
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            T c = (T)Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity, false);
            Transform t = (c as GameObject)?.transform ?? (c as Component)?.transform;
            t?.SetParent(parent, worldPositionStays);
            Engine.Activated(t?.gameObject);
            return c;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, position, rotation);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Any(Engine.NeedsRect) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.roots.Add(transform);
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? Engine.InWorld(transform) : transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            if (!value) Engine.Deactivating(this, was);
            active = value;
            if (value && activeInHierarchy) Engine.Activated(this);
        }
        /// <summary>
        /// Compares strings only, so a tag that was never defined just gives false, unlike Unity,
        /// which throws for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public Component AddComponent(Type type)
        {
            if (Engine.NeedsRect(type) && !(transform is RectTransform)) Engine.MakeRect(this);
            if (type == typeof(RectTransform)) return transform;
            Component c = Engine.Create(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        /// <summary>This object's own components, then those of its children that are active themselves.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> r = new List<T>(GetComponents<T>());
            void Visit(Transform t)
            {
                foreach (Transform c in t.children)
                    if (includeInactive || c.gameObject.active) { r.AddRange(c.gameObject.GetComponents<T>()); Visit(c); }
            }
            Visit(transform);
            return r.ToArray();
        }
        /// <summary>
        /// Checks every object up the chain whether it is active or not, unlike Unity, where this
        /// overload returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.AllObjects())
                if (g.activeInHierarchy && (g.name == name || (name.Contains("/") && Engine.PathOf(g.transform).EndsWith("/" + name.TrimStart('/')))))
                    return g;
            return null;
        }
        /// <summary>
        /// A tag that was never defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), method, value != null ? 1 : -1);
                if (m == null) continue;
                found = true;
                m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) => gameObject.tag == t;
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string method) => gameObject.SendMessage(method);
        public void SendMessage(string method, object value) => gameObject.SendMessage(method, value);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy && Engine.awoken.Contains(this)) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string method) => StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), method, 0).Invoke(this, null));
        public Coroutine StartCoroutine(string method, object value) => StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), method, 1).Invoke(this, new[] { value }));
        public void StopCoroutine(Coroutine c) { if (c != null) c.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.routine == routine) c.Stop(); }
        public void StopCoroutine(string method) { foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this && c.routine.GetType().Name.Contains("<" + method + ">")) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this) c.Stop(); }
        public void Invoke(string method, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time });
        public void InvokeRepeating(string method, float time, float repeat) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time, repeat = repeat });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == method);
        public bool IsInvoking(string method) => Engine.invokes.Any(i => i.owner == this && i.method == method);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public bool hasChanged;

        public virtual Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(up, value) * rotation; } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(right, value) * rotation; } }
        public Matrix4x4 localToWorldMatrix => _parent == null ? Matrix4x4.TRS(localPosition, localRotation, localScale) : _parent.localToWorldMatrix * Matrix4x4.TRS(localPosition, localRotation, localScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 l = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? l : _parent.TransformPoint(l);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(localRotation) * (l - localPosition), localScale);
        }
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 l = localRotation * Vector3.Scale(localScale, v);
            return _parent == null ? l : _parent.TransformVector(l);
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 l = _parent == null ? v : _parent.InverseTransformVector(v);
            return Div(Quaternion.Inverse(localRotation) * l, localScale);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(euler);
            else rotation = Quaternion.Euler(euler) * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Vector3 target) => LookAt(target, Vector3.up);
        public void LookAt(Vector3 target, Vector3 up) { if (target != position) rotation = Quaternion.LookRotation(target - position, up); }
        public void LookAt(Transform target) => LookAt(target.position);
        public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(v) : v;
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) _parent.children.Remove(this); else Engine.roots.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            Engine.ActiveChanged(gameObject, was);
        }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public int GetSiblingIndex() => _parent == null ? Engine.roots.IndexOf(this) : _parent.children.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            List<Transform> l = _parent == null ? Engine.roots : _parent.children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(i, 0, l.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }
}
