/*
 * Builds a modal dialog by spawning a copy of a UI prefab under the scene canvas. It fills in the
 * copy's title, text, icon, button labels and click callbacks, then fades the copy in with a
 * coroutine. The object the constructor builds carries only the link settings, and the copy reads
 * them through linkFrom once the fade is done. The buttons are found by position: the prefab's
 * second child holds yes, no and cancel, in that order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour
{

    public delegate void Delegate();
    public Sprite[] icons;
    public bool hasLink = false;
    public string link;
    Message linkFrom;
    public string linkText;
    public icon myicon;
    public Text title;
    public Text message;
    public enum icon
    {
        none,
        success,
        confirm,
        warning,
        error
    }
    public enum type
    {
        ok,
        yes_no,
        yes_no_cancel
    }

    /// <summary>
    /// Needs a prefab at Resources "Prefabs/UI/Message" and an object named "Canvas" in the scene;
    /// hasLink and link are read from the object this returns, and icons from the spawned copy.
    /// </summary>
    public Message(string title, string message, type type, string yes = "yes", string no = "no", icon icon = icon.none, Delegate yesVoid = null, Delegate noVoid = null, string cancel = "cancel", Delegate cancelVoid = null)
    {
        GameObject msg = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Message", typeof(GameObject)) as GameObject);
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the canvas.
        msg.transform.SetParent(GameObject.Find("Canvas").transform, false);
        Message msgMono = msg.GetComponent<Message>();
        msgMono.title.text = title;
        msgMono.message.text = message;
        msgMono.myicon = icon;
        RectTransform msgRect = msg.GetComponent<RectTransform>();
        // Zero offsets put the rect's edges exactly on its anchors, so with stretched anchors the
        // dialog covers its parent.
        msgRect.offsetMax = Vector2.zero;
        msgRect.offsetMin = Vector2.zero;
      
        GameObject yesBtn = msg.transform.GetChild(1).transform.GetChild(0).gameObject;
        GameObject noBtn = msg.transform.GetChild(1).transform.GetChild(1).gameObject;
        GameObject cancelBtn = msg.transform.GetChild(1).transform.GetChild(2).gameObject;
    
        // A callback is attached only when one is given, so a button without one runs nothing
        // added here.
        if (yesVoid != null)
            yesBtn.GetComponent<Button>().onClick.AddListener(delegate { callVoid(yesVoid); });
        if (noVoid != null)
            noBtn.GetComponent<Button>().onClick.AddListener(delegate { callVoid(noVoid); });
        if (cancelVoid != null)
            cancelBtn.GetComponent<Button>().onClick.AddListener(delegate { callVoid(cancelVoid); });

        // ok hides no and cancel, and yes_no hides cancel. Any other value, such as yes_no_cancel,
        // shows all three buttons. Each label is the first Text found under its button.
        switch (type)
        {
            case Message.type.ok:// ok
                noBtn.gameObject.SetActive(false);
                cancelBtn.gameObject.SetActive(false);
                yesBtn.GetComponentInChildren<Text>().text = yes;
                break;

            case Message.type.yes_no:// yes_no
                cancelBtn.gameObject.SetActive(false);
                yesBtn.GetComponentInChildren<Text>().text = yes;
                noBtn.GetComponentInChildren<Text>().text = no;
                break;

         
            default:
                yesBtn.GetComponentInChildren<Text>().text = yes;
                noBtn.GetComponentInChildren<Text>().text = no;
                cancelBtn.GetComponentInChildren<Text>().text = cancel;
                break;
        }

        // The caller sets hasLink and link on the object this constructor returns, after it has
        // returned, so the spawned dialog reads them from here once it has faded in.
        msgMono.linkFrom = this;

        // The fade runs on the spawned copy, whose myicon and linkFrom were just set.
        msg.GetComponent<Message>().StartCoroutine(msg.GetComponent<Message>().fadeIn());
    }

    /// <summary>
    /// Adds a CanvasGroup at alpha 0, picks the icon sprite, and raises the alpha step by step.
    /// After that it shows the link button if the constructing object asked for one.
    /// </summary>
    public IEnumerator fadeIn()
    {
        CanvasGroup cr = gameObject.AddComponent<CanvasGroup>();
        cr.alpha = 0;

      
        if (myicon != icon.none)
        {
            // success, confirm, warning and error map to icons[0] through icons[3], so icons needs
            // four sprites for error to resolve.
            Image ic = transform.Find("Bg/icon/Image").gameObject.GetComponent<Image>();

            if (ic != null)
            {
                if (myicon == icon.success)
                    ic.sprite = icons[0];

                if (myicon == icon.confirm)
                    ic.sprite = icons[1];

                if (myicon == icon.warning)
                    ic.sprite = icons[2];

                if (myicon == icon.error)
                    ic.sprite = icons[3];

                // White leaves the chosen sprite untinted.
                ic.color = Color.white;
            }
        }
        // i runs from 0 to 10, giving 11 alpha values that end at exactly 1. With 0.01 s waits
        // this takes roughly a tenth of a second plus frame time.
        for (int i = 0; i <= 10; i++)
        {
            cr.alpha = ((float)i) / 10;
            yield return new WaitForSeconds(0.01f);
        }

        // The check happens only after the fade, which gives the caller time to set hasLink once
        // the constructor has returned.
        if (linkFrom != null && linkFrom.hasLink)
        {
            transform.Find("Bg/Link").gameObject.SetActive(true);
            transform.Find("Bg/Link").GetComponentInChildren<Text>().text = linkFrom.link;
            // The link is copied now, so the listener opens the value as it was when the button
            // was set up.
            string linkLocal = linkFrom.link;
            transform.Find("Bg/Link").GetComponent<Button>().onClick.AddListener(delegate { clickLink(linkLocal); });
        }
    }

    public void callVoid(Delegate dv)
    {
        dv();
    }

    private void clickLink(string link)
    {
        Application.OpenURL(link);
    }

    public void close()
    {
        Destroy(this.gameObject);
    }

}
