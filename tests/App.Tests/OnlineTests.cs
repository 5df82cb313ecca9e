/*
 * End-to-end tests that drive the app through Play scripts against a local Server, checking the
 * notices, waiting screens and files that result. OnlineTests finds a free loopback port and gives
 * it a fresh temp data folder, and xUnit builds a new instance for each test, so no two tests
 * share accounts, uploads or feed files. SignUp and LogIn each start a request and then wait until
 * the user's waiting screen hides before the test reads LastNotice. AdTests needs no server and
 * checks interstitial timing and the rewarded ad-free time, including how that time carries over
 * to a new start.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class OnlineTests : IDisposable
{
    readonly Server server;
    /// <summary>
    /// A new folder name for each test instance, so renders and feed files from one test never show
    /// up in another.
    /// </summary>
    readonly string serverData = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));

    public OnlineTests()
    {
        // Binding to port 0 lets the OS choose a free port; the listener is stopped at once so
        // that Server can bind the same number.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        server = new Server(port, serverData);
    }

    /// <summary>
    /// xUnit calls Dispose after each test, so every test ends with its server stopped.
    /// </summary>
    public void Dispose() => server.Stop();

    static user User => UnityEngine.Object.FindObjectOfType<user>();
    /// <summary>
    /// Skips entries that compare equal to null, such as notices that have already gone, so this is
    /// the newest notice still in the list.
    /// </summary>
    static string LastNotice => popMessage.pms.Last(p => p != null).GetComponent<popMessageInstance>().message;

    /// <summary>Signs up through the form; the server prints the new password, or null when it refused.</summary>
    static string SignUp(Play play, string name)
    {
        // Only the log written after this point is searched, so a password printed by an earlier
        // sign-up is never picked up.
        int from = play.log.Length;
        play.Run("type username_signupfield " + name, "type email_signupfield " + name + "@example.com", "call user user.signup");
        play.Until(() => !User.waitingscrren.activeSelf);
        string said = play.log.ToString().Substring(from);
        // A refused sign-up, such as a second one with the same name, prints no "password " line
        // and returns null.
        if (!said.Contains("password "))
            return null;
        // Dismisses the confirmation message so the next step starts with no message open.
        play.Run("click Message(Clone)/Buttons/Yes", "frames 1");
        // The 9 skips the text "password " itself. A log line "password k3x9" gives "k3x9", cut at
        // the end of the line and trimmed.
        return said.Substring(said.IndexOf("password ") + 9).Split('\n')[0].Trim();
    }

    /// <summary>
    /// Leaves the result in User.currentUser.connected and in LastNotice. A wrong password is not
    /// an error here; the test checks the outcome itself.
    /// </summary>
    static void LogIn(Play play, string name, string password)
    {
        play.Run("type username_loginfield " + name, "type password_loginfield " + password, "call user user.Login true");
        play.Until(() => !User.waitingscrren.activeSelf);
    }

    /// <summary>
    /// One user's whole account life in order: sign up, refuse a duplicate, a failed and a good
    /// login, three password changes, logout, login again, and an email lookup that finds no
    /// account.
    /// </summary>
    [Fact]
    public void SignUpLogInChangeThePasswordAndLogOut()
    {
        Play play = Play.Working(server.address);
        string password = SignUp(play, "anna");
        Assert.NotNull(password);
        Assert.Null(SignUp(play, "anna"));
        Assert.Equal("This Username already exist please try another one.", LastNotice);

        LogIn(play, "anna", "wrong");
        Assert.False(User.currentUser.connected);
        Assert.Equal("Username or Password is wrong.", LastNotice);
        // Stay logged in makes the login write the "user" preference, which must not hold the
        // password in plain text.
        User.stayLoggedIn.isOn = true;
        LogIn(play, "anna", password);
        Assert.True(User.currentUser.connected);
        Assert.DoesNotContain(password, PlayerPrefs.GetString("user"));
        Assert.Equal("You are logged in", LastNotice);

        play.Run("call user user.editPassword true", "type password_ep " + password, "type newpassword_ep aaaaaaaa", "type repassword_ep aaaaaaaa", "call user user.saveAccountPassword");
        // This rule notice is second from the end because another notice is added after it, so
        // LastNotice would not find it.
        Assert.Equal("A-Z a-z 0-9 and special characters like ~!@#$%^&*_-+= ...", popMessage.pms[popMessage.pms.Count - 2].GetComponent<popMessageInstance>().message);
        play.Run("type newpassword_ep abc12345", "type repassword_ep abc12346", "call user user.saveAccountPassword");
        Assert.Equal("The passwords you entered do not Match.", LastNotice);
        // Characters that mean something in a query reach the site as typed.
        play.Run("type newpassword_ep abc&1+2#3=", "type repassword_ep abc&1+2#3=", "call user user.saveAccountPassword");
        play.Until(() => !User.waitingscrren.activeSelf);
        Assert.Equal("Your password has been succesfully changed.", LastNotice);
        // The stored password must be the exact typed string, so "&", "+", "#" and "=" must not be
        // changed on the way to the server.
        Assert.Equal("abc&1+2#3=", User.currentUser.password);
        Assert.DoesNotContain("abc&1+2#3=", PlayerPrefs.GetString("user"));

        play.Run("call user user.logout");
        Assert.False(User.currentUser.connected);
        LogIn(play, "anna", "abc&1+2#3=");
        Assert.True(User.currentUser.connected);
        play.Run("call user user.logout");
        play.Run("type email_signupfield nobody@example.com", "call user user.resendEmail");
        play.Until(() => !User.waitingscrren.activeSelf);
        Assert.Equal("There is no account with this email.", LastNotice);
    }

    /// <summary>
    /// Bad names and emails are refused by local checks, with no request sent and so no wait on the
    /// waiting screen.
    /// </summary>
    [Fact]
    public void NamesAndEmailsAreCheckedBeforeAsking()
    {
        Play play = Play.Working(server.address);
        play.Run("type username_signupfield an na", "call user user.signup");
        Assert.Equal("Only \"A-Z a-z 0-9 _\" Characters are allowed in the username.", LastNotice);
        play.Run("type username_signupfield anna", "type email_signupfield anna@", "call user user.signup");
        Assert.Equal("Please enter a valide email.", LastNotice);
        Assert.False(TestEmail.IsEmail("a b@c.d"));
        Assert.True(TestEmail.IsEmail("a.b@c.de"));
    }

    /// <summary>
    /// A render upload runs from refusal through success, listing, viewing and deletion, and then a
    /// run with the server stopped.
    /// </summary>
    [Fact]
    public void ARenderOfASavedProjectIsUploadedListedAndDeleted()
    {
        Play play = Play.Working(server.address);
        play.Run("call MainCamera Cam.render", "call MainCamera Cam.UploadRender");
        // With no saved project and no login, both refusals appear, the login one just before the
        // last.
        Assert.Equal("You have to save this project before uploading.", LastNotice);
        Assert.Equal("you need to Login before uploading. (Preferences)", popMessage.pms[popMessage.pms.Count - 2].GetComponent<popMessageInstance>().message);

        // This first login fails because "bob" has no account yet; the next line signs up and logs
        // in with the password the server returned.
        LogIn(play, "bob", "x");
        LogIn(play, "bob", SignUp(play, "bob"));
        play.Run("call Save_Load Save_Load.showSaveProjectMenu true", "type SaveProjectMenu/Menu/InputField shot", "call Save_Load Save_Load.saveNewProject", "frames 10");
        play.Run("call MainCamera Cam.UploadRender");
        play.Until(() => !User.waitingscrren.activeSelf);
        Assert.Equal("Upload sccess", play.Print("Message(Clone)/Bg/Title Text.text"));
        // Its link opens the user's uploads.
        Assert.Contains("gallery/?search=bob", play.Run("frames 20", "click Message(Clone)/Bg/Link"));
        // The server writes exactly one file to its renders folder for the upload.
        Assert.Single(Directory.GetFiles(Path.Combine(serverData, "renders")));

        play.Run("call RenderImagesManager RenderImagesManager.showMyUploads");
        play.Until(() => GameObject.Find("UploadTemplate(Clone)") != null);
        Assert.Contains("shot.sculpt", play.Print("UploadTemplate(Clone)/Title/Text Text.text"));
        play.Run("click UploadTemplate(Clone)/Frame/Image");
        Assert.True(ImageViewer.dis.gameObject.activeSelf);
        play.Run("click UploadTemplate(Clone)/Buttons/Delete", "click Message(Clone)/Buttons/No");
        play.Until(() => GameObject.Find("UploadTemplate(Clone)") == null);
        // After the delete confirmation the listed entry goes and the server's renders folder is
        // empty again.
        Assert.Empty(Directory.GetFiles(Path.Combine(serverData, "renders")));

        // With the site out of reach the waiting screen goes away again.
        server.Stop();
        // With the server stopped the request fails, and the test checks that the waiting screen
        // still hides.
        play.Run("call RenderImagesManager RenderImagesManager.showMyUploads");
        play.Until(() => !User.waitingscrren.activeSelf);
        Assert.False(User.waitingscrren.activeSelf);
    }

    /// <summary>
    /// Covers the feed's error case, the first page, score formatting, image viewing and loading
    /// the next page on scroll.
    /// </summary>
    [Fact]
    public void TheFeedListsRenderPostsWithScoresAndPages()
    {
        // A feed that answers with an error lists nothing and lets the next load start.
        string feed = Path.Combine(serverData, "feed");
        // With the feed folder gone the server answers with an error, and loading must still be
        // reset to False.
        Directory.Delete(feed);
        Play play = Play.Working(server.address);
        play.Run("call LoadWork LoadWork.show");
        play.Until(() => play.Print("LoadWork LoadWork.loading") == "False");
        Assert.Equal("False", play.Print("LoadWork LoadWork.loading"));

        Directory.CreateDirectory(feed);
        // Eighteen PNG posts named artist00 to artist17, each scored i * 1234, so artist01 has
        // 1234 and artist10 has 12340.
        for (int i = 0; i < 18; i++)
            File.WriteAllBytes(Path.Combine(feed, "artist" + i.ToString("00") + "_" + (i * 1234) + ".png"), new Texture2D(4, 2).EncodeToPNG());
        // A text file in the feed is not a render post and must not be listed.
        File.WriteAllText(Path.Combine(feed, "aardvark_5.txt"), "Question");
        // Two show calls in a row still produce only one first page.
        play.Run("call LoadWork LoadWork.show", "call LoadWork LoadWork.show");
        play.Until(() => UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == "artist14"));
        string[] authors = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.name == "Author").Select(t => t.text).ToArray();
        // Fifteen of the eighteen posts make the first page; the other three come after scrolling.
        Assert.Equal(15, authors.Length);
        Assert.DoesNotContain("aardvark", authors);
        // 1234 is shown as "1.2k" and 12340 as "12.3k": thousands with one decimal place.
        Assert.Equal("1.2k", play.Print("PostTemplate(Clone)#1/Score/Text Text.text"));
        Assert.Equal("12.3k", play.Print("PostTemplate(Clone)#10/Score/Text Text.text"));

        // Scrolled to the end and let go once the page has loaded, the list asks for the next page.
        play.Until(() => play.Print("LoadWork LoadWork.loading") == "False");
        // The image shown is the one kept to be released.
        object kept = typeof(LoadWork).GetField("Textures", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(play.Of<LoadWork>("LoadWork"));
        // Reads the private Textures list by reflection, because the test can only see through it
        // which textures the loader keeps to release later.
        Assert.Contains(play.Of<UnityEngine.UI.RawImage>("PostTemplate(Clone)#1/Frame/Image").texture, (System.Collections.Generic.List<Texture>)kept);
        // A tap on a post's image opens it in the viewer.
        play.Run("click PostTemplate(Clone)#1/Frame/Image");
        Assert.Same(play.Of<UnityEngine.UI.RawImage>("PostTemplate(Clone)#1/Frame/Image").texture, ImageViewer.dis.imageDisplay.texture);
        play.Run("call ImageViewer ImageViewer.close");
        RectTransform content = GameObject.Find("Feed").GetComponent<RectTransform>();
        // Pressing, moving the content down by 50 and releasing stands for a pull past the end of
        // the list.
        play.Run("mouse 360 640", "down", "frames 2");
        content.anchoredPosition = new Vector2(0, -50);
        play.Run("up", "frames 15");
        play.Until(() => UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == "artist17"));
        // 15 from the first page plus 3 from the second makes all 18 authors.
        Assert.Equal(18, UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Count(t => t.name == "Author"));
    }
}

/// <summary>
/// Ad timing rests on frame counts and the a_d statics, and a_d.timeOffAds must survive a restart
/// on the same data folder.
/// </summary>
public class AdTests
{
    [Fact]
    public void AnInterstitialWaitsForItsIntervalAndARewardTurnsAdsOff()
    {
        Play play = new Play();
        // A new session straight after start shows no interstitial. After the long frame run one
        // is shown, and a second session five frames later shows none again.
        Assert.DoesNotContain("Ad shown", play.Run("call Manager Manager.newSession"));
        play.Run("frames 11400");
        Assert.Contains("Ad shown: InterstitialAd", play.Run("call Manager Manager.newSession"));
        Assert.DoesNotContain("Ad shown", play.Run("frames 5", "call Manager Manager.newSession"));

        play.Run("call Reward_ed Reward_ed.show");
        Assert.Contains("Ad shown: RewardBasedVideoAd", play.Run("call a_d a_d.showRewarded", "frames 5"));
        // A finished rewarded video sets the ad-free time to just under 20, and the reward panel
        // says ads are off.
        Assert.InRange(a_d.timeOffAds, 19.9f, 20);
        Assert.Equal("Ads are Disabled", Reward_ed.dis.timeLeftTxt.text);
        play.Run("frames 700");
        // During the ad-free time no ad stays loaded.
        Assert.False(a_d.adLoaded);

        // The time off ads is kept for the next start and runs down to 0 (here from 6 s), and ads come back.
        new Play(true, play.data);
        Assert.InRange(a_d.timeOffAds, 19.5f, 20);
        a_d.timeOffAds = 0.1f;
        play.Run("frames 1000");
        // The countdown stops at exactly 0, not below, and then an ad is loaded again.
        Assert.Equal(0, a_d.timeOffAds);
        Assert.True(a_d.adLoaded);
    }
}
