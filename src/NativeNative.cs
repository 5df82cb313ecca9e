/*
 * Shows Android input dialogs with one or three values through a Java class and routes each answer
 * to the static currentInput1 or currentInput3, which must be set before the result arrives.
 */
using UnityEngine;

public class NativeNative : MonoBehaviour {
    public static NativeNative instance;
    AndroidJavaObject nativeNativeContext;


    public static Input3 currentInput3;
    public static Input1 currentInput1;
    public NativeNative() {
        instance = this;
    }


	// Use this for initialization
	void Start () {
        if(Application.platform == RuntimePlatform.Android){
            // If the class cannot be loaded, the context stays null and each show call fails
            // inside its try, showing nothing.
            try{
                nativeNativeContext = new AndroidJavaClass("com.Cylemex.nativenative.MainActivity");
            }
            catch(System.Exception){

            }
        }
	}


    public void showDialogue3(string title, string v1, string v2, string v3,string index) {
        try {
            nativeNativeContext.CallStatic("showDialogue3", new string[]{title,v1,v2,v3,index});
        }
        catch (System.Exception) {

        }
    }

    public void Dialogue3Result(string s) {
        // Fields are split on commas, so "a,b,c" gives gotRes("a","b","c"); fewer than three parts
        // throws, and parts after the third are dropped.
        string[] res = s.Split(new char[]{ ','});
        currentInput3.gotRes(res[0],res[1],res[2]);
    }
    

    public void showDialogue1(string title,string v,string isNumber) {
        try {
            nativeNativeContext.CallStatic("showDialogue1", new string[] { title, v, isNumber });
        }
        catch (System.Exception) {

        }
    }

    public void Dialogue1Result(string s) {
        currentInput1.gotRes(s);
    }
}
