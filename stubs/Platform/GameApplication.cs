// Stand-in for the platform SDK (ads, in-app purchase, analytics, share, rating, local notifications,
// achievements UI, haptics). Plain: no ad is ever ready, purchases answer unpaid, analytics events and the
// other calls are written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MTApplication
{
    public enum TapticImpactType
    {
        Light,
        Medium,
        Heavy
    }

    public class IapProduct
    {
        public string price;
    }
}

public class GameApplication
{
    public static GameApplication Instance { get; } = new GameApplication();

    // 这里没有 Game Center
    public bool leaderboardSupported => false;

    // 没有商店价格
    public Dictionary<string, MTApplication.IapProduct> IapProdcutsMap { get; } =
        new Dictionary<string, MTApplication.IapProduct>();

    public void ShowBanner(bool show) => Debug.Log("[platform] ShowBanner " + show);
    public void HideBanner() => Debug.Log("[platform] HideBanner");
    public void ShowInterstitialAd() => Debug.Log("[platform] ShowInterstitialAd (no ad here)");
    public bool IsIncentivizedAdAvailable() => false;

    public void ShowIncentivizedAd(Action<bool> callback)
    {
        Debug.Log("[platform] ShowIncentivizedAd: no ad is ready");
        callback?.Invoke(false);
    }

    public void UnityAnalyticsCustom(string eventName, Dictionary<string, object> data = null)
    {
        var fields = data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
        Debug.Log("[analytics] " + eventName + fields);
    }

    public void Share(string text, Texture2D picture) => Debug.Log("[platform] Share: " + text);
    public void RateByUrl() => Debug.Log("[platform] RateByUrl");
    public void RateInGame() => Debug.Log("[platform] RateInGame");
    public bool CanRateInGame() => false;
    public void RegisterLocalNotification() => Debug.Log("[platform] RegisterLocalNotification");
    public void ShowAchievements() => Debug.Log("[platform] ShowAchievements");

    public void TapticImpact(MTApplication.TapticImpactType type)
    {
        if (PlayerPrefs.GetInt("is_vibrate_on", 1) == 0)
        {
            return;
        }
        Debug.Log("[platform] TapticImpact " + type);
    }

    // 购买一律未付款
    public void IapBuy(string productKey, Action<bool, string, string> callback)
    {
        Debug.Log("[platform] IapBuy " + productKey + ": not paid");
        callback?.Invoke(false, productKey, "");
    }
}
