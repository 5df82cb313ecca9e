/*
 * Lists the signed-in user's uploaded renders in a panel and lets the user delete one.
 * showMyUploads checks the login and starts a coroutine that confirms the connection, fetches a
 * comma-separated list of id&name&path entries and merges the new ones into renderImagesList. It
 * then downloads their images and clones a template panel for each one. Each clone's delete button
 * keeps its list index; DeleteRender asks for confirmation, then a second coroutine sends a keyed
 * delete request and destroys that entry's texture and panel on success. Both coroutines show the
 * waiting screen and hide it again before each exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

public class RenderImagesManager : MonoBehaviour
{

    #region VARIABLES
    public user user;
    public webData webData;
    public bool getRenders;

    public GameObject rendersPanel;

    [Serializable]
    public class renderImage
    {
        public string id;
        public string name;
        public string path;
        public Texture tex;
        public GameObject panel;
        public renderImage(string i, string n, string p, Texture t = null, GameObject pa = null)
        {
            id = i;
            name = n;
            path = p;
            tex = t;
            panel = pa;
        }
    }
    /// <summary>
    /// Entries stay in this list across refreshes and new ones are appended at the end, which the
    /// index used when assigning downloaded textures relies on.
    /// </summary>
    public List<renderImage> renderImagesList;

    public GameObject rendersContainerUploads;
    public GameObject rendersContainerLocal;


    #endregion

    #region MAIN
    // Use this for initialization
    void Start()
    {

    }
    public void showMyUploads()
    {
        if (!user.currentUser.connected)
        {
            popMessage.show("You are not logged in.", popMessage.type.alert);
            return;
        }
        rendersPanel.SetActive(true);
        StartCoroutine(getRenderImages());
    }
    #endregion
    /// <summary>
    /// Shows the waiting screen until the end, or until the connection check fails.
    /// </summary>
    IEnumerator getRenderImages()
    {
        user.waitingScreen(true);
        IEnumerator conn = webData.checkConnection();
        // The nested connection check is advanced one step per frame, and whatever it yields is
        // discarded.
        while (conn.MoveNext())
        {
            yield return 0;
        }
        if (!webData.conn)
        {
            user.waitingScreen(false);
            yield break;
        }
        user.info uinfo = user.currentUser;
        string url = webData.website + @"/actions.php?action=getrenders&userid=" + uinfo.userId;
        WWW www = new WWW(url);
        // Waits until the request finishes or reports an error, whichever comes first.
        while (!www.isDone && string.IsNullOrEmpty(www.error))
        {
            yield return null;
        }
        // Stays empty when nothing is found or loading fails, so the whole build step below is
        // skipped.
        string[] renderImagesData = new string[] { };
        if (webData.GET(www.text, @"found") == @"true")
        {
            string rsData = webData.GET(www.text, @"renderimages");
            if (rsData != "")
            {
                renderImagesData = rsData.Split(',');
            }
        }
        else if (webData.GET(www.text, @"found") == @"false")
        {
            popMessage.show("You have no uploads.", popMessage.type.alert);
        }
        else
        {
            popMessage.show("Failed to load, please try again later.", popMessage.type.error);
        }
        yield return 0;
        if (renderImagesData.Length > 0)
        {
            List<renderImage> renderImagesList_ = new List<renderImage>();
            List<string> ids = new List<string>();
            // The last piece after splitting is never parsed.
            for (int i = 0; i < renderImagesData.Length - 1; i++)
            {
                // Each entry must split on '&' into at least id, name and path, or indexing data_
                // throws.
                string[] data_ = renderImagesData[i].Split(new[] { '&' });
                renderImage ri = new renderImage(data_[0], data_[1], data_[2]);
                ids.Add(data_[0]);
                // A known or repeated id is not added again, so existing entries keep their
                // texture and panel and are not downloaded twice.
                if (!renderImagesList.Exists(r => r.id == data_[0]))
                {
                    renderImagesList.Add(ri);
                    renderImagesList_.Add(ri);
                }
            }
            for (int i = 0; i < renderImagesList.Count; i++)
            {
                if (!ids.Contains(renderImagesList[i].id))
                {
                    Destroy(renderImagesList[i].tex);
                    Destroy(renderImagesList[i].panel);
                }
            }
            // The container's first child is a hidden template that is cloned for each image.
            GameObject panel = rendersContainerUploads.transform.GetChild(0).gameObject;
            panel.SetActive(false);
            WWW[] wwws = new WWW[renderImagesList_.Count];
            // All downloads are started before any is awaited, one per frame, so they can run in
            // parallel.
            for (int i = 0; i < renderImagesList_.Count; i++)
            {
                wwws[i] = new WWW(webData.website + "/" + renderImagesList_[i].path);
                yield return 0;
            }
            // New entries sit at the end of the list, e.g. 3 old plus 2 new gives Count 5 and a
            // starting index of 3.
            int index = renderImagesList.Count - renderImagesList_.Count;
            for (int i = 0; i < renderImagesList_.Count; i++)
            {
                if (i == 1) user.waitingScreen(true, false);
                // Yielding a WWW resumes the coroutine once that download has completed.
                yield return wwws[i];
                renderImagesList[index].tex = wwws[i].texture;
                Texture t = renderImagesList[index].tex;
                if (t != null)
                {
                    GameObject img = Instantiate(panel);
                    img.SetActive(true);
                    img.transform.SetParent(rendersContainerUploads.transform, false);
                    img.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.GetComponent<RawImage>().texture = t;
                    // Scales the image to a 300-unit width while keeping its aspect ratio, e.g. a
                    // 600x400 texture becomes 300x200.
                    float newHeight = (float)t.height * (300.0f / (float)t.width);
                    img.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, newHeight);
                    img.transform.Find("Title").GetComponentInChildren<Text>().text = renderImagesList[index].name;
                    // A local copy makes the listener capture this entry's index rather than the
                    // loop variable that keeps increasing.
                    int idx = index;
                    img.transform.Find("Buttons").transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => { DeleteRender(idx); });
                    // A tap on the image opens it in the viewer.
                    RawImage shown = img.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<RawImage>();
                    shown.GetComponent<Button>().onClick.AddListener(() => { ImageViewer.showImage(shown); });
                    renderImagesList[index].panel = img;
                    yield return 0;
                }
                // Each download belongs to the next new entry, whether it gave a texture or not.
                index++;
            }
            ObjectsMethodes.refrech(rendersContainerUploads.transform.parent.gameObject);
        }
        user.waitingScreen(false);
        yield return 0;
    }

    void DeleteRender(int x)
    {
        // The deletion only runs through the delegate handed to the dialog; nothing is deleted
        // until the user confirms.
        new Message("Delete a Render", "\"" + renderImagesList[x].name + "\" will be deleted and you won't be able to find it anymore.\n\nAre you sure you want to delete it?", Message.type.yes_no, "No", "Yes", Message.icon.warning, null, delegate { DeleteRenderNow(x); }, "cancel", null);
    }

    void DeleteRenderNow(int x)
    {
        StartCoroutine(DeleteRenderNow_(x));
    }
    IEnumerator DeleteRenderNow_(int x)
    {
        user.waitingScreen(true);
        IEnumerator conn = webData.checkConnection();
        while (conn.MoveNext())
        {
            yield return 0;
        }
        // A timeout gets its own alert, while other connection failures exit without a message.
        if (webData.timeOut)
        {
            popMessage.show("connection-timeout", popMessage.type.alert);
            user.waitingScreen(false);
            yield break;
        }
        if (!webData.conn)
        {
            user.waitingScreen(false);
            yield break;
        }
        // A random key has to be obtained before the keyed request can be built; if that fails,
        // the attempt is only logged.
        IEnumerator grk = webData.getRandKey();
        while (grk.MoveNext())
        {
            yield return 0;
        }
        if (!webData.gotRandKey)
        {
            Debug.Log(@"failed to get rand_key");
            user.waitingScreen(false);
            yield break;
        }
        string url = webData.website + "/actions.php?action=deleterender&renderid=" + renderImagesList[x].id + "&userid=" + user.currentUser.userId;
        // The request URL is passed through encData with the user's key, and its result is the
        // address that is actually requested.
        string url_encData = webData.encData(url, user.currentUser.key);
        WWW www = new WWW(url_encData);
        while (!www.isDone && string.IsNullOrEmpty(www.error))
        {
            yield return null;
        }
        Debug.Log(www.text);
        // On success the texture and panel are destroyed but the entry stays in the list, so the
        // indices held by other delete buttons still match.
        if (webData.GET(www.text, @"deleted") == @"true")
        {
            string n = renderImagesList[x].name;
            Destroy(renderImagesList[x].tex);
            Destroy(renderImagesList[x].panel);
            popMessage.show("\"" + n + "\" has been deleted.", popMessage.type.normal);
        }
        else
        {
            popMessage.show("Failed to delete \"" + renderImagesList[x].name + "\", please try again later.", popMessage.type.error);
        }
        user.waitingScreen(false);
    }

}
