using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine's part: settings, scenes, then frames.
/// </summary>
public static class Host
{
    /// <summary>--data DIR, --web URL and --platform NAME; then loads scene 0.</summary>
    public static void Start(string data, string web = null, string platform = null)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetFullPath(data), "Android", "data", "app", "files");
        Directory.CreateDirectory(Application.persistentDataPath);
        if (web != null)
        {
            Scenes.website = web.TrimEnd('/');
            string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
            Environment.SetEnvironmentVariable("UNITY_HOSTS", (string.IsNullOrEmpty(hosts) ? "" : hosts + ",") + "www.reddit.com=" + Scenes.website);
        }
        if (platform != null)
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
        Scenes.Register();
        Engine.Boot(0);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Application.isQuitting; i++)
            Engine.Frame();
    }
}
