/*
 * Holds the current score in memory and keeps the top score and beaten count in PlayerPrefs. When
 * the current score passes the top score, the new top score is written, GCManager is notified and
 * OnTopScoreChanged fires. CapturedScore snapshots the top score at start and on each game reset.
 */
using UnityEngine;
using System;

public class Player : MonoBehaviourSingleton<Player> {
    public static event Action<int> OnTopScoreChanged;
    public static event Action<int> OnCurrentScoreChanged;

    private int currentScore;

    private const string TOP_SCORE_KEY = "TopScoreKey";
    private const string BEATEN_COUNT = "TopScoreBeaten";

    public int CurrentScore 
    {
        get 
        {
            return currentScore;
        }

        set 
        {
            // Events fire only on a real change; a score above the top score updates the top score
            // before OnCurrentScoreChanged is raised.
            if (currentScore != value) {
                currentScore = value;

                if (currentScore > TopScore) {
                    TopScore = currentScore;
                }

                if(OnCurrentScoreChanged != null) {
                    OnCurrentScoreChanged(currentScore);
                }
            }
        }
    }

    public int TopScore {
        get {
            // Read from PlayerPrefs on every access, defaulting to 0.
            return PlayerPrefs.GetInt(TOP_SCORE_KEY, 0);
        }

        private set {
            PlayerPrefs.SetInt(TOP_SCORE_KEY, value);

            MonoBehaviourSingleton<GCManager>.Instance.UpdateTopScore();

            if(OnTopScoreChanged != null) {
                OnTopScoreChanged(value);
            }
        }
    }

    public int TopScoreBeatenCount {
        get {
            return PlayerPrefs.GetInt(BEATEN_COUNT, 0);
        }

        set {
            PlayerPrefs.SetInt(BEATEN_COUNT, value);
        }
    }

    /// <summary>
    /// Holds the top score as it stood before the current run, set in Start and on each reset.
    /// </summary>
    public int CapturedScore {
        get;
        set;
    }

    public bool IsScoreSaved { get; set; }

    void Awake() {
        MonoBehaviourSingleton<Player>.Instance = this;
    }

    void Start() {
        CapturedScore = TopScore;
    }

    void OnEnable() {
        GameManager.OnGameReset += GameManager_OnGameReset;
    }

    void OnDisable() {
        GameManager.OnGameReset -= GameManager_OnGameReset;
    }

    void GameManager_OnGameReset() {
        CapturedScore = TopScore;
    }
}
