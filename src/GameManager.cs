/*
 * Runs the game lifecycle from screen changes. Before the Game screen shows, it raises
 * OnGameReset, sets IsGameStarted and raises OnGameStarted(true). Going from Result to CharSelect
 * only resets. GameOver waits resultDelay seconds and then shows the Result screen.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Starts and resets runs as the screens change, and shows the result after the character dies.
/// </summary>
public class GameManager : MonoBehaviourSingleton<GameManager>
{
    public static event Action OnGameReset;
    public static event Action<bool> OnGameStarted;

    /// <summary>
    /// Static and publicly settable; this class only ever sets it to true.
    /// </summary>
    public static bool IsGameStarted { get; set; }

    [SerializeField]
    private float resultDelay = 1f;

    private void Awake()
    {
        MonoBehaviourSingleton<GameManager>.Instance = this;
    }

    private void OnEnable()
    {
        GUIScreenManager.OnScreenWillBeShown += GUIScreenManager_OnScreenWillBeShown;
    }

    private void OnDisable()
    {
        GUIScreenManager.OnScreenWillBeShown -= GUIScreenManager_OnScreenWillBeShown;
    }

    public void GameOver()
    {
        StartCoroutine(ShowResult());
    }

    private IEnumerator ShowResult()
    {
        // WaitForSeconds uses scaled time, so a changed time scale stretches or shortens this
        // delay.
        yield return new WaitForSeconds(resultDelay);
        MonoBehaviourSingleton<GUIScreenManager>.Instance.ShowScreenWithId(ScreenId.Result);
    }

    private void GUIScreenManager_OnScreenWillBeShown(ScreenId previous, ScreenId next)
    {
        if (next == ScreenId.Game)
        {
            // Resetting first lets listeners restore their start state before the run is marked as
            // started.
            ResetGame();
            IsGameStarted = true;
            if (OnGameStarted != null)
            {
                OnGameStarted(true);
            }
        }
        else if (next == ScreenId.CharSelect && previous == ScreenId.Result)
        {
            ResetGame();
        }
    }

    private void ResetGame()
    {
        if (OnGameReset != null)
        {
            OnGameReset();
        }
    }
}
