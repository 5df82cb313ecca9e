using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part: settings, scenes, then frames.
/// </summary>
public static class Host
{
    static readonly string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");

    /// <summary>--data DIR, --web URL and --platform NAME; then loads scene 0.</summary>
    public static void Start(string data, string web = null, string platform = null)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        ResetStatics();
        Application.persistentDataPath = Path.Combine(Path.GetFullPath(data), "Android", "data", "app", "files");
        Directory.CreateDirectory(Application.persistentDataPath);
        if (web != null)
        {
            Scenes.website = web.TrimEnd('/');
            Environment.SetEnvironmentVariable("UNITY_HOSTS", "www.reddit.com=" + Scenes.website + (string.IsNullOrEmpty(hosts) ? "" : "," + hosts));
        }
        if (platform != null)
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
        // The Android plugin's side: the activity objects, storage permission that can be asked for,
        // and the pressure and type of each touch (set by the touch command).
        AndroidJavaObject.values = new Dictionary<string, object>
        {
            { "instance", new AndroidJavaObject("MainActivity") },
            { "currentActivity", new AndroidJavaObject("UnityPlayerActivity") },
            { "canRequest", true },
            { "touch_pressure", Enumerable.Repeat(1f, 20).ToArray() },
            { "touch_type", new int[20] },
        };
        Scenes.Register();
        Engine.Boot(0);
    }

    static List<(FieldInfo field, object value)> statics;

    /// <summary>
    /// The project's static fields as a new process has them, so that a host started again in the
    /// same process (as the tests do) starts clean: taken once, put back each time, with a new
    /// empty collection for each collection (all of them start empty).
    /// </summary>
    static void ResetStatics()
    {
        if (statics == null)
        {
            statics = new List<(FieldInfo, object)>();
            foreach (Type t in typeof(Manager).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters)
                    continue;
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        statics.Add((f, f.GetValue(null)));
            }
        }
        foreach ((FieldInfo f, object v) in statics)
            f.SetValue(null, v is ICollection && !(v is Array) ? Activator.CreateInstance(v.GetType()) : v);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && (i == 0 || !Application.isQuitting); i++)
        {
            Web.Settle();
            Engine.Frame();
        }
    }
}
