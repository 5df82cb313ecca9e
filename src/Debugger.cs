/*
 * Collects keyed status messages in a static table through Log, where a repeated key overwrites
 * its message, and each LateUpdate rewrites textContent with every stored message, one per line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Debugger : MonoBehaviour {
    public static Hashtable logs;
    public Text textContent;
    public static void Log(string key, string message) {
        if (logs == null) { logs = new Hashtable(); } // if loggs is null, assign it with an empty hastable
        if (logs.ContainsKey(key)) { logs[key] = message; return; }
        logs.Add(key, message);
    }
    private void LateUpdate() {
        if (logs == null) { return; }
        textContent.text = "";
        string[] values = new string[logs.Values.Count];
        // Hashtable value order is unspecified.
        logs.Values.CopyTo(values, 0);
        for (int a = 0; a < values.Length; a++) {
            textContent.text += values[a] + "\n";
        }
    }
}
