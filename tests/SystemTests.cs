/*
 * Checks the game's service layer: the ads system with its AdMob and editor providers, the
 * initializer that brings systems up in dependency order, and the event assets. Some tests work on
 * the ads system made by Game.Open. Others build ScriptableObjects by hand, setting their fields
 * between Engine.Loading = true and false and then calling Engine.Wake. Private fields are read
 * and written by name through Game.Field and Engine.Set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Zalletra;
using Zalletra.Systems.Ads;
using Zalletra.Systems.Ads.Providers;
using Zalletra.Systems.Core;
using Zalletra.Systems.Core.Events;
using Zalletra.Systems.Handler;

public class SystemTests
{
    [Fact]
    public void AdMobPlaysEveryThirdInterstitialAndLoadsItAgain()
    {
        Game.Open();
        AdsSystem ads = GameManager.Instance.adsSystem;
        Assert.IsType<AdProvider_AdMob>(ads.activeProvider);
        Assert.True(ads.IsInterstitialAvailable("default"));
        int closed = 0;
        ads.onInterstitialClosed.Subscribe(() => closed++);

        // Only every third call shows the interstitial: right after calls 3 and 6 it is
        // unavailable, and after one Step it is closed and loaded again, so closed equals i / 3
        // (0, 0, 1, 1, 1, 2).
        for (int i = 1; i <= 6; i++)
        {
            ads.TryShowAd();
            Assert.Equal(i % 3 != 0, ads.IsInterstitialAvailable("default"));
            Game.Step();
            Assert.Equal(i / 3, closed);
            Assert.True(ads.IsInterstitialAvailable("default"));
        }

        Assert.False(ads.justOutOfBackground);
        Engine.SendPause(true);
        // A pause event sets justOutOfBackground, which was false beforehand.
        Assert.True(ads.justOutOfBackground);
    }

    [Fact]
    public void AdMobAsksForVideoAgainAfterFailedLoad()
    {
        Game.Open();
        AdsSystem ads = GameManager.Instance.adsSystem;
        // The real id is kept so it can be restored once a load with an empty identifier has
        // failed.
        var videoId = Game.Field<AdProvider_AdMob.AdIdentifier>(ads.activeProvider, "_videoId");
        Engine.Set(ads.activeProvider, "_videoId", new AdProvider_AdMob.AdIdentifier());
        ads.CacheVideo();
        Game.Step();
        Assert.False(ads.IsVideoAvailable());

        Engine.Set(ads.activeProvider, "_videoId", videoId);
        ads.CacheVideo();
        // With the real id back, the video is available right after CacheVideo, with no Step in
        // between.
        Assert.True(ads.IsVideoAvailable());
    }

    [Fact]
    public void EditorProviderShowsCanvasesWhoseButtonsReport()
    {
        Game.Open();
        Game.Click("Close");
        // The only editor provider among the opened system's providers is reused in a new ads
        // system built by hand.
        var editor = Game.Field<AdProvider[]>(GameManager.Instance.adsSystem, "_providers").OfType<AdProvider_Editor>().Single();
        var complete = ScriptableObject.CreateInstance<BoolEvent>();
        var videoClosed = ScriptableObject.CreateInstance<SimpleEvent>();
        Engine.Loading = true;
        var ads = ScriptableObject.CreateInstance<AdsSystem>();
        Engine.Set(ads, "_providers", new AdProvider[] { editor });
        ads.pauseEvent = ScriptableObject.CreateInstance<BoolEvent>();
        ads.onVideoComplete = complete;
        ads.onVideoClosed = videoClosed;
        ads.onInterstitialClosed = ScriptableObject.CreateInstance<SimpleEvent>();
        Engine.Loading = false;
        Engine.Wake(ads);
        // The editor provider is the new system's only provider, so it becomes the active one once
        // the system is woken.
        Assert.Same(editor, ads.activeProvider);
        var results = new List<bool>();
        int closed = 0;
        complete.Subscribe(results.Add);
        videoClosed.Subscribe(() => closed++);

        Assert.True(ads.IsVideoAvailable());
        ads.PlayVideo();
        Assert.True(Game.Active("VideoCanvas(Clone)"));
        Game.Click("Success");
        Assert.False(Game.Active("VideoCanvas(Clone)"));
        ads.PlayVideo();
        Game.Click("Fail");
        Assert.False(Game.Active("VideoCanvas(Clone)"));
        // Success reports true and Fail reports false; both close the video canvas and each fires
        // the closed event once, so the count is 2.
        Assert.Equal(new[] { true, false }, results);
        Assert.Equal(2, closed);

        ads.PlayInterstitial("default");
        Assert.True(Game.Active("InterstitialCanvas(Clone)"));
        Game.Click("Close");
        Assert.False(Game.Active("InterstitialCanvas(Clone)"));

        ads.ShowBanner();
        Assert.True(ads.IsBannerVisible && Game.Active("BannerCanvas(Clone)"));
        ads.HideBanner();
        Game.Step();
        // The banner's flag and canvas are checked only after a Step following HideBanner.
        Assert.False(ads.IsBannerVisible || Game.Active("BannerCanvas(Clone)"));
    }

    /// <summary>
    /// Records its name in a shared list when initialized, then marks itself initialized and fires
    /// its event, so the order of Initialize calls can be read back.
    /// </summary>
    private class OrderedSystem : ZalletraSystem
    {
        public List<string> order;

        public override void Initialize()
        {
            order.Add(name);
            initialized = true;
            onSystemInitialized.Fire();
        }
    }

    [Fact]
    public void SystemsInitializerFollowsDependencies()
    {
        Engine.Reset();
        var order = new List<string>();
        var systems = new[] { "A", "B", "C" }.Select(x =>
        {
            var system = ScriptableObject.CreateInstance<OrderedSystem>();
            system.name = x;
            system.order = order;
            return system;
        }).ToArray();
        var sequence = ScriptableObject.CreateInstance<SystemsHandlingSequence>();
        // Listed in reverse: C depends on A and B, and B on A, so dependencies alone must put A
        // before B and B before C.
        sequence.systemsToHandle = new List<SystemsHandlingSequence.SystemData>
        {
            new SystemsHandlingSequence.SystemData { system = systems[2], dependentSystems = new ZalletraSystem[] { systems[0], systems[1] } },
            new SystemsHandlingSequence.SystemData { system = systems[1], dependentSystems = new ZalletraSystem[] { systems[0] } },
            new SystemsHandlingSequence.SystemData { system = systems[0], dependentSystems = new ZalletraSystem[0] },
        };
        Engine.Loading = true;
        var initializer = new GameObject("Systems").AddComponent<SystemsInitializer>();
        Engine.Set(initializer, "_sequence", sequence);
        Engine.Loading = false;
        Engine.Wake(initializer.gameObject);

        Assert.Equal(new[] { "A", "B", "C" }, order);
        Assert.True(initializer.AllSystemsHandled);
        Assert.True(Game.Field<bool>(initializer, "_finished"));
        // Each system's onSystemInitialized is null once the initializer has finished.
        Assert.All(systems, x => Assert.Null(x.onSystemInitialized));
    }

    [Fact]
    public void EventsDeliverUntilUnsubscribedAndKeepLastValue()
    {
        var received = new List<object>();
        var boolEvent = ScriptableObject.CreateInstance<BoolEvent>();
        var intEvent = ScriptableObject.CreateInstance<IntEvent>();
        var stringEvent = ScriptableObject.CreateInstance<StringEvent>();
        var simpleEvent = ScriptableObject.CreateInstance<SimpleEvent>();
        UnityAction<bool> onBool = x => received.Add(x);
        UnityAction<int> onInt = x => received.Add(x);
        UnityAction<string> onString = x => received.Add(x);
        UnityAction onSimple = () => received.Add("simple");
        boolEvent.Subscribe(onBool);
        intEvent.Subscribe(onInt);
        stringEvent.Subscribe(onString);
        simpleEvent.Subscribe(onSimple);

        boolEvent.Invoke(false);
        intEvent.Invoke(7);
        stringEvent.Invoke("seven");
        simpleEvent.Invoke();
        // Every handler is removed before the second round, so only the first round reaches the
        // list.
        boolEvent.Unsubscribe(onBool);
        intEvent.Unsubscribe(onInt);
        stringEvent.Unsubscribe(onString);
        simpleEvent.Unsubscribe(onSimple);
        boolEvent.Invoke(true);
        intEvent.Invoke(8);
        stringEvent.Invoke("eight");
        simpleEvent.Invoke();

        Assert.Equal(new object[] { false, 7, "seven", "simple" }, received);
        // The second-round values are still kept as the last value, even though no handler
        // received them.
        Assert.True(Game.Field<bool>(boolEvent, "_lastValue"));
        Assert.Equal(8, Game.Field<int>(intEvent, "_lastValue"));
        Assert.Equal("eight", Game.Field<string>(stringEvent, "_lastValue"));
    }
}
