using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

/// <summary>
/// What a scene file holds for the fields nobody set by hand: each still-empty serialized reference
/// gets the scene's one instance of its type, or a new child object named after the field that
/// carries that component; strings, arrays, lists and events get Unity's empty values, and art a
/// blank placeholder.
/// </summary>
public static class Wiring
{
    static readonly Assembly project = typeof(Manager).Assembly;

    /// <summary>The components that a component takes from its own object.</summary>
    public static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
    {
        { typeof(UnityEngine.UI.Button), new[] { typeof(UnityEngine.UI.Image) } },
        { typeof(myToggle), new[] { typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Image) } },
        { typeof(GetColorPicker), new[] { typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Image) } },
        { typeof(Mode), new[] { typeof(UnityEngine.UI.Button) } },
        { typeof(DragHeader), new[] { typeof(UnityEngine.UI.Image) } },
        { typeof(UIblink), new[] { typeof(UnityEngine.UI.Image) } },
        { typeof(alphaCast), new[] { typeof(UnityEngine.UI.Image) } },
        { typeof(Shape), new[] { typeof(UnityEngine.UI.RawImage) } },
    };

    /// <summary>The sizes of the arrays that code indexes, as "Type.field".</summary>
    public static readonly Dictionary<string, int> sizes = new Dictionary<string, int>();

    /// <summary>The components the scene placed as its own objects.</summary>
    public static readonly HashSet<Component> instances = new HashSet<Component>();

    /// <summary>For types the scene has several of: which one a field of that name gets.</summary>
    public static readonly Dictionary<Type, Func<string, Component>> choose = new Dictionary<Type, Func<string, Component>>();

    /// <summary>Fields the scene leaves empty, as "Type.field": code fills them while it runs.</summary>
    public static readonly HashSet<string> empty = new HashSet<string> { "ObjectsManager.currentSculpter",
        "events.ifThisIsDisabled", "events.disableIfEnabled", "events.disableWithMe", "OutEvent.disableWithMe", "OutEvent.enableWhenDisable", "DragHeader.headPointer", "GetColorPicker.myColorPicker" };

    /// <summary>What a widget's own prefab holds, built when the widget is made.</summary>
    public static readonly Dictionary<Type, Action<Component>> builders = new Dictionary<Type, Action<Component>>();

    /// <summary>Adds type with its companions and its built parts to g.</summary>
    public static Component Add(GameObject g, Type type)
    {
        Type[] with;
        if (companions.TryGetValue(type, out with))
            foreach (Type t in with)
                if (g.GetComponent(t) == null)
                    g.AddComponent(t);
        Component c = g.AddComponent(type);
        Action<Component> build;
        if (builders.TryGetValue(type, out build))
            build(c);
        return c;
    }

    public static void Wire(IEnumerable<GameObject> roots)
    {
        List<Component> all = new List<Component>();
        foreach (GameObject root in roots)
            all.AddRange(root.GetComponentsInChildren<Component>(true));
        // Only the scene's own objects (its managers, added by the scene itself) and these engine
        // types can be "the scene's one instance"; widgets in hand-made structures never are.
        Type[] shared = { typeof(Camera), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler), typeof(UnityEngine.EventSystems.EventSystem) };
        List<Component> singles = all.Where(c => instances.Contains(c) || shared.Contains(c.GetType())).ToList();
        Queue<Component> todo = new Queue<Component>(all.Where(c => c.GetType().Assembly == project));
        while (todo.Count > 0)
        {
            Component c = todo.Dequeue();
            for (Type t = c.GetType(); t != null && t.Assembly == project; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly || f.IsDefined(typeof(HideInInspector)) || empty.Contains(t.Name + "." + f.Name))
                        continue;
                    object v = f.GetValue(c);
                    int size;
                    if (v == null && f.FieldType.IsArray && sizes.TryGetValue(t.Name + "." + f.Name, out size))
                        f.SetValue(c, v = Array.CreateInstance(f.FieldType.GetElementType(), size));
                    if (v is Array array && array.Length > 0)
                    {
                        Type e = f.FieldType.GetElementType();
                        if (typeof(Component).IsAssignableFrom(e) || e == typeof(GameObject) || e == typeof(Material) || e == typeof(Sprite))
                            for (int i = 0; i < array.Length; i++)
                                if (array.GetValue(i) == null || (array.GetValue(i) is Object x && x == null))
                                    array.SetValue(Fill(e, f.Name + i, c, singles, todo), i);
                        continue;
                    }
                    if (v != null && !(v is Object o && o == null))
                        continue;
                    object filled = Fill(f.FieldType, f.Name, c, singles, todo);
                    if (filled != null)
                        f.SetValue(c, filled);
                }
        }
    }

    static object Fill(Type type, string name, Component owner, List<Component> singles, Queue<Component> todo)
    {
        if (type == typeof(string))
            return "";
        if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
            return Activator.CreateInstance(type);
        if (type.IsArray)
            return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            return Activator.CreateInstance(type);
        if (type == typeof(AnimationCurve))
            return AnimationCurve.Linear(0, 0, 1, 1);
        if (type == typeof(GameObject))
            return Child(owner, name).gameObject;
        if (type == typeof(Transform) || type == typeof(RectTransform))
            return Child(owner, name, type == typeof(RectTransform));
        Func<string, Component> pick;
        if (choose.TryGetValue(type, out pick))
            return pick(name);
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            Component[] found = singles.Where(x => type.IsInstanceOfType(x)).ToArray();
            if (found.Length == 1)
                return found[0];
            bool ui = typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) || companions.ContainsKey(type) || builders.ContainsKey(type);
            Component made = Add(Child(owner, name, ui).gameObject, type);
            if (type.Assembly == project)
                todo.Enqueue(made);
            return made;
        }
        if (type == typeof(Sprite))
            return Placeholders.Sprite(name);
        if (type == typeof(Texture2D) || type == typeof(Texture))
            return Placeholders.Texture(name);
        if (type == typeof(Material))
            return new Material(Shader.Find(name)) { name = name };
        if (type == typeof(Shader))
            return Shader.Find(name);
        if (type == typeof(TextAsset))
            return new TextAsset("") { name = name };
        if (type.Assembly == project && type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(type);
        return null;
    }

    /// <summary>A new child of owner's object, on the canvas' terms when owner is a UI object.</summary>
    public static Transform Child(Component owner, string name, bool rect = false)
    {
        GameObject g = rect || owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        g.transform.SetParent(owner.transform, false);
        return g.transform;
    }
}

/// <summary>Blank placeholder art.</summary>
public static class Placeholders
{
    public static Texture2D Texture(string name)
    {
        return new Texture2D(4, 4) { name = name };
    }

    public static Sprite Sprite(string name)
    {
        return UnityEngine.Sprite.Create(Texture(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }
}
