// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): ads load empty, show nothing and close at once
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class AdFailedToLoadEventArgs : EventArgs { }

    // A banner with no ad network behind it: nothing to load, nothing drawn.
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void LoadAd(AdRequest request) { }
        public void Show() { }
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        private bool _loaded, _destroyed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            Engine.Post(() => _loaded = !_destroyed);
        }

        public bool IsLoaded() { return _loaded; }

        // The empty ad is closed in a later frame, as if the user dismissed it.
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Engine.Post(() => { if (!_destroyed && AdClosed != null) AdClosed(this, EventArgs.Empty); });
        }

        public void Destroy() { _destroyed = true; _loaded = false; }
    }
}
