// Stand-in for the Heyzap ad network SDK: a rewarded video is always ready and watched to the end; other ads only log.
using System;
using UnityEngine;

/// <summary>The ad network behind HeyzapManager.</summary>
public static class HeyzapAds
{
    public static bool IsVideoAvailable() => true;

    /// <summary>Shows a rewarded video; onFinished(true) when it was watched to the end.</summary>
    public static void ShowVideo(Action<bool> onFinished)
    {
        Debug.Log("HeyzapAds: video");
        onFinished(true);
    }

    public static void ShowInterstitial() => Debug.Log("HeyzapAds: interstitial");

    public static void ShowBanner(bool show) => Debug.Log("HeyzapAds: banner " + (show ? "shown" : "hidden"));
}
