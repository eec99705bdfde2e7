// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no network. A load with a non-empty unit
// id succeeds and one with an empty id fails, on a later frame; a shown ad opens and closes on
// later frames, and a rewarded video rewards before it closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Records no device and returns the same builder, whereas the Google Mobile Ads
            /// builder adds the id to the request's test devices.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    static class Network
    {
        // Frames a shown ad stays open.
        internal const int ShowFrames = 30;

        internal static void Load(string kind, string unitId, Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            Engine.Later(() =>
            {
                if (string.IsNullOrEmpty(unitId))
                {
                    failed(new AdFailedToLoadEventArgs { Message = kind + " ad unit id is empty" });
                }
                else
                {
                    loaded();
                }
            });
        }
    }

    public class BannerView
    {
        readonly string unitId;
        readonly AdPosition position;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            unitId = adUnitId;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Network.Load("banner", unitId, () =>
            {
                Engine.Write("Google Mobile Ads: banner " + unitId + " shows at the " + position);
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, e => OnAdFailedToLoad?.Invoke(this, e));
        }
    }

    public class InterstitialAd
    {
        readonly string unitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            unitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Network.Load("interstitial", unitId, () =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, e => OnAdFailedToLoad?.Invoke(this, e));
        }

        public void Show()
        {
            if (!loaded)
            {
                Engine.Write("Google Mobile Ads: interstitial " + unitId + " is not ready");
                return;
            }
            loaded = false;
            Engine.Write("Google Mobile Ads: shows interstitial " + unitId);
            Engine.Later(() => OnAdOpening?.Invoke(this, EventArgs.Empty));
            Engine.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty), Network.ShowFrames);
        }

        /// <summary>
        /// Releases nothing here, unlike the plugin, where Destroy frees the native interstitial.
        /// </summary>
        public void Destroy()
        {
        }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        string unitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// Never raised in this stub; the plugin raises it when a click on the ad leaves the app.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        internal static void Forget()
        {
            instance = null;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            unitId = adUnitId;
            Network.Load("rewarded video", adUnitId, () =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, e => OnAdFailedToLoad?.Invoke(this, e));
        }

        public void Show()
        {
            if (!loaded)
            {
                Engine.Write("Google Mobile Ads: rewarded video is not ready");
                return;
            }
            loaded = false;
            Engine.Write("Google Mobile Ads: shows rewarded video " + unitId);
            Engine.Later(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
            });
            Engine.Later(() =>
            {
                // The reward is always one "continue", whereas the plugin reports the type and
                // amount set for the ad unit.
                OnAdRewarded?.Invoke(this, new Reward { Type = "continue", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }, Network.ShowFrames);
        }
    }
}
