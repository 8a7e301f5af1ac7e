// Stand-in for the ad service's SDK (GoogleMobileAds.Api): not the real package; no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // Ads are served locally, so there is nothing to set up.
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            // Test devices only matter to an ad server; there is none here.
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

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A shown full-screen ad is closed by the viewer later, so its events are raised at the start
    /// of the next frame, once the caller of Show has returned.
    /// </summary>
    internal static class AdEvents
    {
        private static readonly List<Action> _pending = new List<Action>();

        static AdEvents()
        {
            Engine.FrameStarted += Raise;
            Engine.Resetting += _pending.Clear;
        }

        public static void Later(Action action)
        {
            _pending.Add(action);
        }

        private static void Raise()
        {
            var actions = _pending.ToArray();
            _pending.Clear();
            foreach (var action in actions)
                action();
        }
    }
}
