using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the child structures that code reads by index or path, from a short outline:
/// "Name:Comp+Comp{Child;Child}" (no components gives a plain object; ! makes it inactive).
/// </summary>
public static class UI
{
    static readonly Type[] anchors = { typeof(GameObject), typeof(UnityEngine.UI.Text), typeof(UnityEngine.EventSystems.EventTrigger), typeof(Manager) };

    public static Type TypeNamed(string name)
    {
        foreach (Type a in anchors)
        {
            Type t = a.Assembly.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            if (t != null)
                return t;
        }
        throw new ArgumentException("no component " + name);
    }

    /// <summary>Builds the outline under parent and returns the first object it names.</summary>
    public static GameObject Build(Transform parent, string outline)
    {
        int i = 0;
        List<GameObject> made = Parse(parent, outline, ref i);
        return made[0];
    }

    static List<GameObject> Parse(Transform parent, string s, ref int i)
    {
        List<GameObject> list = new List<GameObject>();
        while (i < s.Length && s[i] != '}')
        {
            int start = i;
            while (i < s.Length && s[i] != '{' && s[i] != ';' && s[i] != '}')
                i++;
            string head = s.Substring(start, i - start).Trim();
            bool inactive = head.StartsWith("!");
            string[] parts = head.TrimStart('!').Split(':');
            GameObject g = new GameObject(parts[0], typeof(RectTransform));
            if (parent != null)
                g.transform.SetParent(parent, false);
            if (parts.Length > 1)
                foreach (string c in parts[1].Split('+'))
                    g.AddComponent(TypeNamed(c.Trim()));
            if (i < s.Length && s[i] == '{')
            {
                i++;
                Parse(g.transform, s, ref i);
                i++;
            }
            if (inactive)
                g.SetActive(false);
            list.Add(g);
            if (i < s.Length && s[i] == ';')
                i++;
        }
        return list;
    }

    /// <summary>A component on the object at path under root.</summary>
    public static T At<T>(GameObject root, string path) where T : Component
    {
        Transform t = path == "" ? root.transform : root.transform.Find(path);
        if (t == null)
            throw new ArgumentException("no " + path + " under " + root.name);
        return t.GetComponent<T>();
    }
}
