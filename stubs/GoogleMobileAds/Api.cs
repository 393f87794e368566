// Stand-in for the Google Mobile Ads SDK (not Google's code): a plain ad network. A load is
// answered on a later step of the engine's clock and fills or fails; a shown video is watched to
// its reward or closed early. AdNetwork holds those choices and a log of what the ads did.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api {

    /// <summary>The stand-in's controls, set by a run or a test.</summary>
    public static class AdNetwork {
        public static bool fill = true;
        public static bool watchToEnd = true;
        public static float loadSeconds = 1f;
        /// <summary>Lines such as "interstitial loaded", "video shown", "banner hidden".</summary>
        public static readonly List<string> log = new List<string>();

        internal static void Add(string line) {
            log.Add(line);
            Console.WriteLine("[ads] " + line);
        }
    }

    public static class MobileAds {
        public static void Initialize(string appId) { AdNetwork.Add("initialized " + appId); }
    }

    public class AdFailedToLoadEventArgs : EventArgs {
        public string Message { get; set; }
    }

    public class Reward : EventArgs {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public enum Gender { Unknown, Male, Female }

    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize {
        public int Width { get; }
        public int Height { get; }
        public AdSize(int width, int height) { Width = width; Height = height; }

        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize IABBanner = new AdSize(468, 60);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);
        /// <summary>Full screen width.</summary>
        public static readonly AdSize SmartBanner = new AdSize(-1, 50);
    }

    public class AdRequest {
        public const string TestDeviceSimulator = "SIMULATOR";

        public List<string> TestDevices { get; } = new List<string>();
        public List<string> Keywords { get; } = new List<string>();
        public Gender Gender { get; private set; }
        public DateTime? Birthday { get; private set; }
        public bool? TagForChildDirectedTreatment { get; private set; }
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public class Builder {
            AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
            public Builder AddKeyword(string keyword) { request.Keywords.Add(keyword); return this; }
            public Builder SetGender(Gender gender) { request.Gender = gender; return this; }
            public Builder SetBirthday(DateTime birthday) { request.Birthday = birthday; return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { request.TagForChildDirectedTreatment = tag; return this; }
            public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
            public AdRequest Build() { return request; }
        }
    }

    /// <summary>What the three ad formats share: a load that fills or fails, and the events.</summary>
    public abstract class AdBase {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected bool loaded;
        protected abstract string kind { get; }

        public bool IsLoaded() { return loaded; }

        protected void Load(AdRequest request, string adUnitId, bool usable = true) {
            if (request == null) throw new ArgumentNullException(nameof(request));
            AdNetwork.Add(kind + " requested " + adUnitId);
            Engine.Schedule(AdNetwork.loadSeconds, () => {
                if (AdNetwork.fill && usable) {
                    loaded = true;
                    AdNetwork.Add(kind + " loaded");
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                } else {
                    AdNetwork.Add(kind + " failed to load");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = usable ? "No fill" : "Ad object already used" });
                }
            });
        }

        /// <summary>Opens a loaded full-screen ad; it closes on the next step.</summary>
        protected void Open(Action beforeClose) {
            if (!loaded) return;
            loaded = false;
            AdNetwork.Add(kind + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Engine.Schedule(0f, () => {
                beforeClose?.Invoke();
                AdNetwork.Add(kind + " closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    /// <summary>Used once: after a show, a load on the same object fails.</summary>
    public class InterstitialAd : AdBase {
        string adUnitId;
        bool used;
        protected override string kind { get { return "interstitial"; } }

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Load(request, adUnitId, !used); }
        public void Show() { used |= loaded; Open(null); }
    }

    public class RewardBasedVideoAd : AdBase {
        public event EventHandler<Reward> OnAdRewarded;
        protected override string kind { get { return "video"; } }

        public void LoadAd(AdRequest request, string adUnitId) { Load(request, adUnitId); }

        /// <summary>Watched to the end (the reward comes before the close) or closed early, as AdNetwork.watchToEnd says.</summary>
        public void Show() {
            Open(() => {
                if (!AdNetwork.watchToEnd) return;
                AdNetwork.Add("video rewarded");
                OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            });
        }
    }

    public class BannerView : AdBase {
        string adUnitId;
        protected override string kind { get { return "banner"; } }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
            this.adUnitId = adUnitId;
            AdNetwork.Add("banner " + adSize.Width + "x" + adSize.Height + " at " + position);
        }

        public void LoadAd(AdRequest request) { Load(request, adUnitId); }
        public void Show() { AdNetwork.Add("banner shown"); }
        public void Hide() { AdNetwork.Add("banner hidden"); }
    }
}
