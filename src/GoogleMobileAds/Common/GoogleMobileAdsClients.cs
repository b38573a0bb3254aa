/*
 * Interfaces for platform-specific ad clients: an ad loader, custom native template ads,
 * interstitials and SDK initialisation with an app id. Callers start work through methods such as
 * LoadAd and learn results through EventHandler events, with load failures carried in
 * AdFailedToLoadEventArgs. The interstitial members cover one ad from creation for an ad unit id
 * through loading, a readiness check, showing and destruction.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {

    public interface IAdLoaderClient {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
        void LoadAd(AdRequest request);
    }

    public interface ICustomNativeTemplateClient {
        string GetTemplateId();
        /// <summary>
        /// Image assets come back as raw bytes and text assets as strings, both looked up by asset
        /// name.
        /// </summary>
        byte[] GetImageByteArray(string key);
        List<string> GetAvailableAssetNames();
        string GetText(string key);
        void PerformClick(string assetName);
        void RecordImpression();
    }

    public interface IInterstitialClient {
        event EventHandler<EventArgs> OnAdLoaded;
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<EventArgs> OnAdOpening;
        event EventHandler<EventArgs> OnAdClosed;
        event EventHandler<EventArgs> OnAdLeavingApplication;
        void CreateInterstitialAd(string adUnitId);
        void LoadAd(AdRequest request);
        bool IsLoaded();
        void ShowInterstitial();
        void DestroyInterstitial();
    }

    public interface IMobileAdsClient {
        void Initialize(string appId);
    }
}
