using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Persists across scenes and relays a completed rewarded video through the static
/// rewardedAdClaimed event.
/// </summary>
public class AdManager : MonoBehaviour, IUnityAdsListener
{
    public static AdManager instance;

    private string gameId = "YOUR_UNITY_GAME_ID";

    void Awake()
    {
        if (instance && instance != this.gameObject) {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    private void Start() {
        // Ads are only set up on mobile; elsewhere playRewardedAd finds no ready placement and
        // does nothing.
        if (!GlobalStats.instance.mobile) {
            return;
        }

        Advertisement.Initialize (gameId);
        Advertisement.AddListener (this);
    }

    /// Implement a function for showing a rewarded video ad:
    public void playRewardedAd() {
        // Does nothing when the placement is not ready yet, with no message to the player.
        if (Advertisement.IsReady("Rewarded_Android")) {
            Advertisement.Show("Rewarded_Android");
        }
    }

    // Implement IUnityAdsListener interface methods:
    public void OnUnityAdsReady (string placementId) {
        Debug.Log("UNITY ADS READY");
    }
    public void OnUnityAdsDidError (string message) {
        Debug.Log("UNITY ADS ERROR");
    }

    public void OnUnityAdsDidStart (string placementId) {
        Debug.Log("UNITY ADS START");
    } 

    public void OnUnityAdsDidFinish (string placementId, ShowResult showResult) {
        Debug.Log("UNITY ADS FINISH");
        // Define conditional logic for each ad completion status:

        if (placementId == "Rewarded_Android" && showResult == ShowResult.Finished) // video
        {
            // Reward the user for watching the ad to completion.
            rewardedAdClaimed();
        }
    }

    /// <summary>
    /// Raised with no null check, so at least one listener, such as MenuUI, must be subscribed when
    /// a rewarded ad finishes.
    /// </summary>
    public static Action rewardedAdClaimed;
}
