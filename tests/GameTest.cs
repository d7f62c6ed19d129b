using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene with the game's own start, with PlayerPrefs in a fresh folder, and drives it as a player does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const float Frame = 1f / 30f;
    /// <summary>
    /// Each test gets its own empty folder, which Dispose deletes.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "jelly-test-" + Guid.NewGuid().ToString("N"));

    protected Transform Canvas { get; private set; }

    protected Vector3 Jelly
    {
        get { return Character.Instance.Mesh.CentralPoint.CachedTransform.position; }
    }

    protected GameTest()
    {
        // The PlayerPrefs stub reloads whenever this path changes, so every test starts with empty
        // prefs.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        // These static flags outlive a test and must be reset before the next one.
        GameManager.IsGameStarted = false;
        GUIResultScreen.IsUnlockForced = false;
        GUICharUnlockScreen.IsCharBought = false;
    }

    /// <summary>
    /// Starts the game; unless told otherwise the first launch and the tutorial are behind the player.
    /// </summary>
    protected void StartGame(bool firstLaunchDone = true, bool tutorialDone = true)
    {
        PlayerPrefs.SetInt("IsFirstLaunch", firstLaunchDone ? 1 : 0);
        PlayerPrefs.SetInt("IsTutorialComplete", tutorialDone ? 1 : 0);
        Canvas = GameBootstrap.StartGame().transform.Find("Canvas");
        Run(1f);
    }

    /// <summary>
    /// Closes the game and starts it again on the same saved data.
    /// </summary>
    protected void Restart()
    {
        // Only the running objects are cleared. The folder stays, so the saved prefs load again.
        EngineLoop.Clear();
        GameManager.IsGameStarted = false;
        Canvas = GameBootstrap.StartGame().transform.Find("Canvas");
        Run(1f);
    }

    protected void Run(float seconds)
    {
        // Steps at 30 frames per second. 1 s gives about 30 frames, since the float sum may add
        // one more.
        for (float t = 0f; t < seconds; t += Frame)
        {
            EngineLoop.Frame(Frame);
        }
    }

    protected void Tap(string path, float wait = 1f)
    {
        // Invokes the button directly, without any pointer raycast.
        Canvas.Find(path).GetComponent<Button>().OnPointerClick(null);
        Run(wait);
    }

    protected T Find<T>(string path) where T : Component
    {
        return Canvas.Find(path).GetComponent<T>();
    }

    protected string Label(string path)
    {
        return Find<Text>(path).text;
    }

    protected bool Shown(string path)
    {
        return Canvas.Find(path).gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Taps to jump when the jelly runs near the end of its platform, as a player does, until the score is reached
    /// or the jelly dies.
    /// </summary>
    protected void PlayUntilScore(int score)
    {
        // The cap of 3000 frames is 100 s of play, which ends a run that never reaches the score.
        for (int i = 0; i < 3000 && Player.Instance.CurrentScore < score && !Character.Instance.IsDead; i++)
        {
            Platform platform = PlatformManager.Instance.CurrentPlatform;
            // Taps only while the jelly is on the ground, within 1.5 of the platform's far end
            // (its centre z plus half its forwardDistance).
            if (Jelly.y == 0f && platform != null && Jelly.z > platform.CachedTransform.position.z + platform.MainConfig.forwardDistance / 2f - 1.5f)
            {
                Canvas.Find("Game/fullScreenButton").GetComponent<Button>().OnPointerClick(null);
            }
            EngineLoop.Frame(Frame);
        }
    }

    public void Dispose()
    {
        EngineLoop.Clear();
        GameManager.IsGameStarted = false;
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
