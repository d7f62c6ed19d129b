/*
 * Plays one scripted session against the real scene. It starts the game through GameBootstrap,
 * then advances the engine in fixed 1/60 s frames and taps Play. After that it taps the
 * full-screen button whenever the jelly is on the ground near the far end of the current platform,
 * until the Result screen becomes active or the frame cap is reached. It then prints the result
 * labels, taps Home and runs a little longer. Run also prints each GUIScreen child of the canvas
 * when it becomes active, and the shown set keeps that state between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: starts the game's scene, runs the engine loop at a phone's frame rate and plays one short
/// session as a person would, printing what the screens show.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame of a 60 fps device, used as the fixed time step for every engine frame.
    /// </summary>
    private const float Frame = 1f / 60f;
    private static Transform canvas;
    /// <summary>
    /// Names of screens already printed as active, so each activation is printed once.
    /// </summary>
    private static HashSet<string> shown = new HashSet<string>();

    public static void Main()
    {
        canvas = GameBootstrap.StartGame().transform.Find("Canvas");
        Run(1f);
        Tap("Main/playBtn");
        Run(1f);
        // 3600 frames of 1/60 s cap the run at one minute of game time.
        for (int i = 0; i < 3600 && !canvas.Find("Result").gameObject.activeSelf; i++)
        {
            Vector3 jelly = Character.Instance.Mesh.CentralPoint.CachedTransform.position;
            Platform platform = PlatformManager.Instance.CurrentPlatform;
            // The jelly counts as on the ground only when its y is exactly zero. A tap fires once
            // it is within 1.5 units of the platform's far edge, which is the centre z plus half
            // its forward distance. Example: a platform at z 20 with forwardDistance 10 ends at
            // 25, so taps begin past z 23.5.
            if (jelly.y == 0f && platform != null && jelly.z > platform.CachedTransform.position.z + platform.MainConfig.forwardDistance / 2f - 1.5f)
            {
                Console.WriteLine("Tap to jump, score " + Player.Instance.CurrentScore);
                canvas.Find("Game/fullScreenButton").GetComponent<Button>().OnPointerClick(null);
            }
            Run(Frame);
        }
        Run(2f);
        Console.WriteLine("Result: score " + Label("Result/currentScore") + ", " + Label("Result/highScoreText") + " " + Label("Result/topScore") + ", coins " + Label("Result/currentCoins"));
        Tap("Result/homeBtn");
        Run(2f);
    }

    private static void Tap(string path)
    {
        Console.WriteLine("Tap " + path);
        canvas.Find(path).GetComponent<Button>().OnPointerClick(null);
    }

    private static string Label(string path)
    {
        return canvas.Find(path).GetComponent<Text>().text;
    }

    private static void Run(float seconds)
    {
        // Only whole frames are stepped, so the time run is a multiple of Frame rather than
        // exactly the requested seconds.
        for (float t = 0f; t < seconds; t += Frame)
        {
            EngineLoop.Frame(Frame);
            foreach (Transform screen in canvas)
            {
                if (screen.GetComponent<GUIScreen>() == null)
                {
                    continue;
                }
                // Forgetting an inactive screen lets it be printed again the next time it is
                // shown.
                if (!screen.gameObject.activeSelf)
                {
                    shown.Remove(screen.name);
                }
                else if (shown.Add(screen.name))
                {
                    Console.WriteLine("Screen: " + screen.name);
                }
            }
        }
    }
}
