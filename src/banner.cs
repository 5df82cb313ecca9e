using UnityEngine;

public class banner : MonoBehaviour
{
    private GoogleMobileAds.Api.BannerView bannerView;
    private bool loaded = false;
    public void Start()
    {
        // Render a banner ad on screen
        GoogleMobileAds.Api.MobileAds.Initialize("YOUR_ADMOB_APP_ID");
        RequestBanner();

    }
    private void RequestBanner()
    {
              string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        bannerView = new GoogleMobileAds.Api.BannerView(adUnitId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);

        // The banner stays hidden after creation; it is shown only in OnEnable, and only after it
        // has loaded.
        bannerView.Hide();

        bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
              bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is clicked.
              bannerView.OnAdOpening += HandleOnAdOpened;
        // Called when the user returned from the app after an ad click.
              bannerView.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
              bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
              .AddTestDevice("YOUR_TEST_DEVICE_ID")
              .Build();
         bannerView.LoadAd(request);
    }

   


    void OnEnable()
    {
        // The banner shows only when it has loaded and no reward period is active; a load
        // finishing while enabled does not show it until the next enable.
        if (loaded && a_d.timeOffAds == 0)
        {
            bannerView.Show();
        }
            
    }
    void OnDisable()
    {
        // bannerView is null if OnDisable runs before Start has created it.
        if (bannerView!=null)
            bannerView.Hide();


    }
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        loaded = true;
    }

    public void HandleOnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
    }

    public void HandleOnAdOpened(object sender, System.EventArgs args)
    {
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
    }

    public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
    }

    
}
