/*
 * Keeps integer settings in a static dictionary that lives across scene loads. Awake reads it from
 * a text file in persistent storage, and save writes it back. The file holds one "key value" line
 * per entry, split on a single space.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.IO;

public class LocalPrefs : MonoBehaviour
{
    static string prefsPath;
    void Awake()
    {
        DontDestroyOnLoad(this);
        prefsPath = Application.persistentDataPath + "/prefs.txt";
        string txt = ""; 
        // With no file yet, the empty text yields one empty line, which the length check skips.
        if (File.Exists(prefsPath))
        { 
            txt = File.ReadAllText(prefsPath);
        }
        string[] lines = txt.Split('\n');
        foreach(string line_ in lines)
        {
            string[] words = line_.Split(' ');
            // Only the first two words count, so anything after a second space is dropped. A key
            // that appears twice in the file makes Add throw.
            if (words.Length >= 2)
            {
                prefsDic.Add(words[0], words[1]);
            }
        }
       
    }
    static Dictionary<string, string> prefsDic = new Dictionary<string, string>();

    /// <summary>
    /// Changes stay in memory until save is called.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        if (prefsDic.ContainsKey(key))
            prefsDic[key] = value.ToString();
        else
            prefsDic.Add(key, value.ToString());
    }
    public static void save()
    {
        // In the editor nothing is written.
        if (Application.isEditor)
            return;
        string txt = "";

        int length = prefsDic.Count;
        string[] keys = new string[length];
        string[] values = new string[length];

        prefsDic.Keys.CopyTo(keys,0);
        prefsDic.Values.CopyTo(values, 0);
        for (int i = 0; i < length; i++)
        {
            txt = txt + keys[i] + " " + values[i] + "\n";
        }

        File.WriteAllText(prefsPath, txt);
    }


    public static int GetInt(string key, int default_=0)
    {
        if (prefsDic.ContainsKey(key))
        {
            int value;
            // A missing key and a value that is not an integer both return default_.
            if (int.TryParse(prefsDic[key], out value))
            {
                return value;
            }
            else
            {
                return default_;
            }

        }
        else
            return default_;
      
    }

    public static bool HasKey(string key)
    {
        return prefsDic.ContainsKey(key); 
    }
}
