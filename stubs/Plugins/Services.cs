// Stand-in for the ad mediation wrapper (ADMediationSDK), the Branch referral SDK and its wrapper (Branch,
// BranchIO) and the OneSignal push wrapper (OneSignalScript): no ads, no referrals, no push; calls are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

// Kept object made by the start; the first one sets _Instance, later copies destroy themselves.
public class ADMediationSDK : MonoBehaviour
{
    public static ADMediationSDK _Instance;
    // A rewarded video always closes unrewarded (no ad to show); raised on the next frame with false.
    public static event Action<bool> RewardedVideoClosed;

    public bool BannerShown;
    public int RewardedVideoRequests, FullScreenAdRequests;

    static ADMediationSDK() { Engine.OnBoot += () => RewardedVideoClosed = null; }

    void Awake()
    {
        if (_Instance != null && _Instance != this) { Destroy(gameObject); return; }
        _Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowBannerAd() { BannerShown = true; }
    public void HideBannerAd() { BannerShown = false; }
    public void FetchFullScreenAd() { FullScreenAdRequests++; }

    public void RequestRewardedVideo()
    {
        RewardedVideoRequests++;
        Debug.Log("[Ads] no rewarded video available");
        Engine.Post(() => RewardedVideoClosed?.Invoke(false));
    }
}

public static class Branch
{
    public static string Identity;

    static Branch() { Engine.OnBoot += () => Identity = null; }

    public static void setIdentity(string userId) { Identity = userId; }
}

// Kept object made by the start (found with FindObjectOfType<BranchIO>()).
public class BranchIO : MonoBehaviour
{
    public static readonly List<string> SharedLinks = new List<string>();
    public int RewardChecks;
    static BranchIO kept;

    static BranchIO() { Engine.OnBoot += () => SharedLinks.Clear(); }

    void Awake()
    {
        if (kept != null && kept != this) { Destroy(gameObject); return; }
        kept = this;
        DontDestroyOnLoad(gameObject);
    }

    // No referral service: there is never a reward to credit.
    public void GetMyReward() { RewardChecks++; }

    public void ShareLink()
    {
        string link = "https://referral.invalid/" + (Branch.Identity ?? "anonymous");
        SharedLinks.Add(link);
        Debug.Log("[Branch] share " + link);
    }
}

// Kept object made by the start; Instance is set in Awake. userId stays null (no push registration) unless the
// host sets it. RegisterUser is called from a worker thread.
public class OneSignalScript : MonoBehaviour
{
    public static OneSignalScript Instance;
    public static string userId;
    public static readonly List<string[]> Registrations = new List<string[]>();

    static OneSignalScript() { Engine.OnBoot += () => { userId = null; lock (Registrations) Registrations.Clear(); }; }

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void RegisterUser(string oneSignalId, string playerId, string deviceId)
    {
        lock (Registrations) Registrations.Add(new[] { oneSignalId, playerId, deviceId });
    }
}
