/*
 * A single long test follows one save through seven runs and checks the result screen after each.
 * It starts with 200 coins and 10 games played, so the run count reaches 17. AssertProposal
 * requires that exactly one of the four proposal panels is shown, or none. Replay relaunches from
 * the result screen and waits for the next result. The test ends by capturing the share text
 * written to the console and going home.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The result screen after runs: high score, proposals, replay, home and sharing.</summary>
public class ResultTests : GameTest
{
    /// <summary>
    /// These four panels are treated as exclusive: at most one is shown on each result screen.
    /// </summary>
    private static readonly string[] Roots = { "adMoneyRoot", "rateUsRoot", "giftRoot", "unlockRoot" };

    private void AssertProposal(string root)
    {
        Assert.True(Shown("Result"));
        foreach (string r in Roots)
        {
            Assert.Equal(r == root, Shown("Result/" + r));
        }
    }

    private void Replay(int score = 0)
    {
        Tap("Result/replayBtn", 0f);
        Assert.True(Shown("Game"));
        Assert.False(Character.Instance.IsDead);
        PlayUntilScore(score);
        Run(3f);
    }

    [Fact]
    public void RunsEndOnTheResultScreenWithHighScoreProposalsReplayHomeAndSharing()
    {
        PlayerPrefs.SetInt("Coins", 200);
        PlayerPrefs.SetInt("GamesPlayed", 10);
        StartGame();
        Tap("Main/playBtn");
        PlayUntilScore(2);
        Run(3f);
        int best = Player.Instance.TopScore;
        Assert.True(best > 0);
        Assert.Equal("NEW HIGH SCORE", Label("Result/highScoreText"));
        Assert.Equal(best.ToString(), Label("Result/topScore"));
        // A scale of 1 means the current score label has finished animating.
        Assert.Equal(1f, Find<Text>("Result/currentScore").rectTransform.localScale.x);
        AssertProposal("unlockRoot");

        // The previous config is expected to survive one replay and be replaced on the next.
        var preset = PresetManager.Instance.PreviousConfig;
        Replay();
        Assert.Equal("HIGH SCORE", Label("Result/highScoreText"));
        Assert.Same(preset, PresetManager.Instance.PreviousConfig);
        AssertProposal("unlockRoot");
        Replay();
        Assert.NotSame(preset, PresetManager.Instance.PreviousConfig);
        AssertProposal("giftRoot");
        Replay();
        AssertProposal("unlockRoot");
        Replay();
        AssertProposal("adMoneyRoot");
        Replay();
        AssertProposal(null);
        // The rate panel appears on the seventh run, which scores 2, with no other panel.
        Replay(2);
        AssertProposal("rateUsRoot");
        int score = Player.Instance.CurrentScore;
        Assert.True(score > 0);
        Assert.Equal(17, PlayerPrefs.GetInt("GamesPlayed"));

        // Sharing writes to the console, so Console.Out is redirected; the finally block restores
        // it even if a tap throws.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Tap("Result/sharingBtn");
            Assert.True(Shown("Result/screensRoot"));
            Tap("Result/screensRoot/picture0", 2f);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Share: Share | I scored " + score + " points!", output.ToString());

        Tap("Result/homeBtn");
        Assert.True(Shown("CharSelect"));
        Assert.False(GameManager.IsGameStarted);
    }
}
