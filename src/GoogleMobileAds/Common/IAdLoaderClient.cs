/*
 * Three contracts for the ads layer. A loader takes an AdRequest and reports failure, or a loaded
 * custom native template, through events. A template gives asset names, its id, and image bytes or
 * text by key, and reports clicks and impressions. App-wide settings cover initialisation, volume,
 * mute and iOS pause on background.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    public interface ICustomNativeTemplateClient
    {
        List<String> GetAvailableAssetNames();

        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }

    public interface IMobileAdsClient
    {
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);

        void SetiOSAppPauseOnBackground(bool pause);
    }
}
