/*
 * Drives the ad and analytics managers found in the loaded scene and checks the lines they leave
 * in AdNetwork.log and FirebaseAnalytics.log, and the warning popups they put under the canvas.
 * The tests move the engine clock themselves. Engine.Advance lets requested ads load and timed
 * callbacks fire. Engine.Step(0f) runs one frame with no time passing, so callbacks queued with no
 * delay on an earlier frame run. The logs and switches are static and outlive each test, so exact
 * comparisons clear a log first, and the ConfigManager and BufferManager switches changed inside
 * try blocks are put back in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>
/// The ads and analytics jobs, one test each, through the scene's AdmobManager and AnalyticManager.
/// </summary>
public class AdsJobTests : SceneTest {
    [Fact]
    public void StartInitialisesTheSdkAndRequestsBothAds() {
        // The log is checked before the clock moves, so it holds only the calls made while the
        // scene started; the two ads count as loaded only after Advance(1f).
        Assert.Equal(new[] { "initialized YOUR_ANDROID_APP_ID", "interstitial requested YOUR_ANDROID_INTERSTITIAL_ID",
            "video requested YOUR_ANDROID_VIDEO_ID" }, AdNetwork.log);
        Engine.Advance(1f);
        Assert.True(AdmobManager.Instance.CheckAds());
        Assert.True(AdmobManager.Instance.CheckVideo());
    }

    [Fact]
    public void InterstitialLoadFailureShowAndCloseReachAnalytics() {
        // With fill off, the request made at start fails during this Advance; the manual request
        // after fill is back succeeds, which gives the Failed-then-Success order asserted below.
        AdNetwork.fill = false;
        Engine.Advance(1f);
        AdNetwork.fill = true;
        AdmobManager.Instance.RequestInterstitial();
        Engine.Advance(1f);
        AdmobManager.Instance.ShowInterstitial();
        // Runs the callbacks queued by the show in the same frame, so the open and close events
        // reach analytics without moving the clock.
        Engine.Step(0f);
        Assert.Contains("interstitial shown", AdNetwork.log);
        Assert.Equal(new[] { "event AdmobInterRequestFailed", "event AdmobInterRequestSuccess", "event AdmobInterOpen",
            "event AdmobInterClosed" }, FirebaseAnalytics.log.Where(l => l.StartsWith("event AdmobInter")));
    }

    [Fact]
    public void RewardedVideoReportsSuccessSkipErrorAndNotDone() {
        var results = new List<AdsCallback.RESULT>();
        Action<AdsCallback> callback = r => results.Add(r.result);
        Engine.Advance(1f);
        AdmobManager.Instance.ShowRewardBasedVideo(callback);
        Engine.Step(0f);
        // Lets the video preloaded when the first one closed finish loading, so the second show
        // has a video to play.
        Engine.Advance(1f);
        AdNetwork.watchToEnd = false;
        AdmobManager.Instance.ShowRewardBasedVideo(callback);
        // Fill is turned off only after the second show, so the video requested when that show
        // closes fails to load.
        AdNetwork.fill = false;
        Engine.Step(0f);
        AdmobManager.Instance.ShowRewardBasedVideo(callback);
        Engine.Advance(1f);
        Assert.Equal(new[] { AdsCallback.RESULT.SUCCESS, AdsCallback.RESULT.SKIP, AdsCallback.RESULT.NOT_DONE,
            AdsCallback.RESULT.ERROR }, results);
        // At start, on each close (preload) and at once after the failed load.
        Assert.Equal(4, AdNetwork.log.Count(l => l.StartsWith("video requested")));
        Assert.Equal(new[] { "event AdmobVideoLoaded", "event AdmobVideoOpen", "event AdmobVideoSuccess", "event AdmobVideoLoaded",
            "event AdmobVideoOpen", "event AdmobVideoSkipped" }, FirebaseAnalytics.log.Where(l => l.StartsWith("event AdmobVideo")));
    }

    [Fact]
    public void BannerHasTheChosenSizeAndPositionAndShowsAndHides() {
        // Start runs only on the next Step, so the size and position set between LoadScene and
        // Step(0f) are in place before the manager starts.
        Engine.Reset();
        ConfigManager.LOADED_ALL = false;
        Engine.LoadScene(Scenes.Menu);
        AdmobManager.Instance.adSizeType = AdBannerSize.Leaderboard;
        AdmobManager.Instance.admobPosition = AdPosition.Bottom;
        Engine.Step(0f);
        AdNetwork.log.Clear();
        AdmobManager.Instance.ShowBanner();
        Engine.Advance(1f);
        AdmobManager.Instance.HideBanner();
        // The log was cleared after start-up, so banner[0] is the size-and-position line from
        // ShowBanner; Skip(2) passes over it and the line after it.
        string[] banner = AdNetwork.log.Where(l => l.StartsWith("banner")).ToArray();
        Assert.Equal("banner 728x90 at Bottom", banner[0]);
        Assert.Equal(new[] { "banner shown", "banner loaded", "banner hidden" }, banner.Skip(2));
    }

    [Fact]
    public void AnalyticsCallsReachFirebase() {
        FirebaseAnalytics.log.Clear();
        AnalyticManager.Instance.ReportEvent("Tap", "Store");
        // The event name is followed by key=value for each pair, while ReportEvent with one value
        // logs it as val=.
        AnalyticManager.ReportEventParam("VIP_Get", "VIPLevel", "2");
        AnalyticManager.SetScreen(ScreenName.Store);
        AnalyticManager.SetUserProperty("AccountLevel", "3");
        Assert.Equal(new[] { "event Tap val=Store", "event VIP_Get VIPLevel=2", "screen Store", "property AccountLevel=3" },
            FirebaseAnalytics.log);
    }
}

/// <summary>
/// The outcome and gate rules of the ads and analytics.
/// </summary>
public class AdsRuleTests : SceneTest {
    /// <summary>
    /// The warning texts the popups show: the first for shows up to the third failure, the second
    /// once a new request is made.
    /// </summary>
    const string NotLoaded = "Video is not loaded, please check your internet connection.";
    const string StillNotLoaded = "Video is still not loaded, attempting to request a new one.";

    static int Requests(string kind) {
        return AdNetwork.log.Count(l => l.StartsWith(kind + " requested"));
    }

    [Fact]
    public void NotDoneWarnsInTheMenuAndInGameAndRequestsAfterMoreThanThreeFailedShows() {
        AdmobManager ads = AdmobManager.Instance;
        AdNetwork.fill = false;
        for (int i = 0; i < 3; i++)
            ads.ShowRewardBasedVideo(null);
        // After three failed shows, the popup still offers an OK button.
        Assert.Equal(NotLoaded, TextAt("Canvas/PopUpWarning/Text"));
        Assert.NotNull(GameObject.Find("Canvas/PopUpWarning/BtnOk"));
        ads.ShowRewardBasedVideo(null);
        // The fourth failed show switches the text, drops the button, and the popup closes itself
        // within the 3 seconds advanced below.
        Assert.Equal(StillNotLoaded, TextAt("Canvas/PopUpWarning/Text"));
        Assert.Null(GameObject.Find("Canvas/PopUpWarning/BtnOk"));
        Engine.Advance(3f);
        Assert.Null(GameObject.Find("Canvas/PopUpWarning"));

        // The manager outlives the scene load and the fourth show in the menu restarted the count,
        // so this first in-game show counts as one and shows NotLoaded with no input blocker.
        Engine.LoadScene(Scenes.Ingame);
        ads.ShowRewardBasedVideo(null);
        Assert.Equal(NotLoaded, TextAt("Canvas/PopUpMisc/Text"));
        Assert.Null(GameObject.Find("Canvas/InputBlocker"));
        // Together with the show above, this brings the count to four, so the last show makes a
        // request and blocks input.
        for (int i = 0; i < 3; i++)
            ads.ShowRewardBasedVideo(null);
        Assert.Equal(StillNotLoaded, TextAt("Canvas/PopUpMisc/Text"));
        Assert.NotNull(GameObject.Find("Canvas/InputBlocker"));
        // The request restarted the count.
        ads.ShowRewardBasedVideo(null);
        Assert.Equal(NotLoaded, TextAt("Canvas/PopUpMisc/Text"));
        Engine.Advance(3f);
        Assert.Null(GameObject.Find("Canvas/InputBlocker"));
    }

    [Fact]
    public void InterstitialReloadsTenSecondsAfterAShowOnlyWithShowTypeOne() {
        AdmobManager ads = AdmobManager.Instance;
        Engine.Advance(1f);
        ads.ShowInterstitial();
        // Advance steps to each due timer, so the reload fires exactly 10 s after the show: 9.9 s
        // leaves one request, 10.1 s gives the second.
        Engine.Advance(9.9f);
        Assert.Equal(1, Requests("interstitial"));
        Engine.Advance(0.2f);
        Assert.Equal(2, Requests("interstitial"));
        Engine.Advance(1f);
        Assert.True(ads.CheckAds());
        // With showType 0 the interstitial is still shown, a second time in all, but 11 s later no
        // new request has been made.
        ads.admobConfig.showType = 0;
        ads.ShowInterstitial();
        Engine.Advance(11f);
        Assert.Equal(2, AdNetwork.log.Count(l => l == "interstitial shown"));
        Assert.Equal(2, Requests("interstitial"));
    }

    [Fact]
    public void InterstitialIsNotRequestedAgainWhileOneLoads() {
        // Start-up already requested an interstitial that is still loading, so this call adds
        // neither a request nor a second load.
        AdmobManager.Instance.RequestInterstitial();
        Engine.Advance(1f);
        Assert.Equal(1, Requests("interstitial"));
        Assert.Equal(1, AdNetwork.log.Count(l => l == "interstitial loaded"));
    }

    [Fact]
    public void AdsSwitchAndInterShowGateTheInterstitial() {
        AdmobManager ads = AdmobManager.Instance;
        Engine.Advance(1f);
        ads.admobConfig.interShow = false;
        ads.ShowInterstitial();
        Assert.DoesNotContain("interstitial shown", AdNetwork.log);
        ads.admobConfig.interShow = true;
        // With ads switched off, ShowInterstitial and RequestInterstitial do nothing, while
        // ShowInterstitialDirect still shows the ad.
        ConfigManager.isAdsEnabled = false;
        try {
            ads.ShowInterstitial();
            Assert.DoesNotContain("interstitial shown", AdNetwork.log);
            ads.ShowInterstitialDirect();
            Assert.Contains("interstitial shown", AdNetwork.log);
            ads.RequestInterstitial();
            Assert.Equal(1, Requests("interstitial"));
        } finally {
            ConfigManager.isAdsEnabled = true;
        }
    }

    [Fact]
    public void BannerShowsOnlyWithBannerShowAndHidesOnLoadWithHideBannerLoaded() {
        AdmobManager ads = AdmobManager.Instance;
        AdNetwork.log.Clear();
        ads.admobConfig.bannerShow = false;
        // With bannerShow off, nothing at all reaches the ad log.
        ads.ShowBanner();
        Assert.Empty(AdNetwork.log);
        ads.admobConfig.bannerShow = true;
        // With hideBannerLoaded set, the banner hides itself once it loads, without any call to
        // HideBanner.
        ads.hideBannerLoaded = true;
        ads.ShowBanner();
        Engine.Advance(1f);
        Assert.Equal(new[] { "banner shown", "banner loaded", "banner hidden" },
            AdNetwork.log.Where(l => l.StartsWith("banner")).Skip(2));
    }

    [Fact]
    public void AnalyticsIsOffWhileAnalyticVersionIsAboveTheSavesStartVersion() {
        // A start version of 2.1.34 keeps reports from Firebase, even after a second of clock;
        // 2.2.0 lets them through, so the gate lies between the two.
        ConfigManager.DATA_GAMESAVE["startVersion"] = "2.1.34";
        ConfigManager.SaveGame();
        Start();
        AnalyticManager.Instance.ReportEvent("A");
        AnalyticManager.ReportEventParam("B");
        Engine.Advance(1f);
        Assert.DoesNotContain(FirebaseAnalytics.log, l => l.StartsWith("event"));

        ConfigManager.DATA_GAMESAVE["startVersion"] = "2.2.0";
        ConfigManager.SaveGame();
        Start();
        AnalyticManager.ReportEventParam("B");
        Assert.Contains("event B", FirebaseAnalytics.log);
    }

    [Fact]
    public void DebugSessionReportsOnlyWithDebugTrackingAndATPrefix() {
        FirebaseAnalytics.log.Clear();
        ConfigManager.debugLoginId = 0;
        try {
            // With debugLoginId 0 but no debug tracking, A and B log nothing; tracking on gives
            // t_A and t_B, and with debugLoginId -1 the active testBuild object gives t_C.
            AnalyticManager.Instance.ReportEvent("A");
            AnalyticManager.ReportEventParam("B");
            BufferManager.debugTracking = true;
            AnalyticManager.Instance.ReportEvent("A");
            AnalyticManager.ReportEventParam("B");
            ConfigManager.debugLoginId = -1;
            SceneLoadingBar.instance.testBuild.SetActive(true);
            AnalyticManager.Instance.ReportEvent("C");
            Assert.Equal(new[] { "event t_A", "event t_B", "event t_C" }, FirebaseAnalytics.log);
        } finally {
            ConfigManager.debugLoginId = -1;
            BufferManager.debugTracking = false;
        }
    }

    [Fact]
    public void EventNamesAreCleanedAndCutAndParametersTakenInPairs() {
        string forty = new string('a', 40);
        FirebaseAnalytics.log.Clear();
        // Each character that is not a letter or digit becomes _, so "Ad show-1!" logs as
        // Ad_show_1_ and "x y" as x_y.
        AnalyticManager.Instance.ReportEvent("Ad show-1!", "x y");
        AnalyticManager.Instance.ReportEvent(forty);
        // A 40-character name is logged whole, but this 45-character one is cut to its first 39.
        AnalyticManager.Instance.ReportEvent(forty + "bcdef");
        // The 50-character name is cleaned and cut to 39 characters (Sale_Pack_ and 29 a's);
        // parameters are read in pairs, so the trailing "odd" is dropped.
        AnalyticManager.ReportEventParam("Sale.Pack " + forty, "PackSku", "p1", "Slot", "2", "odd");
        AnalyticManager.ReportEventParam("NoParams", null);
        Assert.Equal(new[] { "event Ad_show_1_ val=x_y", "event " + forty, "event " + forty.Substring(0, 39),
            "event Sale_Pack_" + forty.Substring(0, 29) + " PackSku=p1 Slot=2", "event NoParams" }, FirebaseAnalytics.log);
    }

    [Fact]
    public void OneManagerLivesOnAcrossScenes() {
        AdmobManager ads = AdmobManager.Instance;
        Engine.LoadScene(Scenes.Ingame);
        Engine.LoadScene(Scenes.Menu);
        Engine.Step(0f);
        // LoadScene keeps objects marked DontDestroyOnLoad, so the menu's own manager does not
        // survive next to the kept one: exactly one instance remains, the same as before.
        Assert.Same(ads, Assert.Single(UnityEngine.Object.FindObjectsOfType<AdmobManager>()));
        Assert.Same(ads, AdmobManager.Instance);
        // The SDK was initialised only once across both scene loads, and ads still load
        // afterwards.
        Assert.Single(AdNetwork.log, l => l.StartsWith("initialized"));
        Engine.Advance(1f);
        Assert.True(ads.CheckAds());
    }
}
