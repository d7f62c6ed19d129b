using System;
using UnityEngine;

/// <summary>
/// Ads: rewarded videos, interstitials and the banner; no interstitial or banner once no-ads is bought.
/// </summary>
public class HeyzapManager : MonoBehaviourSingleton<HeyzapManager>
{
    /// <summary>
    /// Coins given for a watched video.
    /// </summary>
    public const int COINS_FOR_VIDEO = 25;

    private const string NO_ADS_KEY = "NoAdsBought";

    /// <summary>
    /// Raised when a video ends: true when it was watched to the end.
    /// </summary>
    public static event Action<bool> OnVideoShowed;

    /// <summary>
    /// Gets or sets whether no-ads is bought (kept in PlayerPrefs).
    /// </summary>
    public bool IsNoAdsBought
    {
        get { return PlayerPrefs.GetInt(NO_ADS_KEY, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(NO_ADS_KEY, value ? 1 : 0);
            if (value)
            {
                HeyzapAds.ShowBanner(false);
            }
        }
    }

    public bool IsVideoAvailable { get { return HeyzapAds.IsVideoAvailable(); } }

    private void Awake()
    {
        MonoBehaviourSingleton<HeyzapManager>.Instance = this;
    }

    private void Start()
    {
        PublicShowBanner(true);
    }

    public void ShowVideo()
    {
        HeyzapAds.ShowVideo(watched =>
        {
            if (OnVideoShowed != null)
            {
                OnVideoShowed(watched);
            }
        });
    }

    public void ShowInterstitial()
    {
        if (!IsNoAdsBought)
        {
            HeyzapAds.ShowInterstitial();
        }
    }

    public void PublicShowBanner(bool show)
    {
        if (!IsNoAdsBought)
        {
            HeyzapAds.ShowBanner(show);
        }
    }
}
