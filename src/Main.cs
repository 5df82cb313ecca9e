/*
 * Reads the fullscreen setting and tracks whether the app may use device storage, asking a native
 * Android plugin object fetched in Awake. Start queries the plugin and shows needAccessPanel while
 * access is missing. getAccess asks again, and requestComplete takes the answer. hasStorageAcess
 * is static, so the loader scene can wait on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

/// <summary>
/// Main
/// Handles Fullscreen and storage access
/// </summary>
public class Main : MonoBehaviour
{
    public Main instance;
    public Main() { instance = this; }

    public Text debugText;



    AndroidJavaObject MainActivity = null;


    void Awake()
    {
        
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass playerProfileClass = new AndroidJavaClass("com.cylemex.spenplugin.MainActivity"))
            {

                
                if (playerProfileClass != null)
                {
                    MainActivity = playerProfileClass.CallStatic<AndroidJavaObject>("instance");
                }

            }
        }
        // The default of 1 means fullscreen and 0 turns it off; any negative stored value falls
        // back to fullscreen.
        int full_ = LocalPrefs.GetInt("fullscreen", 1);
        if (full_ > -1)
        {
            fullScreen = full_ == 1;
        }
        else
        {
            fullScreen = true;
        }
        // Only a disabled setting changes the screen; otherwise the current mode is left alone.
        if (!fullScreen)
            Screen.fullScreen = false;
    }

    public static bool fullScreen;

    public static bool skipLoading;
    public static bool hasStorageAcess = false; 
    bool canRequest = false;
    void Start()
    {
        try
        {
            MainActivity.Call("CheckStorageAccess");
            hasStorageAcess = MainActivity.GetStatic<bool>("hasStorageAccess");
            canRequest = MainActivity.GetStatic<bool>("canRequest");
        }
        catch(Exception e)
        {
            // Without the plugin, for example outside Android, the calls throw; in the editor
            // access is then granted so loading can go on.
            if (Application.isEditor)
                hasStorageAcess = true; 
        }
        needAccessPanel.SetActive(!hasStorageAcess);
    }

    public GameObject needAccessPanel;

    public void skipLOading()
    {
        // Lets the user go on without access; setting the static flag ends the loader's wait.
        Main.hasStorageAcess = true;
        Main.skipLoading = true;
        needAccessPanel.SetActive(false);
    }

    public void getAccess()
    {
        canRequest = MainActivity.GetStatic<bool>("canRequest");


        if (Main.hasStorageAcess == true)
            return;
        // When the system will no longer show the request, the user is told to enable access in
        // the settings instead.
        if (canRequest == false)
        {
            new Message("Storage access", "Looks like you have selected \"don't ask again\" after denying access the first time.\n You have to manually enable Storage access in: \n <b>Settings>Apps>Sculpt+>Permissions</b>", Message.type.ok, "", "", Message.icon.warning, null, null, "cancel");
            return;
        }
        MainActivity.Call("RequestStorageAccess");
    }

    private void requestComplete(string granted)
    {
       

        // "1" means granted, and any other string counts as denied.
        if (granted == "1")
        {
            hasStorageAcess = true;
        }
        else
        {
            hasStorageAcess = false;
        }
      
        needAccessPanel.SetActive(!hasStorageAcess);
    }
}
