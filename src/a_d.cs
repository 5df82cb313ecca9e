/*
 * Shows interstitial ads on a growing interval and grants an ad-free period after a rewarded
 * video. A coroutine recomputes canShowAd every 10 seconds from the whole minutes since the last
 * ad. It also requests a new interstitial when none is loaded or loading and no ad-free time is
 * left. showAd, reached through the static showAnAd, shows the ad only when all these conditions
 * hold, and lengthens the next interval. LateUpdate keeps realTimeAd current and runs timeOffAds
 * down, saving it to PlayerPrefs. showRewarded loads a rewarded video whose reward sets 20 ad-free
 * minutes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class a_d : MonoBehaviour
{
    public static a_d instance;
    private RectTransform adPlace;
    private AndroidJavaClass systemClock;
    private bool firstCallClock = true;

    private float timeSinceLevelLoadedAd;
    private bool addShown = true;
    private bool loadingAd;

    private int index = 1;
    private bool nearTime;
    public static float minutesSinceStarted;
   public static  float timeWhenToshowAd;
    public static bool canShowAd;
    
    public Preferences Preferences;

    public  a_d()
    {
        instance = this;
    }

    private void Awake()
    {
        InitializeAdMob();
        // Restores the ad-free minutes left from the last run before the first LateUpdate runs
        // them down.
        getTimeLeft();
    }

    /// <summary>
    /// The time off ads left at the last save, in minutes.
    /// </summary>
    private float getTimeLeft()
    {
        timeOffAds = PlayerPrefs.GetFloat("timeOffAds", 0f);
        return timeOffAds;
    }

    private void setTimeLeft()
    {
        PlayerPrefs.SetFloat("timeOffAds", timeOffAds);
    }

    GoogleMobileAds.Api.InterstitialAd interstitial;
    GoogleMobileAds.Api.InterstitialAd savedInterstitial;
    public static bool adLoaded;

    /// <summary>
    /// Returns Android's milliseconds since boot, or 0 on any other platform; the Java class is
    /// looked up on the first Android call and then kept.
    /// </summary>
    public long ElapsedTime()
    {
        if (Application.platform != RuntimePlatform.Android)
            return 0;

        if (firstCallClock)
            systemClock = new AndroidJavaClass("android.os.SystemClock");

        firstCallClock = false;
        return systemClock.CallStatic<long>("elapsedRealtime");
    }


    private float realTime;
    public static float realTimeAd;
    private float timeToSaveTimeLeft;




    /// <summary>
    /// Set once timeOffAds reaches 0 so LateUpdate stops counting and saving; a reward clears it.
    /// </summary>
    private bool isZero = false;
    private void InitializeAdMob()
    {
        GoogleMobileAds.Api.MobileAds.Initialize("YOUR_ADMOB_APP_ID");

        GoogleMobileAds.Api.MobileAds.SetApplicationVolume(0.2f);
    }
    private void Start()
    {

        timeSinceLevelLoadedAd = Time.realtimeSinceStartup;
        realTime = Time.realtimeSinceStartup;
        StartCoroutine(addLoader());
    }
    private int adsShown;
    private float adsOffset;
    private float dAdsOffset;
    private IEnumerator addLoader()
    {
        if (!Manager.firstTime)
            adsOffset = 0.5f;
        adsOffset = 0.0f;
        while (true)
        {

            // canShowAd becomes true once the whole minutes since the last ad reach the interval.
            // With dAdsOffset 0 the interval is 3, so at 200 seconds the minutes are 3, and 3/3
            // floors to 1. With an interval of 5.5, 5 minutes gives 0 and 6 gives 1. This runs
            // only every 10 seconds, so canShowAd can lag by up to that long.
            minutesSinceStarted = Mathf.FloorToInt(realTimeAd / 60.0f);
            timeWhenToshowAd = Mathf.Min(dAdsOffset +  3  + adsOffset, 15);
            canShowAd = Mathf.FloorToInt(minutesSinceStarted / timeWhenToshowAd) >= 1f;


            // loadingAd blocks a second request while one is pending; the load, fail and open
            // handlers clear it so a later tick can request again.
            if (!adLoaded && !loadingAd && timeOffAds <= 0)
            {
                loadingAd = true;
                RequestInterstitial();
            }
            yield return new WaitForSeconds(10.0f);
        }
    }

    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

               // The previous interstitial is destroyed before it is replaced, and the handlers
               // below are attached to the new object only.
               if (interstitial != null)
                   interstitial.Destroy();

               interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);


               GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
                   .AddTestDevice("YOUR_TEST_DEVICE_ID")
                   .Build();
               interstitial.LoadAd(request);

               interstitial.OnAdClosed += HandleOnAdClosed;
               interstitial.OnAdFailedToLoad += HandleOnAdClosed;
               interstitial.OnAdFailedToLoad += (a, b) =>
               {
               };

               interstitial.OnAdLoaded += HandleOnAdLoaded;

               interstitial.OnAdOpening += HandleOnAdClosed;
               // Opening an ad restarts the interval clock, so the next interval counts from when
               // this ad appeared.
               interstitial.OnAdOpening += (a, b) =>
               {
                   adLoaded = false;
                   loadingAd = false;
                   addShown = true;
                   timeSinceLevelLoadedAd = Time.realtimeSinceStartup;
               };
        

    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        adLoaded = false;
        loadingAd = false;
        addShown = true;
    }
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        savedInterstitial = interstitial;
        adLoaded = true;
        loadingAd = false;
    }

    public static void showAnAd()
    {
       
        if(instance)
        instance.showAd();
    }

    void LateUpdate()
    {
        // realTimeAd is the seconds since the last ad, or since Start; the coroutine turns it into
        // minutes.
        realTimeAd = Time.realtimeSinceStartup - timeSinceLevelLoadedAd;

        // The time off ads runs down in real time and stops at exactly 0. It is saved every 10
        // seconds and once more when it reaches 0.
        float passed = Time.realtimeSinceStartup - realTime;
        if (!isZero)
        {
            // timeOffAds is in minutes and passed is in seconds, so 20 minutes after a half-second
            // frame becomes about 19.9917. The clamp makes it land on exactly 0 rather than below.
            timeOffAds = Mathf.Max(timeOffAds - passed / 60f, 0);
            timeToSaveTimeLeft += passed;
            if (timeToSaveTimeLeft >= 10 || timeOffAds == 0)
            {
                timeToSaveTimeLeft = 0;
                setTimeLeft();
            }
            isZero = timeOffAds == 0;
        }
        // Updated every frame even after counting stops, so a reward that clears isZero counts
        // only from then on.
        realTime = Time.realtimeSinceStartup;
    }

    public void showAd()
    {
        // All four checks must pass; otherwise the call does nothing and the loaded ad waits for a
        // later call.
        if (canShowAd && adLoaded && interstitial != null && timeOffAds <= 0)
        {
            
            timeSinceLevelLoadedAd = Time.realtimeSinceStartup;
            realTimeAd = 0;
            
            adsShown++;
            addShown = false;
           
           // Each ad shown lengthens the interval by 2.5, then 3.5, then 4.5 minutes, giving 3,
           // 5.5, 9, 13.5 and then 15 once the coroutine's cap applies.
           dAdsOffset += 2.5f;
           if (adsShown > 1)
           {
             dAdsOffset += 1f;
           }
           if (adsShown > 2)
           {
             dAdsOffset += 1f;
           }


            interstitial.Show();
        }
    }

    public GameObject waitAdScreen;
    private IEnumerator showCore()
    {

        waitAdScreen.SetActive(true); 
        yield return new WaitForSeconds(0.5f);
        interstitial.Show();
        yield return new WaitForSeconds(0.2f);
        waitAdScreen.SetActive(false);
        yield return null;

    }


    public GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;
    public static bool rewardedLoaded;
    public static bool rewardedLoading;

    [SerializeField]
    public static float timeOffAds=0;
    public void RequestRewarded()
    {
        rewardedLoading = true;
        rewardedLoaded = false;
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

        rewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;




        // RewardBasedVideoAd.Instance is one shared object, so first keeps the handlers from being
        // added again on each request.
        if (first)
        {
            rewardBasedVideo.OnAdClosed += HandleOnAdClosedR;
            rewardBasedVideo.OnAdFailedToLoad += HandleOnAdFailed;
            rewardBasedVideo.OnAdLoaded += HandleOnAdLoadedR;
            rewardBasedVideo.OnAdOpening += HandleOnAdClosedR;
            rewardBasedVideo.OnAdOpening += (a, b) =>
            {

            };
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            first = false;
        }
        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
           .AddTestDevice("YOUR_TEST_DEVICE_ID")
           .Build();
        rewardBasedVideo.LoadAd(request, adUnitId);


    }
    private bool  first=true;

    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;


        // The reward sets 20 ad-free minutes whatever type and amount it carries. Clearing isZero
        // restarts the LateUpdate countdown, and the value is saved at once.
        timeOffAds = 20;


        Reward_ed.dis.timeLeftTxt.text = "Ads are Disabled";
        isZero = false;
        setTimeLeft();
        rewardedLoaded = false;
        rewardedLoading = false;
    }

    public void HandleOnAdClosedR(object sender, System.EventArgs args)
    {
        rewardedLoading = false;
    }
    public void HandleOnAdFailed(object sender, System.EventArgs args)
    {
        popMessage.show("Failed to load, try again", popMessage.type.alert);
        rewardedLoading = false;
    }
    public void HandleOnAdLoadedR(object sender, System.EventArgs args)
    {
        // The video is shown only if the object at Reward_ed.dis is still active; otherwise it is
        // not shown and both flags are cleared.
        if (Reward_ed.dis.gameObject.activeInHierarchy)
        {
            rewardBasedVideo.Show();
            rewardedLoading = false;
            rewardedLoaded = true;
        }
        else
        {
            rewardedLoading = false;
            rewardedLoaded = false;
        }
    }


    public void showRewarded()
    {
        // The exact comparison works because LateUpdate clamps the countdown to 0; while ad-free
        // time remains, the call does nothing.
        if (timeOffAds == 0)
        {
            popMessage.show("Loading, please wait", popMessage.type.normal);
            RequestRewarded();
        }
    }
}
