/*
 * Stores the tutorial and first-launch flags in PlayerPrefs and slows game time while the player
 * holds. Setting HoldTime to true tweens Time.timeScale to 0 over slowTimer; setting it to false
 * tweens back to 1 over releaseTime. Each change cancels any tween still running on the object and
 * broadcasts whether the hint should show. A full-screen button click and a game reset both force
 * a release.
 */
using UnityEngine;
using System;

public class TutorialManager : MonoBehaviourSingleton<TutorialManager>
{
	private const string TUTORIAL_KEY = "IsTutorialComplete";
    private const string FIRST_LAUNCH_KEY = "IsFirstLaunch";

    public static event Action<bool> OnShowTutorialHint;

    [SerializeField]
    private float slowTimer = 0.3f;
    [SerializeField]
    private float releaseTime = 0.1f; 

    /// <summary>
    /// Returns 80 percent of the configured value, so 0.3 becomes 0.24.
    /// </summary>
    public float SlowTimer
    {
        get
        {
            return slowTimer * 0.8f;
        }
    }

    private bool holdTime;
    public bool IsTutorialComplete
    {
        get
        {
            return PlayerPrefs.GetInt(TUTORIAL_KEY, 0) == 1;
        }
        set
        {
            // PlayerPrefs is written only on a change, so the analytics event is logged once per
            // switch from false to true.
            bool complete = PlayerPrefs.GetInt(TUTORIAL_KEY, 0) == 1;
            if (complete != value)
            {
                if(value)
                    MonoBehaviourSingleton<GameAnalyticsManager>.Instance.LogEvent("TutorialComplete", 1f);
                PlayerPrefs.SetInt(TUTORIAL_KEY, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

    public bool IsFirstLaunchComplete
    {
        get
        {
            return PlayerPrefs.GetInt(FIRST_LAUNCH_KEY, 0) == 1;
        }
        set
        {
            bool complete = PlayerPrefs.GetInt(FIRST_LAUNCH_KEY, 0) == 1;
            if (complete != value)
            {
                PlayerPrefs.SetInt(FIRST_LAUNCH_KEY, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

	public bool HoldTime
	{
		get
		{
			return holdTime;
		}
		set
		{
			// Setting the same value again does nothing, so running tweens are not restarted.
			if (holdTime != value)
			{
				holdTime = value;

                // Cancelling first lets a release interrupt a slowdown that is still running; the
                // new tween starts from the current timeScale.
                LeanTween.cancel(gameObject);

                if (holdTime)
                {
                    // The tween ignores time scale; otherwise it would stall as timeScale nears 0.
                    LeanTween.value(gameObject, Time.timeScale, 0f, slowTimer).setOnUpdate((float val) =>
                    {
                        Time.timeScale = val;
                    }).setIgnoreTimeScale(true);
                }
                else
                {
                    LeanTween.value(gameObject, Time.timeScale, 1f, releaseTime).setOnUpdate((float val) =>
                    {
                        Time.timeScale = val;

                    }).setIgnoreTimeScale(true);
                }
					
                ShowTutorialHint(holdTime);
			}
		}
	}

    void Awake()
    {
        MonoBehaviourSingleton<TutorialManager>.Instance = this;
    }

    void OnEnable()
    {
        UIFullScreenButton.OnFullScreenButtonClick += UIFullScreenButton_OnFullScreenButtonClick;
        GameManager.OnGameReset += GameManager_OnGameReset;
    }

    void OnDisable()
    {
        UIFullScreenButton.OnFullScreenButtonClick -= UIFullScreenButton_OnFullScreenButtonClick;
        GameManager.OnGameReset -= GameManager_OnGameReset;
    }

	public void ShowTutorialHint(bool show)
	{
		if (OnShowTutorialHint != null)
			OnShowTutorialHint(show);
	}

	private void UIFullScreenButton_OnFullScreenButtonClick()
	{
		HoldTime = false;
	}

	private void GameManager_OnGameReset()
	{
		HoldTime = false;
	}
}
