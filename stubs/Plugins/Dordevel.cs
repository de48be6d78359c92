// Stand-in for the Dordevel ads plug-in and its device timer: a plain ad service whose rewarded video is
// always loaded and reported watched at once; interstitials are only logged; the house-ad button only logs its tap.
using System;
using UnityEngine;

namespace Dordevel
{
    public interface IDordevel
    {
        bool IsRewardedVideoShowing { get; }
        bool IsRewardedVideoLoaded { get; }
        void ShowRewardedVideoAd(Action<bool> callback);
        void ShowInterstitial();
        void LoadButton(Action<DordevelButton> callback);
    }

    public static class DordevelLocator
    {
        static IDordevel plugin;
        internal static void Register(IDordevel p) { plugin = p; }
        public static IDordevel getPlugin() { return plugin; }
    }

    public class DordevelPlugin : MonoBehaviour, IDordevel
    {
        public void Init()
        {
            DontDestroyOnLoad(gameObject);
            DordevelLocator.Register(this);
        }

        public bool IsRewardedVideoShowing { get { return false; } }
        public bool IsRewardedVideoLoaded { get { return true; } }

        public void ShowRewardedVideoAd(Action<bool> callback)
        {
            Debug.Log("Ads: rewarded video watched");
            if (callback != null) callback(true);
        }

        public void ShowInterstitial() { Debug.Log("Ads: interstitial shown"); }

        // A plain house-ad button: a text, a blank sprite, an action that logs.
        public void LoadButton(Action<DordevelButton> callback)
        {
            if (callback != null) callback(new DordevelButton { Text = "More games", Sprite = new Sprite { name = "house_ad" } });
        }
    }

    public class DordevelButton
    {
        public string Text;
        public Sprite Sprite;
        public Sprite GetSprite() { return Sprite; }
        public void Action() { Debug.Log("Ads: house-ad button pressed"); }
    }

    public class Timer
    {
        public static readonly Timer Instance = new Timer();

        // The device's monotonic clock in milliseconds.
        public long GetCurrentTime() { return Environment.TickCount64; }
    }
}
