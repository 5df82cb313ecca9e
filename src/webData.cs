using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The client side of the website: checks that it answers, gets a one-time key for a signed
/// request, and reads values from its replies (one "name=value" a line).
/// </summary>
public class webData : MonoBehaviour
{
    public string website;
    public bool conn;
    public bool timeOut;
    public bool gotRandKey;
    public float timeOutSeconds = 15f;
    string randKey;

    IEnumerator request(WWW www)
    {
        float start = Time.realtimeSinceStartup;
        while (!www.isDone)
        {
            if (Time.realtimeSinceStartup - start > timeOutSeconds)
            {
                timeOut = true;
                yield break;
            }
            yield return null;
        }
    }

    public IEnumerator checkConnection()
    {
        conn = false;
        timeOut = false;
        WWW www = new WWW(website + "/actions.php?action=ping");
        IEnumerator r = request(www);
        while (r.MoveNext())
            yield return null;
        conn = !timeOut && string.IsNullOrEmpty(www.error);
        if (!conn && !timeOut)
            popMessage.show("No connection", popMessage.type.alert);
    }

    public IEnumerator getRandKey()
    {
        gotRandKey = false;
        WWW www = new WWW(website + "/actions.php?action=randkey");
        IEnumerator r = request(www);
        while (r.MoveNext())
            yield return null;
        if (timeOut || !string.IsNullOrEmpty(www.error))
            yield break;
        randKey = GET(www.text, "rand_key");
        gotRandKey = !string.IsNullOrEmpty(randKey);
    }

    /// <summary>
    /// Signs url with the one-time key and the user's key, so the site can tell the request is fresh.
    /// </summary>
    public string encData(string url, string key)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(randKey + (key ?? "")));
        StringBuilder sign = new StringBuilder();
        foreach (byte b in hash)
            sign.Append(b.ToString("x2"));
        return url + (url.Contains("?") ? "&" : "?") + "rand_key=" + randKey + "&sign=" + sign;
    }

    /// <summary>
    /// The value of name in a reply, or "" when the reply has none.
    /// </summary>
    public string GET(string text, string name)
    {
        foreach (string line in (text ?? "").Split('\n'))
        {
            int i = line.IndexOf('=');
            if (i > 0 && line.Substring(0, i).Trim() == name)
                return line.Substring(i + 1).Trim();
        }
        return "";
    }
}
