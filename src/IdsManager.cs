/*
 * Holds the store ids for the no-ads purchase and the addresses of the game's pages, and opens
 * those pages through Application.OpenURL. Awake registers this component as the shared Instance,
 * so callers of the instance methods need it awake first. OpenJJLink is static and works without
 * any instance.
 */
using UnityEngine;

/// <summary>
/// Product ids and page addresses; opens the pages.
/// </summary>
public class IdsManager : MonoBehaviourSingleton<IdsManager>
{
    /// <summary>
    /// The Android and iOS no-ads ids differ per store; nothing in this class chooses between them.
    /// </summary>
    public const string NoAdsAndroid = "com.jellyrunner.noads";
    public const string NoAdsIOS = "com.jellyrunner.ios.noads";
    public const string AppLinkAndroid = "https://play.google.com/store/apps/details?id=com.jellyrunner";

    private const string FACEBOOK_PAGE = "https://www.facebook.com/jellyrunner";
    private const string INSTAGRAM_PAGE = "https://www.instagram.com/jellyrunner";
    private const string JJ_LINK = "https://play.google.com/store/apps/details?id=com.jellyjump";

    private void Awake()
    {
        MonoBehaviourSingleton<IdsManager>.Instance = this;
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL(FACEBOOK_PAGE);
    }

    public void OpenInstagramPage()
    {
        Application.OpenURL(INSTAGRAM_PAGE);
    }

    /// <summary>
    /// Opens the cross-promoted game's store page.
    /// </summary>
    public static void OpenJJLink()
    {
        Application.OpenURL(JJ_LINK);
    }
}
