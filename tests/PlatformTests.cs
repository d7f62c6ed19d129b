/*
 * Special platform chunks are checked by appending a named chunk prefab after the first landing
 * and then placing the jelly at a chosen part of it. Spawn seeds the random generator, starts a
 * run, scores once, generates the chunk from the scene's Prefabs holder and returns the newest
 * platform. Put must follow Spawn because it reads that platform's child positions. Each test then
 * runs time and checks how the platform's parts slid, appeared, broke or stopped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Special platforms react as the jelly comes onto them.</summary>
public class PlatformTests : GameTest
{
    private Platform Spawn(string chunk)
    {
        // Seeding before StartGame makes sides and layouts repeat from one test run to the next,
        // so the fixed x and z values asserted below hold.
        Random.InitState(1);
        StartGame();
        Tap("Main/playBtn");
        // Scoring once puts the run in progress before the chunk is appended behind the platforms
        // already generated.
        PlayUntilScore(1);
        PlatformManager.Instance.GenerateChunk(Canvas.parent.Find("Prefabs/" + chunk).GetComponent<Chunk>());
        Run(0.5f);
        // The chunk's platforms are appended at the end, so the last one is the newest; a chunk of
        // two platforms leaves its first at index ^2.
        return PlatformManager.Instance.GeneratedPlatforms.Last();
    }

    /// <summary>
    /// Uses the world x of the named child part, y 0, and a z offset from the platform origin; for
    /// example, a platform at z 40 with offset -5 puts the jelly at z 35, just before it.
    /// </summary>
    private void Put(Platform p, string part, float z)
    {
        Vector3 pos = p.CachedTransform.Find(part).position;
        Character.Instance.Mesh.SetPosition(new Vector3(pos.x, 0f, p.CachedTransform.position.z + z));
    }

    [Fact]
    public void MovingPartSlidesItsFarPartToTheOtherSideOnLandingAndBringsTheNextMovingPartToItsSide()
    {
        Platform next = Spawn("MovingPartChunk");
        // The moving-part chunk yields two platforms: p is the one landed on and next follows it.
        Platform p = PlatformManager.Instance.GeneratedPlatforms[^2];
        Transform far = p.CachedTransform.Find("rightPlatform");
        float x = far.position.x;
        // The main side of next is set opposite to the far part's current side; for example, x = 2
        // gives Left, and next's parts are expected to gather at 2, where the far part stood.
        next.MainSide = x < 0f ? PlatformSides.Right : PlatformSides.Left;
        Put(p, "leftPlatform", -5f);
        Run(1.5f);
        Assert.Same(p, PlatformManager.Instance.CurrentPlatform);
        // Exact equality means the far part is mirrored about the centre line, so 2 becomes -2.
        Assert.Equal(-x, far.position.x);
        Assert.Equal(x, next.CachedTransform.Find("leftPlatform").position.x);
        Assert.Equal(x, next.CachedTransform.Find("rightPlatform").position.x);
    }

    [Fact]
    public void MovingForwardPushesItsRightPartForwardWhenTheJellyEntersItsTrigger()
    {
        Platform p = Spawn("MovingForwardChunk");
        Transform right = p.CachedTransform.Find("rightPlatform");
        // The right part starts 3 units behind the origin and ends 3 ahead, a push of 6.
        Assert.Equal(-3f, right.localPosition.z);
        Put(p, "leftPlatform", -5.8f);
        Run(1.5f);
        Assert.Equal(3f, right.localPosition.z);
    }

    [Fact]
    public void HiddenFloorSlidesItsHiddenPartsInAsTheJellyComes()
    {
        Platform p = Spawn("HiddenFloorChunk");
        // Passing true includes inactive children; the hidden tiles start inactive and would
        // otherwise be missing from the list.
        var tiles = p.GetComponentsInChildren<Transform>(true).Where(t => t.name == "hidden").ToList();
        Assert.All(tiles, t => Assert.False(t.gameObject.activeSelf));
        Put(p, p.MainSide == PlatformSides.Left ? "leftPlatform" : "rightPlatform", -5.8f);
        Run(1f);
        var shown = tiles.Where(t => t.gameObject.activeSelf).ToList();
        Assert.Equal(2, shown.Count);
        // Exactly two tiles slide in, at local x -2 for a left main side and 2 for a right one.
        Assert.All(shown, t => Assert.Equal(p.MainSide == PlatformSides.Left ? -2f : 2f, t.localPosition.x));
    }

    [Fact]
    public void DroppingFloorBreaksItsTilesIntoShardsAsTheJellyComes()
    {
        Platform p = Spawn("DropingFloorChunk");
        // Only tiles active at the start are listed, and their positions are read later from the
        // same Transforms after they are switched off.
        var tiles = p.GetComponentsInChildren<Transform>(true).Where(t => t.name == "tile").ToList();
        Put(p, "leftPlatform", -5.8f);
        Run(3f);
        var gone = tiles.Where(t => !t.gameObject.activeSelf).Select(t => t.position).ToList();
        Assert.NotEmpty(gone);
        PoolableObject shards = PoolManager.Instance.GetObjectFromPool(PhysicalShards.SHARDS_KEY, null);
        // The pool is expected to hand back the shards object, which stands where one of the
        // vanished tiles stood.
        Assert.Contains(shards.CachedTransform.position, gone);
    }

    [Fact]
    public void WallsMoveAndStopDownWhenTheJellyComesNear()
    {
        Platform p = Spawn("WallsForwardChunk");
        // Walls within 3 units of the centre line are the two in the jelly's path; walls further
        // out are left out.
        var walls = p.GetComponentsInChildren<MonolithPoolHelper>().Where(m => Mathf.Abs(m.CachedTransform.position.x) < 3f).ToList();
        Assert.Equal(2, walls.Count);
        float z = walls[0].CachedTransform.position.z;
        Run(1.5f);
        Assert.NotEqual(z, walls[0].CachedTransform.position.z);
        // A collider whose top is above 0 stands above the floor and can block the jelly.
        Assert.All(walls, w => Assert.True(w.GetComponentInChildren<BoxCollider>().bounds.max.y > 0f));

        // Walls with different times each finish their moves: one at rest stands at an end of its way.
        float[] last = walls.Select(w => w.CachedTransform.localPosition.z).ToArray();
        for (int f = 0; f < 150; f++)
        {
            EngineLoop.Frame(Frame);
            for (int i = 0; i < walls.Count; i++)
            {
                float wz = walls[i].CachedTransform.localPosition.z;
                // A wall that did not move this frame must sit within 0.01 of local z -3 or 3, the
                // ends of its travel.
                Assert.True(wz != last[i] || Mathf.Abs(Mathf.Abs(wz) - 3f) < 0.01f, "wall at rest at " + wz);
                last[i] = wz;
            }
        }

        // Placing the jelly 8.5 before the platform origin brings it near enough to stop the
        // walls.
        Put(p, "leftPlatform", -8.5f);
        Run(3f);
        z = walls[0].CachedTransform.position.z;
        Run(2f);
        Assert.Equal(z, walls[0].CachedTransform.position.z);
        // A collider top below 0 means the wall has sunk beneath the floor and no longer blocks.
        Assert.All(walls, w => Assert.True(w.GetComponentInChildren<BoxCollider>().bounds.max.y < 0f));
    }
}
