// Stand-in for Audience Network (AudienceNetwork): no network. A load with a non-empty placement
// id succeeds and one with an empty id fails, on a later frame; a shown interstitial logs its
// impression and closes on later frames.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50
    }

    public enum AdPosition
    {
        TOP,
        BOTTOM
    }

    public static class AdSettings
    {
        /// <summary>
        /// Records nothing, whereas the Audience Network SDK adds the id to its test devices.
        /// </summary>
        public static void AddTestDevice(string deviceId)
        {
        }
    }

    public abstract class Ad : IDisposable
    {
        protected readonly string placementId;
        protected bool loaded;

        protected Ad(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
        }

        /// <summary>
        /// Frees nothing, unlike the SDK, where Dispose releases the native ad.
        /// </summary>
        public void Dispose()
        {
        }

        protected void Load(Action didLoad, Action<string> didFail)
        {
            Engine.Later(() =>
            {
                if (string.IsNullOrEmpty(placementId))
                {
                    didFail?.Invoke("placement id is empty");
                }
                else
                {
                    loaded = true;
                    didLoad?.Invoke();
                }
            });
        }

        // Shows a loaded ad: its impression on the next frame, then the close.
        protected void Show(string kind, Action impression, Action close)
        {
            if (!loaded)
            {
                Engine.Write("Audience Network: " + kind + " " + placementId + " is not loaded");
                return;
            }
            loaded = false;
            Engine.Write("Audience Network: shows " + kind + " " + placementId);
            Engine.Later(() => impression?.Invoke());
            Engine.Later(() => close?.Invoke(), 30);
        }
    }

    public class AdView : Ad
    {
        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;

        public AdView(string placementId, AdSize size) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => AdViewDidLoad?.Invoke(), e => AdViewDidFailWithError?.Invoke(e));
        }

        /// <summary>
        /// Only writes a line, whereas the SDK's Show places the banner view on screen at that
        /// position.
        /// </summary>
        public void Show(AdPosition position)
        {
            Engine.Write("Audience Network: banner " + placementId + " shows at the " + position);
        }
    }

    public class InterstitialAd : Ad
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdWillLogImpression;
        public Action InterstitialAdDidClose;

        public InterstitialAd(string placementId) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => InterstitialAdDidLoad?.Invoke(), e => InterstitialAdDidFailWithError?.Invoke(e));
        }

        public void Show()
        {
            Show("interstitial", () => InterstitialAdWillLogImpression?.Invoke(), () => InterstitialAdDidClose?.Invoke());
        }
    }

    public class RewardedVideoAd : Ad
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdWillLogImpression;
        public Action RewardedVideoAdDidClick;

        public RewardedVideoAd(string placementId) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => RewardedVideoAdDidLoad?.Invoke(), e => RewardedVideoAdDidFailWithError?.Invoke(e));
        }

        public void Show()
        {
            Show("rewarded video", () => RewardedVideoAdWillLogImpression?.Invoke(), null);
        }
    }
}
