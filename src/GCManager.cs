using UnityEngine;

/// <summary>
/// Leaderboards, top score reports and the rate-us store page.
/// </summary>
public class GCManager : MonoBehaviourSingleton<GCManager>
{
    private const string RATE_US_KEY = "RateUsDone";
    private const string LEADERBOARD_ID = "top_score";

    /// <summary>
    /// Gets whether the store page was opened for rating (kept in PlayerPrefs).
    /// </summary>
    public bool IsRateUsDone { get { return PlayerPrefs.GetInt(RATE_US_KEY, 0) == 1; } }

    private void Awake()
    {
        MonoBehaviourSingleton<GCManager>.Instance = this;
    }

    public void RateUs()
    {
        PlayerPrefs.SetInt(RATE_US_KEY, 1);
        Application.OpenURL(IdsManager.AppLinkAndroid);
    }

    public void ShowLeaderBoards()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Reports the player's top score to the leaderboard.
    /// </summary>
    public void UpdateTopScore()
    {
        Social.ReportScore(MonoBehaviourSingleton<Player>.Instance.TopScore, LEADERBOARD_ID, success => { });
    }
}
