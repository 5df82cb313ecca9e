/*
 * Loads image files from two folders into the static lists matcapsLoaded and alphasLoaded as
 * textures, decoding one file per frame while a progress bar and label show the count. Start runs
 * the Load coroutine. Load first waits for Main.hasStorageAcess, then either stops at once if
 * Main.skipLoading is set or reads both folders in turn, matcaps first. done is false while
 * loading and becomes true on every exit path, so other code can poll it to know the lists are
 * final.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AssetsLoader : MonoBehaviour
{
    /// <summary>
    /// Reset to false in Start and set true when Load ends, whether it finished, was skipped or
    /// could not create a folder.
    /// </summary>
    public static bool done = false;
    /// <summary>
    /// Load replaces both lists with new ones before filling them, so a reference taken before
    /// loading keeps pointing to the old list.
    /// </summary>
    public static List<Texture2D> matcapsLoaded = new List<Texture2D>();
    public static List<Texture2D> alphasLoaded = new List<Texture2D>();
    public Text progressText;
    public RectTransform progBar;
    // Start is called before the first frame update
    void Start()
    {
        done = false;
        StartCoroutine(Load());
    }
    /// <summary>
    /// An empty string clears the label; any other text is shown after "Loading: ".
    /// </summary>
    void setProgress(string p)
    {
        if (p != "")
        {
            progressText.text = "Loading: " + p;
        }
        else
        {
            progressText.text = "";
        }
    }
    IEnumerator Load()
    {

        while (!Main.hasStorageAcess)
            yield return null;

        if (Main.skipLoading)
        {
            done = true;
            yield break;
        }

        string defaultPath = FileManager.getDefaultPath();
        // A saved path wins over the default; with no saved value the folder is the default path
        // followed by "Matcaps".
        string matcapsPath = PlayerPrefs.GetString("matcapsPath", defaultPath + "Matcaps");
        string alphasPath = PlayerPrefs.GetString("alphasPath", defaultPath + "Alphas");

        // If a missing folder cannot be created, loading ends with done set true, the lists left
        // as they were and the progress bar never shown.
        try
        {
            if (!Directory.Exists(matcapsPath))
            {
                try
                {
                    Directory.CreateDirectory(matcapsPath);
                }
                catch
                {
                    done = true;
                    yield break;
                }

            }
            if (!Directory.Exists(alphasPath))
            {
                try
                {
                    Directory.CreateDirectory(alphasPath);
                }
                catch
                {
                    done = true;
                    yield break;
                }

            }
        }
        catch
        {
            done = true;
            yield break;
        }
        matcapsLoaded = new List<Texture2D>();
        alphasLoaded = new List<Texture2D>();

        // Counts folders that held images, so the progress bar is switched on only once, by
        // whichever folder is first to have any.
        int exist = 0;

        if (Directory.Exists(matcapsPath))
        {
            string[] d = Directory.GetFiles(matcapsPath);



            List<string> files  = new List<string>();
            for (int i = 0; i < d.Length; i++)
            {
                // The match is case-sensitive, so a name ending in ".PNG" is left out.
                if (d[i].EndsWith(".png") || d[i].EndsWith(".jpg") || d[i].EndsWith(".jpeg"))
                {
                    files.Add(d[i]);
                }
            }

            if (files.Count > 0)
            {
                exist++;
                progBar.gameObject.SetActive(true);

                setProgress("Matcaps");
                // The pause keeps the folder name on screen briefly before the per-file counts
                // replace it.
                yield return new WaitForSeconds(.4f);
                for (int i = 0; i < files.Count; i++)
                {
                    try
                    {
                        byte[] imageBytes = File.ReadAllBytes(files[i]);
                        // The 2x2 size is only a start, because LoadImage resizes the texture to
                        // the decoded image. A file that fails to decode has its texture destroyed
                        // rather than kept.
                        Texture2D tex = new Texture2D(2, 2);
                        if (tex.LoadImage(imageBytes))
                        {
                            matcapsLoaded.Add(tex);
                            // The count uses the file's place in the list, so with 5 files where
                            // the 2nd fails, the label goes from 1/5 straight to 3/5.
                            setProgress("Matcaps " + (i + 1) + "/" + files.Count);
                        }
                        else
                            Destroy(tex);
                    }
                    catch { }

                    // Yielding after each file spreads decoding over frames so the label and bar
                    // can redraw.
                    yield return null;
                }
            }
        }
        setProgress("");
        yield return null;


        if (Directory.Exists(alphasPath))
        {
            string[] d = Directory.GetFiles(alphasPath);

            List<string> files = new List<string>();

            for (int i = 0; i < d.Length; i++)
            {
                if (d[i].EndsWith(".png") || d[i].EndsWith(".jpg") || d[i].EndsWith(".jpeg"))
                {
                    files.Add(d[i]);
                }
            }

            if (files.Count > 0)
            {
                if (exist == 0)
                {
                    progBar.gameObject.SetActive(true);
                }
                exist++;
                setProgress("Alphas");
                yield return new WaitForSeconds(.4f);
                for (int i = 0; i < files.Count; i++)
                {
                    try
                    {
                        byte[] imageBytes = File.ReadAllBytes(files[i]);
                        Texture2D tex = new Texture2D(2, 2);
                        if (tex.LoadImage(imageBytes))
                        {
                            alphasLoaded.Add(tex);
                            setProgress("Alphas " + (i + 1) + "/" + files.Count);
                        }
                        else
                            Destroy(tex);
                    }
                    catch { }
                    yield return null;
                }
            }
        }

        // Hidden whether or not either folder switched it on.
        progBar.gameObject.SetActive(false);

        done = true;
        yield return null;
    }
}
