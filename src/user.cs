/*
 * Drives an account UI against a web backend. Button handlers check the input fields, show a
 * waiting screen, build an actions.php query URL and pass it to sendData, which runs the request
 * as a coroutine. The coroutine first waits on the webData connection check. It may then fetch a
 * random key and encrypt the URL, and it branches on a numeric request id to read the reply fields
 * through webData.GET. The currentUser struct and the PlayerPrefs keys "user" and "stayLoggedIn"
 * are shared across these methods, and every path that shows the waiting screen relies on the
 * coroutine to hide it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class user : MonoBehaviour {

	/// <summary>
	/// Supplies the base website URL, the connection and timeout flags, the random-key fetch, URL
	/// encryption and the reply parser GET that sendData_ uses.
	/// </summary>
	public webData webData;
	public string username;
	public string newUsername;
	public string password;
	[Space(10)]
	public bool signeUp;
	[Space(10)]
	public bool login;
	[Space(10)]
	public bool changeUsername;
	/// <summary>
	/// Filled by Login and the login reply, cleared by logout; connected decides whether
	/// loginOrsignup opens the login/signup panel or the account panel.
	/// </summary>
	public info currentUser;

	public GameObject loginsigneupPanel;
	public InputField username_signupfield;
	public InputField email_signupfield;
	public InputField username_loginfield;
	public InputField password_loginfield;
	/// <summary>
	/// Two tab images at index 0 and 1, recolored by loginOrsignup so the chosen one stands out.
	/// </summary>
	public Image[] signuploginImgs;
	public Toggle stayLoggedIn;

	public GameObject waitingscrren;
	//Account
	public GameObject AccountPanel;
	public Text username_a;
	public GameObject editPasswordPanel;
	public InputField password_ep;
	public InputField newpassword_ep;
	public InputField repassword_ep;

	public GameObject signuploginBtn;
	public Text logState;

	[System.Serializable]
	public struct info{
		public string userId;
		public string username;
		public string password;
		public string key;
		public string rand_key;
		public bool connected;
	}

	//when user click on "signe up" or "login" button 
	public void loginOrsignup(int index){
		// Example: index 0 recolors image 0 as selected and image 1 as unselected, then becomes 1,
		// so panel child 2 is hidden and child 1 shown; index 1 shows child 2 and hides child 1,
		// and child 0 is never toggled here.
		if (!currentUser.connected) {
			signuploginImgs [index].color = new Color32(40, 40, 40, 255);
			signuploginImgs [index == 0? 1 : 0].color = new Color32(13, 13, 13, 255);
			index++;
			loginsigneupPanel.transform.GetChild (index == 1? 2 : 1).gameObject.SetActive (false);
			loginsigneupPanel.transform.GetChild (index).gameObject.SetActive (true);
			loginsigneupPanel.SetActive (true);
		} else {
			Account (true);
		}
	}

	//when person click on the logout
	public void logout(){
		// Writes the "user" record as three newline-separated parts (username, empty, flag) before
		// the name is cleared, so the stored record keeps the last username with flag false.
		PlayerPrefs.SetString ("user", currentUser.username + "\n" + "" + "\n" + "false");
		currentUser.username = "";
		currentUser.password = "";
		currentUser.connected = false;
		// With the default s this shows the login panel, which the last line of this method hides
		// again after the account panel closes.
		setCUrrentUserInPrefs (false);
		Account (false);

		loginsigneupPanel.SetActive (false);
	}
		
 	//when user click on "signe up" button in signup panel
	public void signup(){
		string un = username_signupfield.text;
		string em = email_signupfield.text;
		// Checks run in order (username empty, username characters, email empty, email format) and
		// only the first failure is reported.
		if (un == "") {
			popMessage.show ("Please enter a username.");
		} else if (checkField(un) != "") {
			popMessage.show ("Only \"A-Z a-z 0-9 _\" Characters are allowed in the username.");
		} else if (em == "") {
			popMessage.show ("Please enter an Email adress.");
		} else if (!TestEmail.IsEmail(em)) {
			popMessage.show ("Please enter a valide email.");
		} else {
			// sendData_ hides this screen once the reply or a connection failure arrives.
			waitingScreen (true, true);
			newUser (un, em);
		}
	}

	//when user click on "resend email" button in signup panel
	public void resendEmail(){
		string em = email_signupfield.text;
		if (em == "") {
			popMessage.show ("Please enter your Email Adress that you have Signed up with.");
		} else if (!TestEmail.IsEmail(em)) {
			popMessage.show ("Please enter a valide email.");
		} else {
			waitingScreen (true, true);
			string u = webData.website + "/actions.php?action=resendemail&email=" + em;
			// enc is false, so the plain URL is sent and no random key is fetched.
			sendData (u, 4, false, true);
		}
	}

	//when person clock on "login" button
	public void Login(bool showWaitScreen){
		string un = username_loginfield.text;
		string pw = password_loginfield.text;
		if (un == "") {
			popMessage.show ("Please enter your username.");
		} else if (checkField(un) != "") {
			popMessage.show ("Only \"A-Z a-z 0-9 _\" Characters are allowed in the username.");
		} else if (pw == "") {
			popMessage.show ("Please enter your Password.");
		} else {

			// Credentials are cached before the server answers; saveAccountPassword later compares
			// against this cached password.
			currentUser.username = un;
			currentUser.password = pw;
			// Stored as 1 or 0, and a missing toggle counts as 0.
			PlayerPrefs.SetInt ("stayLoggedIn", stayLoggedIn != null && stayLoggedIn.isOn ? 1 : 0);

			if (showWaitScreen) {
				waitingScreen (true, true);
			}

			// showWaitScreen also acts as the popup switch, so a silent login shows neither the
			// waiting screen nor the result popups.
			Login_ (un, pw, showWaitScreen);
		}
	}

	//show/hide Waiting screen
	public void waitingScreen(bool show, bool background = true){
		// Moving it to the last sibling draws it over the other UI under the same parent;
		// background only switches its own Image.
		waitingscrren.transform.SetAsLastSibling ();
		waitingscrren.GetComponent<Image> ().enabled = background;
		waitingscrren.SetActive (show);
	}

	//check user inputs to only allow certen Characters
	string checkField(string str){
		string noSpace = str.Replace (" ","");
		if (noSpace != str) {
			return " ";
		}
		List<char> allowed = new List<char> ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789".ToCharArray());
		char[] arr = noSpace.ToCharArray();
		foreach(char c in arr){
			if (!allowed.Contains (c)) {
				return c+"";
			}
		}
		return "";
	}

	//when user click on "cancel" in the signup/login panel
	public void cancelLoginSigneUp(){
		loginsigneupPanel.SetActive (false);
	}
		
	//open/Close the account panel
	public void Account(bool show){
		username_a.text = currentUser.username;
		AccountPanel.SetActive (show);
	}

	//show/hide edit password panel
	public void editPassword(bool show){
		// All three fields are cleared whether the panel opens or closes.
		password_ep.text = "";
		newpassword_ep.text = "";
		repassword_ep.text = "";
		editPasswordPanel.SetActive (show);
	}

	//save/change new pasword button is clicked in account panel.
	public void saveAccountPassword(){
		string currentPw = password_ep.text;
		string newPw = newpassword_ep.text;
		string retypeNewPw = repassword_ep.text;
		// Checks stop at the first failure. When both new fields are empty, the earlier checks
		// pass and the length check rejects it, because 0 < 8.
		if(currentPw == ""){
			popMessage.show ("Please enter your current Password.",popMessage.type.alert);
		}else if(currentPw != currentUser.password){
			popMessage.show ("The password you entered is wrong.",popMessage.type.error);
		}else if(newPw != "" && retypeNewPw == ""){
			popMessage.show ("Please re-type your new password.",popMessage.type.alert);
		}else if(newPw == "" && retypeNewPw != ""){
			popMessage.show ("Please enter your new password.",popMessage.type.alert);
		}else if(newPw != "" && retypeNewPw != "" && newPw != retypeNewPw){
			popMessage.show ("The passwords you entered do not Match.",popMessage.type.error);
		}else if(newPw.Length < 8){
			popMessage.show ("Your password has to be at least 8 characters long.",popMessage.type.error);
		}else if(!passwordCheck(newPw)){
			popMessage.show ("A-Z a-z 0-9 and special characters like ~!@#$%^&*_-+= ...",popMessage.type.error);
			popMessage.show ("Your password has to contain a combination of",popMessage.type.error);
		}else if(currentPw == newPw){
			popMessage.show ("Please enter a different password than your current one.", popMessage.type.error);
		}else{
			waitingScreen (true, true);
			string u = webData.website + "/actions.php?action=changepassword&username=" + currentUser.username + "&password=" + WWW.EscapeURL(currentUser.password) + "&newpassword=" + WWW.EscapeURL(newPw);
			sendData (u, 5);
		}
	}

	//check new password
	bool passwordCheck(string str){
		string noSpace = str.Replace (" ","");
		if (noSpace != str) {
			return false;
		}
		char[] allowed = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789(~!@#$%^&*_-+=`|\\(){}[]:;\"'<>,.?/".ToCharArray();
		List<char> used = new List<char> ();
		char[] arr = noSpace.ToCharArray();
		foreach(char c in arr){
			if (System.Array.IndexOf (allowed, c) == -1) {
				return false;
			}
			if (used.IndexOf (c) == -1) {
				used.Add (c);
			}
		}
		if (used.Count < 3) {
			return false;
		}
		return true;
	}

	//reg new user to server
	public void newUser(string username, string email){
		// Sent unencrypted (enc false) with username and email inserted as typed.
		string u = webData.website + "/actions.php?action=newuser&username="+username+"&email="+email;
		sendData (u, 1, false);
	}

	//login user to server or check if already logged in
	public void Login_(string username, string password, bool showPopup){
		// Only the password is URL-escaped, and the request goes through encryption because enc is
		// true.
		string u = webData.website + "/actions.php?action=login&username="+username+"&password="+WWW.EscapeURL(password);
		sendData (u, 2, true, showPopup);
	}

	//rename user on server
	public void changeUserName(string newUserName,string username,string password){
		// Uses id 3, which has no reply branch in sendData_, so nothing runs after the request
		// completes.
		string u = webData.website + "/actions.php?action=renameuser&username="+username+"&password="+WWW.EscapeURL(password)+"&newusername="+newUserName;
		sendData (u,3);
	}

	//send data to server
	void sendData(string url, int id, bool enc = true, bool showPopup = true){ // id 1 = new user, 2 = login, 3 = change username, 4 = resend Email, 5 = change Password
		// The request runs as a coroutine on this component, so the object must be active for it
		// to start.
		StartCoroutine (sendData_ (url, id, enc, showPopup));
	}

	IEnumerator sendData_(string url, int id, bool enc = true, bool showPopup = true){
		
		//CHECK CONNECTION TO WEBSITE
		IEnumerator conn = webData.checkConnection ();
		// Each MoveNext advances checkConnection by one step, and this coroutine waits a frame
		// between steps while discarding what it yields.
		while (conn.MoveNext ()) {
			yield return 0;
		}
		// A timeout can show a popup, a plain lack of connection closes silently, and both hide
		// the waiting screen.
		if (webData.timeOut) {
			if (showPopup) {
				popMessage.show ("connection-timeout", popMessage.type.alert);
			}
			waitingScreen (false);
			yield break;
		} else if (!webData.conn) {
			waitingScreen (false);
			yield break;
		}

		string env;
		//GET RANDOM KEY
		if (enc) {
			IEnumerator grk = webData.getRandKey ();
			while (grk.MoveNext ()) {
				yield return 0;
			}
			// If no key arrives, a login reports wrong credentials, a resend reports a retry
			// message, and other ids only hide the waiting screen.
			if (!webData.gotRandKey) {
				Debug.Log ("failed to get rand_key");
				waitingScreen (false);
				if (id == 2) {
					popMessage.show ("Username or Password is Wrong.", popMessage.type.error);
				} else if (id == 4) {
					popMessage.show ("Failed to resend email, please try again later.", popMessage.type.alert);
				}
				yield break;
			}

			//encrypt data
			env = webData.encData(url,currentUser.key); 
		} else {
			env = url;
		}

		// start send data to server.
		WWW www = new WWW (env);
		while (!www.isDone && string.IsNullOrEmpty (www.error)) {
			yield return null;
		}

		//LOGIN
		if (id == 2) {
			// The reply's logged_in value is "true", "false" or something else, and each branch
			// sets connected before the UI is refreshed below.
			if (webData.GET (www.text, "logged_in") == "true") {
				currentUser.connected = true;
				currentUser.userId = webData.GET (www.text, "userId");
				currentUser.username = webData.GET (www.text, "username");
				if (stayLoggedIn.isOn) {
					// Stores the same three-part layout as logout, with the flag true.
					PlayerPrefs.SetString ("user", currentUser.username + "\n" + "" + "\n" + "true");
				}
				if (webData.GET (www.text, "activated") == "true") {
					popMessage.show ("Your account has been activated.", popMessage.type.normal);
				}
				if (showPopup) {
					popMessage.show ("You are logged in", popMessage.type.normal);
				}
			} else if (webData.GET (www.text, "logged_in") == "false") {
				currentUser.connected = false;
				if (showPopup) {
					popMessage.show ("Username or Password is wrong.", popMessage.type.error);
				}
			} else {
				currentUser.connected = false;
				if (showPopup) {
					popMessage.show ("could not log in, please try again.", popMessage.type.alert);
				}
			}
			// Sets the button label and status text, and hides the login panel on success or shows
			// it on failure.
			setCUrrentUserInPrefs (currentUser.connected);
			waitingScreen (false);
		//NEW USER	
		}else if (id == 1) {
			if (webData.GET (www.text, "signed_up") == "true") {
				new Message ("You have signed up!", "Please check your Email for your password to login and activate your account.\n\nIt might take some time to recieve the email, if you did not recieve it after a while Tap the \"Resend Email\" Button.", Message.type.ok, "Ok", "",Message.icon.success);
			} else if (webData.GET (www.text, "usernameExist") == "true") {
				popMessage.show ("This Username already exist please try another one.", popMessage.type.error);
			} else if (webData.GET (www.text, "emailExist") == "true") {
				popMessage.show ("This email is linked to another account.", popMessage.type.error);
			} else {
				popMessage.show ("Could not signe up please try again later.", popMessage.type.alert);
			}
			// connected is unchanged by signing up, so this reapplies the current state with panel
			// visibility controlled by showPopup.
			setCUrrentUserInPrefs (currentUser.connected, showPopup);
			waitingScreen (false);
		//RESEND EMAIL
		}else if (id == 4) {
			// Reply fields are tested in this order (active, sent true, sent false, emailExist
			// false), and anything else falls back to the retry message.
			if (webData.GET (www.text, "active") == "true") {
				popMessage.show ("Your account has already been activated.", popMessage.type.alert);
			} else if (webData.GET (www.text, "sent") == "true") {
				new Message ("Email has been re-sent", "Email with your Password has been sent to you.\nPlease check your email for your password to activate your account.", Message.type.ok, "Ok", "", Message.icon.success);
			} else if (webData.GET (www.text, "sent") == "false") {
				popMessage.show ("Failed to resend email, please try again later.", popMessage.type.alert);
			} else if (webData.GET (www.text, "emailExist") == "false") {
				popMessage.show ("There is no account with this email.", popMessage.type.error);
			} else {
				popMessage.show ("Failed to resend email, please try again later.", popMessage.type.alert);
			}
			waitingScreen (false);
		//CHANGE PASSWORD
		}else if (id == 5) {
			if (webData.GET (www.text, "passwordchanged") == "true") {
				popMessage.show ("Your password has been succesfully changed.", popMessage.type.normal);
				// The new password is read from the field again, which still holds the sent value
				// because editPassword clears it only afterwards.
				currentUser.password = newpassword_ep.text;
				if (stayLoggedIn.isOn) {
					PlayerPrefs.SetString ("user", currentUser.username + "\n" + "" + "\n" + "true");
				}
				editPassword (false);
			} else {
				popMessage.show ("Failed to change your password please try again.", popMessage.type.alert);
			}
			waitingScreen (false);
		}
	}

	//set signup/login or account state in the prefs
	void setCUrrentUserInPrefs(bool isin, bool s = true){
		// Writes no PlayerPrefs; it updates the button label and status text and, when s is true,
		// shows the login/signup panel only while not signed in.
		signuploginBtn.GetComponentInChildren<Text> ().text = (isin)? "Account":"Signup/Login";
		logState.text = (isin)? "Logged in as: "+currentUser.username:"Not Logged In";
		if (s) {loginsigneupPanel.SetActive (!isin);}
	}
}
