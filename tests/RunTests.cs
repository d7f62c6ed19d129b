/*
 * Core run behaviour is checked here: jumping sides, scoring, falling, hitting walls, coins, the
 * tutorial pause, pooling and difficulty. Unlike the platform tests, Spawn assumes a run is
 * already going and does not seed or start one. It picks the newest platform whose pool key starts
 * with the chunk name. Seeds 1 and 3 keep the asserted sides and counts repeatable.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
    private Platform Spawn(string chunk)
    {
        PlatformManager pm = PlatformManager.Instance;
        pm.GenerateChunk(Canvas.parent.Find("Prefabs/" + chunk).GetComponent<Chunk>());
        Run(0.5f);
        // The poolKey prefix filter skips platforms of other chunks that may be generated after
        // the one asked for.
        return pm.GeneratedPlatforms.Last(p => p.poolKey.StartsWith(chunk));
    }

    [Fact]
    public void TapsJumpBetweenSidesLandingsScoreAMissFallsAWallKillsAndTheTopScoreIsKept()
    {
        Random.InitState(3);
        StartGame();
        Tap("Main/playBtn");
        // The jelly starts on the left at x -2, and each landing moves it to the other side, so
        // one landing puts it at 2.
        Assert.Equal(-2f, Jelly.x);
        PlayUntilScore(1);
        Assert.Equal(2f, Jelly.x);
        PlayUntilScore(4);
        Assert.Equal(4, Player.Instance.CurrentScore);
        Assert.False(Character.Instance.IsDead);

        // With no more taps, the jelly misses and falls below 0 before the result screen opens.
        Run(3f);
        Assert.True(Character.Instance.IsDead);
        Assert.True(Jelly.y < 0f);
        Assert.True(Shown("Result"));
        Assert.Equal("4", Label("Result/currentScore"));
        Assert.Equal("4", Label("Result/topScore"));

        Restart();
        Tap("Main/playBtn");
        PlayUntilScore(1);
        Bounds wall = Spawn("WallsForwardChunk").GetComponentsInChildren<MonolithPoolHelper>().First(m => Mathf.Abs(m.CachedTransform.position.x) < 3f).GetComponentInChildren<BoxCollider>().bounds;
        // Placing the jelly 0.25 before the wall's collider centre puts it inside the wall at
        // once.
        Character.Instance.Mesh.SetPosition(new Vector3(wall.center.x, 0f, wall.center.z - 0.25f));
        Run(0.1f);
        Assert.True(Character.Instance.IsDead);
        // A wall kill leaves y at 0, which tells it apart from a fall, where y drops below 0.
        Assert.Equal(0f, Jelly.y);
        Run(2f);
        Assert.True(Shown("Result"));
        Assert.Equal(Player.Instance.CurrentScore.ToString(), Label("Result/currentScore"));
        Assert.Equal("4", Label("Result/topScore"));
        // The second run scores less than 4, so the stored top score stays 4.
        Assert.Equal(4, PlayerPrefs.GetInt("TopScoreKey"));
    }

    [Fact]
    public void CoinsPickedUpInARunAreAddedAndKept()
    {
        Random.InitState(3);
        StartGame();
        Tap("Main/playBtn");
        int put = 0;
        for (int score = 1; score <= 8; score++)
        {
            PlayUntilScore(score);
            foreach (Platform platform in PlatformManager.Instance.GeneratedPlatforms)
            {
                // Every coin must hover over an active crafter collider; the point tested sits 0.5
                // below floor level under the coin.
                foreach (Transform coin in platform.GetComponentsInChildren<Transform>().Where(t => t.name == "Coin"))
                {
                    Vector3 under = new Vector3(coin.position.x, -0.5f, coin.position.z);
                    Assert.Contains(platform.Crafters, c => c.isActiveAndEnabled && c.GetComponent<BoxCollider>().bounds.Contains(under));
                    // The same coin is counted again at each later score while its platform
                    // remains, so put can exceed the coins collected.
                    put++;
                }
            }
        }
        Assert.Equal(8, Player.Instance.CurrentScore);
        Assert.InRange(put, 1, 16);
        int coins = PlayerPrefs.GetInt("Coins");
        // At most one coin per scored landing is expected, so 8 landings give between 1 and 8.
        Assert.InRange(coins, 1, 8);
        // Moving the jelly to x 0, between the sides, ends the run by a fall.
        Character.Instance.Mesh.SetPosition(new Vector3(0f, 0f, Jelly.z));
        Run(3f);
        Assert.Equal(coins.ToString(), Label("Result/currentCoins"));

        Restart();
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(coins, BonusManager.Instance.Coins);
    }

    [Fact]
    public void TutorialRunHoldsTimeBeforeTheJumpUntilTheTapAndCompletesWhenTheRunEnds()
    {
        Random.InitState(1);
        StartGame(tutorialDone: false);
        Tap("Main/playBtn", 2f);
        // The tutorial stops time before the first jump, so the jelly's z does not change while
        // Run goes on.
        Assert.Equal(0f, Time.timeScale);
        float z = Jelly.z;
        Run(1f);
        Assert.Equal(z, Jelly.z);

        Tap("Game/fullScreenButton", 0.7f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(2f, Jelly.x);
        // The flag is still 0 here and is set only when the run ends.
        Assert.Equal(0, PlayerPrefs.GetInt("IsTutorialComplete"));

        // The run is expected to end before score 100, with a death.
        PlayUntilScore(100);
        Assert.True(Character.Instance.IsDead);
        Assert.Equal(1, PlayerPrefs.GetInt("IsTutorialComplete"));
        Run(1f);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PoolHandsBackObjectsByKeyAndDifficultyFollowsTheScore()
    {
        Random.InitState(1);
        StartGame();
        PoolManager pool = PoolManager.Instance;
        PoolableObject link = Canvas.parent.Find("Prefabs/Coin").GetComponent<PoolableObject>();
        PoolableObject a = pool.GetObjectFromPool("a", link);
        // A pooled object is named after its key.
        Assert.Equal("a", a.name);
        pool.MoveObjectToPool("a", a);
        // An object handed back under a key is reused for the next request under the same key.
        Assert.Same(a, pool.GetObjectFromPool("a", link));
        pool.MoveObjectToPool("a", a);
        PoolableObject b = pool.GetObjectFromPool("b", link);
        // A different key gets a new object, even though the prefab is the same.
        Assert.NotSame(a, b);
        Assert.Equal("b", b.name);

        Tap("Main/playBtn");
        Assert.Equal(Difficulty.Easy, PlatformManager.Instance.CurrentDifficulty);
        // Scores of 9, 10 and 25 lie on either side of the expected steps: 9 is still Easy, 10
        // becomes Medium and 25 becomes Hard.
        foreach (var (score, difficulty) in new[] { (9, Difficulty.Easy), (10, Difficulty.Medium), (25, Difficulty.Hard) })
        {
            Player.Instance.CurrentScore = score;
            // Removing every platform after the first three makes new ones generate at the new
            // score, which is when difficulty is expected to update.
            PlatformManager.Instance.GeneratedPlatforms.Skip(3).ToList().ForEach(PlatformManager.Instance.RemovePlatform);
            Run(0.5f);
            Assert.Equal(difficulty, PlatformManager.Instance.CurrentDifficulty);
        }
    }
}
