/*
 * Loads and shows AdMob banner, interstitial and rewarded video ads from one scene object that
 * survives scene loads, and reports the outcome of each rewarded video to the caller through an
 * AdsCallback. Awake sets the unit IDs and builds the ad objects, and Start initializes the SDK
 * and issues the first interstitial and video requests. Every load uses a new ad object and a
 * request from createAdRequest. The isRequesting flags block a second load while one is pending,
 * until a loaded or failed event clears them. Video results pass from the SDK events through
 * isVideoSuccess to the stored CoinCallback, which the close and failure handlers clear after
 * reporting.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;

public class AdmobManager : Singleton<AdmobManager>
{
    /// <summary>
    /// Each entry is added as a test device to every request built by createAdRequest.
    /// </summary>
    public string[] testDeviceIds;

    /// <summary>
    /// Result handler for the current rewarded video. ShowRewardBasedVideo sets it, and
    /// HandleVideoClosed and HandleVideoFailedToLoad call it and then clear it.
    /// </summary>
    private Action<AdsCallback> CoinCallback;

    /// <summary>
    /// RequestBanner reads BANNER_ID. Awake overwrites APP_ID, VIDEO_ID and INTERSTITIAL_ID with
    /// the Android values below, so inspector values on those three never reach the SDK.
    /// </summary>
    public string BANNER_ID;
    public string BANNER_ID_IOS;
    public string INTERSTITIAL_ID;
    public string VIDEO_ID;
    public string APP_ID;

    private string ANDROID_INTERSTITIAL_ID = "YOUR_ANDROID_INTERSTITIAL_ID";
    private string ANDROID_VIDEO_ID = "YOUR_ANDROID_VIDEO_ID";
    private string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID";

    private string IOS_INTERSTITIAL_ID = "YOUR_IOS_INTERSTITIAL_ID";
    private string IOS_VIDEO_ID = "YOUR_IOS_VIDEO_ID";
    private string IOS_APP_ID = "YOUR_IOS_APP_ID";

    /// <summary>
    /// When hideBannerLoaded is true, HandleAdLoaded hides the banner as soon as it loads, and it
    /// stays hidden until ShowBanner runs again.
    /// </summary>
    [Space(5)]
    public bool hideBannerLoaded = false;

    public AdmobConfig admobConfig;
    public AdPosition admobPosition;
    public AdBannerSize adSizeType;

    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd videoAds;

    private AdSize adSize;
    #region INIT
    public override void Awake()
    {
        base.Awake();
        // These assignments have no platform condition, so every platform gets the Android IDs,
        // and they run before the duplicate check.
        APP_ID = ANDROID_APP_ID;
        VIDEO_ID = ANDROID_VIDEO_ID;
        INTERSTITIAL_ID = ANDROID_INTERSTITIAL_ID;
        DontDestroyOnLoad(gameObject);
        var managers = FindObjectsOfType<AdmobManager>();
        // The manager that woke first stays; a later one (from a scene that holds one) goes.
        if (managers.Length > 1 && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // This interstitial gets no LoadAd call. CheckAds therefore reports it as unloaded, and
        // Start's RequestInterstitial replaces it with one that is loading.
        interstitial = new InterstitialAd(INTERSTITIAL_ID);
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;

        NewVideoAds();
    }

    /// <summary>
    /// ActualRequestRewardBasedVideo calls this before every load, so the five handlers are always
    /// attached to the object being loaded.
    /// </summary>
    public void NewVideoAds()
    {
        videoAds = new RewardBasedVideoAd();
        videoAds.OnAdClosed += this.HandleVideoClosed;
        videoAds.OnAdFailedToLoad += this.HandleVideoFailedToLoad;
        videoAds.OnAdLoaded += this.HandleVideoLoaded;
        videoAds.OnAdOpening += this.HandleVideoOpened;
        videoAds.OnAdRewarded += this.HandleAdRewarded;
    }

    void Start()
    {
        // The SDK is initialized with the app ID set in Awake before this method makes any load
        // request.
        MobileAds.Initialize(APP_ID);

        // set file admob
        switch (adSizeType)
        {
            case AdBannerSize.Banner:
                adSize = AdSize.Banner;
                break;
            case AdBannerSize.MediumRectangle:
                adSize = AdSize.MediumRectangle;
                break;
            case AdBannerSize.IABBanner:
                adSize = AdSize.IABBanner;
                break;
            case AdBannerSize.Leaderboard:
                adSize = AdSize.Leaderboard;
                break;
            case AdBannerSize.SmartBanner:
                adSize = AdSize.SmartBanner;
                break;
        }

        // With showType 1, an interstitial show is attempted on start, before this method issues
        // its interstitial request.
        if (admobConfig.showType == 1)
        {
            ShowInterstitial();
        }

        RequestInterstitial();
        RequestRewardBasedVideo();
    }
    #endregion
    #region FOR CALL
    /// <summary>
    /// The banner is created and loaded on the first call only, and later calls reuse it. Show is
    /// issued right after LoadAd, without waiting for HandleAdLoaded.
    /// </summary>
    public void ShowBanner()
    {
        if (!admobConfig.bannerShow)
            return;
        if (bannerView == null)
            RequestBanner();
        bannerView.Show();
    }

    public void HideBanner()
    {
        if (bannerView != null)
            bannerView.Hide();
    }

    /// <summary>
    /// Both the global ConfigManager.isAdsEnabled switch and admobConfig.interShow must be true
    /// before InterShow runs.
    /// </summary>
    public void ShowInterstitial()
    {
        if (!ConfigManager.isAdsEnabled)
            return;
        DebugManager.Log("ShowInterstitial()");
        if (!admobConfig.interShow)
            return;

        InterShow();
    }

    public void ShowVideo()
    {
        // The callback is not replaced here, so the result goes to the callback of the last
        // ShowRewardBasedVideo if that one has not been reported yet.
        if (videoAds.IsLoaded())
        {
            videoAds.Show();
        }
    }

    public bool CheckVideo()
    {
        // Returns false when no video object exists or the current one has not loaded.
        // RequestRewardBasedVideo skips its request only on true.
        if (videoAds != null && videoAds.IsLoaded())
            return true;
        return false;
    }

    public bool CheckAds()
    {
        // RequestInterstitial uses this to avoid loading over an interstitial that is loaded and
        // waiting to be shown.
        if (interstitial != null && interstitial.IsLoaded())
            return true;
        return false;
    }

    /// <summary>
    /// The count starts a new video request once it goes above 3. Calls one to three with no loaded
    /// video show the connection popup, and the fourth requests a new video and resets the count. A
    /// successful show also resets it.
    /// </summary>
    static int maxFailedVideoShows = 3;
    int numberView = 0;
    int failedVideoShows = 0;
    /// <summary>
    /// The callback is stored before the load check, so the reward and close events of this show
    /// report to it.
    /// </summary>
    public void ShowRewardBasedVideo(Action<AdsCallback> CoinCallback)
    {
        this.CoinCallback = CoinCallback;
        if (videoAds.IsLoaded())
        {
            failedVideoShows = 0;
            videoAds.Show();
        }
        else
        {
            // With no loaded video, NOT_DONE is reported at once. CoinCallback is left set on this
            // path.
            AdsCallback adsCallback = new AdsCallback();
            adsCallback.result = AdsCallback.RESULT.NOT_DONE;
            adsCallback.text = "Video's loading...Please try again!";
            if (CoinCallback != null)
                CoinCallback(adsCallback);

            failedVideoShows++;
            if (failedVideoShows > maxFailedVideoShows)
            {
                RequestRewardBasedVideo();
                failedVideoShows = 0;
                // Which popup appears depends on the GUI manager that exists. The in-game path
                // also blocks input for 3 seconds, and when neither manager exists no popup is
                // shown.
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("VIDEO NOT LOADED", "Video is still not loaded, attempting to request a new one.", 3f, true, null);
                }
                else if (IngameGUIManager.instance != null)
                {
                    IngameGUIManager.instance.popUpMisc.ShowPopUp("VIDEO NOT LOADED", "Video is still not loaded, attempting to request a new one.", null);
                    IngameGUIManager.instance.BlockInputFor(3f);

                }
            }
            else
            {
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("VIDEO NOT LOADED", "Video is not loaded, please check your internet connection.");
                }
                else if (IngameGUIManager.instance != null)
                {
                    IngameGUIManager.instance.popUpMisc.ShowPopUp("VIDEO NOT LOADED", "Video is not loaded, please check your internet connection.", null);

                }
            }

        }
    }

    /// <summary>
    /// Bypasses the isAdsEnabled and interShow gates and the delayed reload that ShowInterstitial
    /// goes through InterShow for.
    /// </summary>
    public void ShowInterstitialDirect()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            DebugManager.Log("Interstitial is not ready yet.");
        }
    }

    #endregion
    #region FUNCTION
    private void InterShow()
    {
        DebugManager.Log("InterShow()");

        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            // With showType 1, the next interstitial is requested 10 seconds after a show. Invoke
            // finds RequestInterstitial by its name string, so renaming that method stops the
            // reload without any error.
            if (admobConfig.showType == 1)
            {
                Invoke("RequestInterstitial", 10f); //time for next load
            }
        }
        else
        {
            DebugManager.Log("Interstitial is not ready yet.");
        }
    }

    /// <summary>
    /// Each call builds a new BannerView from BANNER_ID and adSize, so Start must have set adSize
    /// first.
    /// </summary>
    public void RequestBanner()
    {
        bannerView = new BannerView(BANNER_ID, adSize, admobPosition);

        // Register for ad events.
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        bannerView.OnAdOpening += this.HandleAdOpened;
        bannerView.OnAdClosed += this.HandleAdClosed;

        bannerView.LoadAd(createAdRequest());
    }

    /// <summary>
    /// Each flag is set when a load starts and cleared only by that ad type's loaded or failed
    /// handler. While it is set, a new request returns at once.
    /// </summary>
    private bool isRequestingInt;
    public bool isRequestingRewardBasedVideo;

    public void RequestInterstitial()
    {
        if (!ConfigManager.isAdsEnabled || CheckAds() ||isRequestingInt)
        {
            return;
        }
        isRequestingInt = true;

        // An interstitial object shows only once, so each load takes a new one.
        interstitial = new InterstitialAd(INTERSTITIAL_ID);
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;
        interstitial.LoadAd(createAdRequest());
    }

    /// <summary>
    /// Requests only when no loaded video is waiting. The guard against a second pending load is
    /// inside ActualRequestRewardBasedVideo.
    /// </summary>
    public void RequestRewardBasedVideo()
    {
        if (CheckVideo())
            return;

        ActualRequestRewardBasedVideo();
    }

    private void ActualRequestRewardBasedVideo()
    {
        Debug.Log("REQUEST REWARD BASED VIDEO");

        // An exception while building or loading the video is logged and not rethrown.
        try
        {
            if (isRequestingRewardBasedVideo)
            {
                return;
            }
            isRequestingRewardBasedVideo = true;

            NewVideoAds();
            videoAds.LoadAd(createAdRequest(), VIDEO_ID);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    /// <summary>
    /// A null testDeviceIds makes the foreach throw. Every request also carries the simulator, one
    /// fixed test device ID and the same keyword, targeting and extra values.
    /// </summary>
    private AdRequest createAdRequest()
    {
        AdRequest.Builder builder = new AdRequest.Builder();

        foreach (var id in testDeviceIds)
        {
            builder.AddTestDevice(id);
        }

        builder.AddTestDevice(AdRequest.TestDeviceSimulator)
                     .AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
                     .AddKeyword("game")
                     .SetGender(Gender.Male)
                     .SetBirthday(new DateTime(1985, 1, 1))
                     .TagForChildDirectedTreatment(false)
                     .AddExtra("color_bg", "9B30FF")
                     ;

        return builder.Build();
    }
    #endregion
    #region BANNER
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdLoaded event received.");

        if (hideBannerLoaded) HideBanner();
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        DebugManager.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdLeftApplication event received");
    }
    #endregion
    #region INTERSTITIAL

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialLoaded event received.");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterRequestSuccess.ToString());

        // Clearing the flag here and in the failure handler is the only way RequestInterstitial
        // can load again.
        isRequestingInt = false;
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        DebugManager.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterRequestFailed.ToString());

        isRequestingInt = false;
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialOpened event received");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterOpen.ToString());
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialClosing event received");

    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialClosed event received");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterClosed.ToString());
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialLeftApplication event received");
    }
    #endregion
    #region VIDEO ADS
    public void HandleVideoLoaded(object sender, EventArgs args)
    {
        DebugManager.Log("HandleVideoLoaded event received.");

        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoLoaded.ToString());

        // Clears the pending flag so the request made after this video closes can go ahead.
        isRequestingRewardBasedVideo = false;
    }

    public void HandleVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A load failure reports ERROR to a caller whose video has not been reported yet, once.
        AdsCallback adsCallback = new AdsCallback();
        adsCallback.result = AdsCallback.RESULT.ERROR;
        adsCallback.text = "Video is loading...Please try again!";
        if (CoinCallback != null)
            CoinCallback(adsCallback);
        CoinCallback = null;

        // The flag is cleared before the retry so the guard in ActualRequestRewardBasedVideo lets
        // the retry through. Each failure retries at once, with no delay and no limit.
        isRequestingRewardBasedVideo = false;

        RequestRewardBasedVideo();
    }


    bool isVideoSuccess = false;
    public void HandleVideoOpened(object sender, EventArgs args)
    {
        // Reset on open so that a reward from an earlier video cannot mark this one as watched.
        // HandleAdRewarded sets it and HandleVideoClosed reads it.
        isVideoSuccess = false;

        DebugManager.Log("HandleVideoOpened event received");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoOpen.ToString());
    }

    void HandleVideoClosing(object sender, EventArgs args)
    {
        DebugManager.Log("HandleVideoClosing event received");
    }

    void HandleVideoClosed(object sender, EventArgs args)
    {
        AdsCallback adsCallback = new AdsCallback();
        // The result is SUCCESS only if HandleAdRewarded fired between this video's open and
        // close, otherwise SKIP.
        adsCallback.result = isVideoSuccess ? AdsCallback.RESULT.SUCCESS : AdsCallback.RESULT.SKIP;
        if (isVideoSuccess)
        {
            AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoSuccess.ToString());
        }
        else
        {
            AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoSkipped.ToString());
        }

        if (CoinCallback != null)
            CoinCallback(adsCallback);
        // Cleared so one show reports to its caller once. A later ShowVideo sets no callback, so
        // its result goes to no one.
        CoinCallback = null;

        DebugManager.Log("HandleVideoClosed: " + adsCallback.result.ToString());

        // Loading of the next video starts right after the close.
        RequestRewardBasedVideo();
    }

    private void HandleAdRewarded(object sender, Reward reward)
    {
        DebugManager.Log("HandleAdRewarded: " + CoinCallback);

        isVideoSuccess = true;
    }

    public void HandleVideoLeftApplication(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialLeftApplication event received");
    }
    #endregion
}

/// <summary>
/// Result given to rewarded video callers. result defaults to NOT_DONE, and text stays null unless
/// the not-loaded or load-failure path sets it.
/// </summary>
public class AdsCallback
{
    public string text = null;
    public RESULT result = RESULT.NOT_DONE;

    /// <summary>
    /// The explicit values keep each member's number fixed even if the members are reordered.
    /// </summary>
    public enum RESULT
    {
        SUCCESS = 0,
        NOT_DONE = 1,
        SKIP = 2,
        ERROR = 3
    }
}
