using UnityEngine;

/// <summary>
/// Analytics: logs events, counts sessions (app starts) and the games of this session.
/// </summary>
public class GameAnalyticsManager : MonoBehaviourSingleton<GameAnalyticsManager>
{
    private const string SESSION_KEY = "SessionCount";

    private int sessionGames;

    /// <summary>
    /// Gets the number of this session (kept in PlayerPrefs).
    /// </summary>
    public int CurrentSession { get { return PlayerPrefs.GetInt(SESSION_KEY, 0); } }

    private void Awake()
    {
        MonoBehaviourSingleton<GameAnalyticsManager>.Instance = this;
        PlayerPrefs.SetInt(SESSION_KEY, CurrentSession + 1);
    }

    public void LogEvent(string eventName, float value = 1f)
    {
        Debug.Log("Analytics: " + eventName + " = " + value);
    }

    /// <summary>
    /// Counts a finished game of this session.
    /// </summary>
    public void SessionGamesUp()
    {
        sessionGames++;
        LogEvent("Games_on_session", sessionGames);
    }
}
