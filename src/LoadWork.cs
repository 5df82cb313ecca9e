/*
 * Fetches pages of posts from a remote JSON listing and shows each one as a panel in a scrolling
 * gallery, with its author, a formatted score and an image. Update watches drag gestures on the
 * content rectangle. Pulling past the top and releasing reloads from scratch, and a drag that
 * settles near the end appends the next page. loadNow is the one coroutine that does the work. The
 * parallel lists names, ids, urls, thumbs, flairs, scores and permalinks share one index with
 * panels, and CountIndex marks where the current page's entries start. The loading flag keeps a
 * second load from starting while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
/// <summary>
/// LoadWork
/// Loads posts from /r/SculptPlus/ when opening Client galary
/// </summary>
public class LoadWork : MonoBehaviour
{

    /// <summary>
    /// Rect of the scroll content; its anchored y and its height decide when more posts are needed.
    /// </summary>
    RectTransform contentHolderRect;

    /// <summary>
    /// Set while a drag pulls the content below -100, so that releasing it triggers a full reload.
    /// </summary>
    bool listen = false;
    /// <summary>
    /// Seconds since the last drag that was far from the end, counted up to 2.
    /// </summary>
    float t = 0;
    /// <summary>
    /// Content y recorded at that drag, compared after release to see whether the content moved on
    /// toward the end.
    /// </summary>
    float cPos;
    /// <summary>
    /// A drag happened that may need to append a page once the pointer is released.
    /// </summary>
    bool listenNew;

    /// <summary>
    /// Filled in loadNow; index i in each list refers to the same post and to panels[i].
    /// </summary>
    private List<string> names = new List<string>();
    private List<string> ids = new List<string>();
    private List<string> permalinks = new List<string>();
    private List<string> urls = new List<string>();
    private List<string> thumbs = new List<string>();
    private List<string> flairs = new List<string>();
    private List<float> scores = new List<float>();
    /// <summary>
    /// Index of the first post not yet turned into a panel. It grows by the number of posts added,
    /// so after each load it equals names.Count.
    /// </summary>
    int CountIndex = 0;

    /// <summary>
    /// Downloaded textures, kept so that a full reload can destroy them.
    /// </summary>
    private List<Texture> Textures = new List<Texture>();
    /// <summary>
    /// List of panels instantiated
    /// </summary>
    private List<GameObject> panels = new List<GameObject>();


    /// <summary>
    /// The contentHolder's first child is the panel template cloned for each post, and tempTex
    /// fills each image until its download finishes.
    /// </summary>
    public GameObject spinner;
    public GameObject contentHolder;
    public Texture tempTex;
    /// <summary>
    /// Called by gallery open button
    /// </summary>
    public void show()
    {
        // Each call toggles the gallery between shown and hidden.
        gameObject.SetActive(!gameObject.activeInHierarchy);

        // A closed gallery loads nothing.
        if (gameObject.activeInHierarchy)
            loadWork();

    }

    // Use this for initialization
    void Start()
    {
        // Hides the template so only its clones appear.
        contentHolder.transform.GetChild(0).gameObject.SetActive(false);
        contentHolderRect = contentHolder.GetComponent<RectTransform>();
        // Starting at the cap makes the 0.2 s check in Update pass from the first frame.
        t = 2;
    }

    // Update is called once per frame
    /// <summary>
    /// Calls loadWork() when the user scroll trough the stack
    /// </summary>
    void Update()
    {
        // t counts up only until 2, so it stays bounded while idle.
        if (t < 2)
            t += Time.deltaTime;

        // Within 0.2 s of the last recorded drag nothing is checked. After that, a released drag
        // that moved the content below the recorded y and ended within 100 of the end position
        // (height - 900) or of the top starts an append. Example: a height of 3000 gives an end
        // position of 2100, so y 2050 is close enough.
        if (t >= .2f)
        {
            if (!Input.GetMouseButton(0) && listenNew)
            {
                if (contentHolderRect.anchoredPosition.y < cPos)
                {
                    if (diff(contentHolderRect.anchoredPosition.y, contentHolderRect.sizeDelta.y - 900) < 100 ||
                        Mathf.Abs(contentHolderRect.anchoredPosition.y) < 100)
                    {
                        if (loading == false)
                        {
                            loadWork();
                        }
                    }

                }
                // The pending drag is used up whether or not a page was loaded.
                listenNew = false;

            }
            else
            {
                // Still holding the pointer after the delay also cancels the pending check.
                listenNew = false;
            }
        }

        // On release after a pull-down, the gallery reloads from scratch unless a load is already
        // running.
        if (Input.GetMouseButtonUp(0))
        {

            if (listen == true)
            {
                if (loading == false)
                    StartCoroutine(loadNow(true));
                listen = false;
            }

        }

        if (Input.GetMouseButton(0))
        {
            // Pulling the content more than 100 below its rest point arms the reload, and moving
            // back up disarms it.
            if (contentHolderRect.anchoredPosition.y < -100)
                listen = true;
            else
                listen = false;
            //if at the end
            if (diff(contentHolderRect.anchoredPosition.y, contentHolderRect.sizeDelta.y - 900) > 200)
            {

                // While the drag stays more than 200 from the end position, the drag point is
                // stored and the timer restarts. Each such frame pushes the check further back, so
                // it runs only once the drag stops or comes near the end.
                cPos = contentHolderRect.anchoredPosition.y;
                listenNew = true;
                t = 0;
            }
        }
    }

    public float diff(float nr1, float nr2)
    {
        return Mathf.Abs(nr1 - nr2);
    }

    /// <summary>
    /// True while loadNow runs; Update and the reload path both check it to keep requests from
    /// overlapping.
    /// </summary>
    bool loading;
    /// <summary>
    /// Loads 16 posts from the front page of /r/SculptPlus/
    /// </summary>
    void loadWork()
    {
        StartCoroutine(loadNow());
    }

    /// <summary>
    /// With new_ true, the gallery is cleared first and the listing is fetched from its start.
    /// </summary>
    IEnumerator loadNow(bool new_ = false)
    {
        loading = true;
        GameObject panel = contentHolder.transform.GetChild(0).gameObject;
        panel.SetActive(false);
        if (new_)
        {
            // Starts at 1 so the template at index 0 is kept.
            for (int i = 1; i < contentHolder.transform.childCount; i++)
            {

                Destroy(contentHolder.transform.GetChild(i).gameObject);
            }
            CountIndex = 0;
            names = new List<string>();
            ids = new List<string>();
            permalinks = new List<string>();
            urls = new List<string>();
            thumbs = new List<string>();
            flairs = new List<string>();
            scores = new List<float>();

            // Textures are destroyed before the list is replaced so that their memory is released.
            for (int i = 0; i < Textures.Count; i++)
            {
                if (Textures[i] != null)
                    Destroy(Textures[i]);
            }
            Textures = new List<Texture>();
            panels = new List<GameObject>();
        }
        spinner.SetActive(true);

        // Yields one frame so the spinner can appear before the request starts.
        yield return 0;
        string address = "https://www.reddit.com/r/SculptPlus/.json?show=all";

        // Asks for 16 posts per page; after the first page, the last stored id requests the posts
        // that come after it.
        address += "&limit=16";
        if (ids.Count > 0)
            address += "&after=" + ids[ids.Count - 1];
        string usrAgent = "android:com.Cylemex.SculptPlus:" + Application.version;

        UnityWebRequest www = UnityWebRequest.Get(address);
        www.SetRequestHeader("User-Agent", usrAgent);



        www.SendWebRequest();
        // Waits on downloadHandler.isDone; on error nothing is parsed and the next load may start.
        while (!www.downloadHandler.isDone) { yield return 0; }
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            spinner.SetActive(false);
            loading = false;
            yield break;
        }
        if (www.downloadHandler.isDone)
        {
            // Posts are under data.children, and each post keeps its fields under its own data
            // node.
            SimpleJSON.JSONArray children = SimpleJSON.JSON.Parse(www.downloadHandler.text)["data"]["children"].AsArray;

            Debug.Log("children.Count: " + children.Count);

            int newOnes = 0;
            for (int i = 0; i < children.Count; i++)
            {
                SimpleJSON.JSONNode data = children[i]["data"];

                string url = (string)data["url"];
                string flair = (string)data["link_flair_text"];

                // Only posts with the "Render" flair and a url that does not end in "/" are kept.
                // The rest are dropped and never get a panel.
                if (url.EndsWith("/") || flair!="Render")  
                {
                    url = "none";
                }
                else
                {

                    string permalink = (string)data["permalink"];
                    Debug.Log("Approved: " + (string)data["approved"]);
                    // Comparing permalinks skips a post that is already shown, for example when
                    // the page boundary moved between two requests.
                    if (!permalinks.Contains(permalink))
                    {
                        newOnes++;
                        ids.Add((string)data["name"]);
                        names.Add((string)data["author"]);
                        urls.Add(url);
                        thumbs.Add((string)data["thumbnail"]);
                        flairs.Add(flair);

                        scores.Add(data["score"].AsFloat);
                        permalinks.Add(permalink);
                    }

                }
            }

            yield return 0;
            spinner.SetActive(false);
            // Builds one panel for each newly added post, from CountIndex to the end of the lists.
            for (int i = CountIndex; i < names.Count; i++)
            {

                GameObject nPanel = Instantiate(panel);

                nPanel.transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>().texture = tempTex;
                // A tap on the image opens it in the viewer.
                RawImage shown = nPanel.transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>();
                // Captures this panel's own image, so each button opens its own picture.
                shown.GetComponent<Button>().onClick.AddListener(() => { ImageViewer.showImage(shown); });
               
                nPanel.transform.GetChild(2).GetComponent<Text>().text = names[i];
                panels.Add(nPanel);
                // Scores below 0 show "0" and those below 1000 show as they are. 1234 becomes
                // "1.2k" and 12345 becomes "12.3k", and 100000 or more shows ">100k". The k forms
                // take leading characters of the text, so they cut off rather than round: 1999
                // gives "1.9k".
                float myNr = scores[i];
                string anS;
                if (myNr < 0)
                {

                    anS = "0";
                }
                else if (myNr < 1000)
                {

                    anS = myNr.ToString();
                }
                else if (myNr < 10000)
                {

                    anS = myNr.ToString()[0] + "." + myNr.ToString()[1] + ("k");
                }
                else if (myNr < 100000)
                {

                    anS = myNr.ToString().Substring(0, 2) + "." + myNr.ToString()[2] + ("k");
                }
                else
                {
                    anS = ">100k";
                }

                nPanel.transform.GetChild(3).transform.GetChild(0).GetComponent<Text>().text = anS;
                // false keeps the template's local layout when the panel goes under the content
                // holder.
                nPanel.transform.SetParent(contentHolder.transform, false);
                nPanel.SetActive(true);
            }

            yield return 0;




            // Thumbnails are fetched first for every new post so each panel soon shows something.
            // Each wait ends when the download finishes or reports an error.
            for (int y = CountIndex; y < names.Count; y++)
            {

                if (urls[y] != "none")
                {
                    WWW wwwT = new WWW(thumbs[y]);
                    while (!wwwT.isDone && string.IsNullOrEmpty(wwwT.error))
                    {
                        yield return null;
                    }
                    // Each read of texture makes a new one, so it is read once.
                    Texture2D texT = wwwT.texture;
                    if (texT != null)
                    {
                        panels[y].transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>().texture = texT;
                        Textures.Add(texT);
                        float height, width;
                        // The image keeps its aspect ratio, with its shorter side at 350. A 700 by
                        // 1400 image becomes 350 by 700, and a 1400 by 700 one becomes 700 by 350.
                        if (texT.height == texT.width)
                        {

                            width = 350;
                            height = 350;
                        }
                        if (texT.height > texT.width)
                        {
                            width = 350;
                            height = 350 * (((float)texT.height) / texT.width);
                        }
                        else
                        {
                            height = 350;
                            width = 350 * (((float)texT.width) / texT.height);
                        }
                        panels[y].transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    }
                }
            }

            // A second pass replaces each thumbnail with the full image, sized the same way, and
            // then hides the second child of the panel's first child.
            for (int y = CountIndex; y < names.Count; y++)
            {
                if (urls[y] == "none")
                {
                    panels[y].transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    WWW wwwT = new WWW(urls[y]);
                    while (!wwwT.isDone && string.IsNullOrEmpty(wwwT.error))
                    {
                        yield return null;
                    }
                    // Each read of texture makes a new one, so it is read once.
                    Texture2D texT = wwwT.texture;
                    if (texT != null)
                    {
                        panels[y].transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>().texture = texT;
                        Textures.Add(texT);
                        float height, width;
                        if (texT.height > texT.width)
                        {
                            width = 350;
                            height = 350 * (((float)texT.height) / texT.width);
                        }
                        else
                        {
                            height = 350;
                            width = 350 * (((float)texT.width) / texT.height);
                        }

                        panels[y].transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

                    }
                    panels[y].transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            // Moves the start index past this page so the next call builds only newer panels.
            CountIndex += newOnes;
        }
        // Reached after the response has been handled; the error path clears the flag on its own.
        loading = false;
        yield return 0;
    }


    /// <summary>
    /// Opens the listing's page in the system browser.
    /// </summary>
    public void site()
    { Application.OpenURL("https://www.reddit.com/r/SculptPlus/"); }


    /// <summary>
    /// Scans raw text for each occurrence of a space, the quoted key and a colon, and collects the
    /// values in order. A value starting with null gives "null". Otherwise the opening quote is
    /// skipped and characters are collected up to a quote that has no backslash before it and a
    /// comma right after it. Example: "author": "abc", gives abc.
    /// </summary>
    private List<string> parseJson(string keyword, string text)
    {
        List<string> all = new List<string>();
        keyword = " \"" + keyword + "\": ";

        int length = text.Length;
        int length2 = keyword.Length;
        int same = 0;

        for (int i = 0; i < length - length2; i++)
        {
            same = 0;
            for (int j = 0; j < length2; j++)
            {
                if (text[i + j] == keyword[j])
                    same++;
                else
                    break;
            }

            if (same == length2)
            {
                string result = "";

                int pos = i + length2;
                if (text[pos] == 'n' && text[pos + 1] == 'u' && text[pos + 2] == 'l' && text[pos + 3] == 'l')
                {

                    result = "null";
                    // Moves the scan past the match so it resumes after the value.
                    i += length2 + 4;
                    all.Add(result);
                }
                else
                {


                    pos++;
                    for (int j = pos; j < length - length2; j++)
                    {
                        if (text[j] == '\"' && text[j - 1] != '\\' && text[j + 1] == ',')
                        {
                            break;
                        }
                        result += text[j];
                    }
                    i += length2 + result.Length;
                    all.Add(result);

                }

            }

        }
        return all;
    }
}
