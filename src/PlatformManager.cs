/*
 * Spawns platforms ahead of the character and removes them once they fall far behind, keeping the
 * count near platformsCount. Each Update tops the field up by picking chunks: a start chunk, then
 * a tutorial or start chunk, then sets chosen from the score-based difficulty table. GenerateChunk
 * lays each chunk's platforms end to end along +z, spawning them at once until three exist and
 * queueing the rest at 0.1 s intervals. As the character lands, it tracks the current, previous
 * and next platforms, plays their tweens and raises events. A game reset clears the queue, returns
 * every platform to the pool and rebuilds the opening run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlatformManager : MonoBehaviourSingleton<PlatformManager> {
    public static event Action<Platform> OnPlatformSpawned;
    public static event Action OnCurrentPlatformChanged;
    [SerializeField] List<Chunk> tutorialChunks;
    [SerializeField] Chunk startChunk;
    [SerializeField] List<Chunk> startChunks;
    [SerializeField] List<DifficultyConfig> difficulty;
    [SerializeField] int platformsCount;

    /// <summary>
    /// Percent chance, 0 to 100, that a mirrorable chunk is mirrored; compared against a uniform
    /// roll in GenerateChunk.
    /// </summary>
    [Range(0, 100)]
    [SerializeField] float mirrorChance = 50;

    /// <summary>
    /// Gap along z between the far edge of one platform and the near edge of the next.
    /// </summary>
    [SerializeField] private float rangeBetweenPlatforms = 4;

    /// <summary>
    /// Platforms spawned and not yet removed; Update adds queued configs to this, so queued spawns
    /// count before they exist.
    /// </summary>
    int currentPlatformsCount;

    /// <summary>
    /// Platforms waiting to be spawned one at a time by DequeueConfig.
    /// </summary>
    Queue<PlatformsSpawnConfig> spawnConfigs = new Queue<PlatformsSpawnConfig>();
    List<Platform> generatedPlatforms = new List<Platform>();
    /// <summary>
    /// Bonus points of spawned platforms; RemovePlatform prunes entries that are null or whose z is
    /// below the character's z plus 50.
    /// </summary>
    List<Transform> bonusPlaces = new List<Transform>();

    /// <summary>
    /// Far end of the last spawned platform plus half the gap; the next platform is placed relative
    /// to it.
    /// </summary>
    Vector3 lastSpawnPosition;
    PlatformPhysicListener lastListener;

    Platform currentPlatform;
    Platform previousPlatform;
    Platform nextPlatform;

    public List<Platform> GeneratedPlatforms {
        get {
            return generatedPlatforms;
        }
    }

    public Vector3 LastSpawnPosition {
        get {
            return lastSpawnPosition;
        }

        set {
            if (lastSpawnPosition != value)
                lastSpawnPosition = value;
        }
    }

    public PlatformPhysicListener LastListener {
        get {
            return lastListener;
        }

        set {
            if (lastListener != value)
                lastListener = value;
        }
    }

    public Platform CurrentPlatform {
        get {
            return currentPlatform;
        }

        // Null is ignored, so the current platform is never cleared. The old current becomes
        // previous before it is replaced, the next platform is looked up from the new current, and
        // the event fires last so listeners see all three updated.
        set {
            if (currentPlatform != value) {
                if (value == null) {
                    return;
                }

                PreviousPlatform = currentPlatform;
                currentPlatform = value;

                currentPlatform.LandedOnTweens();

                if (currentPlatform != null) {
                    // Next is the platform after the new current in generatedPlatforms, or null if
                    // the current one is last.
                    NextPlatform = GetNextPlatform();

                    if (NextPlatform != null)
                        NextPlatform.NextPlatformTweens();
                }

                if (OnCurrentPlatformChanged != null) {
                    OnCurrentPlatformChanged();
                }
            }
        }
    }

    public Platform PreviousPlatform {
        get {
            return previousPlatform;
        }

        set {
            if (previousPlatform != value) {
                previousPlatform = value;
            }
        }
    }
    
    /// <summary>
    /// Target for the character's next jump. x flips to the opposite side: a character at x -1
    /// gives 2, and one at x 0 or more gives -2. y is 0, and z is the character's z plus its
    /// ZOffset.
    /// </summary>
    public Vector3 NextPos {
        get {
            Character ch = MonoBehaviourSingleton<Character>.Instance;
            var charPos = ch.Mesh.CentralPoint.CachedTransform.position;

            return new Vector3(ch.Mesh.CentralPoint.CachedTransform.position.x < 0 ? 2 : -2, 0, charPos.z + ch.ZOffset);
        }
    }

    public Platform NextPlatform {
        get {
            // Falls back to the second generated platform when nothing has been set, but only once
            // more than two platforms exist.
            if (nextPlatform == null && generatedPlatforms.Count > 2)
                nextPlatform = generatedPlatforms[1];

            return nextPlatform;
        }

        set {
            if (nextPlatform != value) {
                nextPlatform = value;
            }
        }
    }

    public Difficulty CurrentDifficulty { get; set; }
    Chunk LastChunk { get; set; }

    bool GameStarted { get; set; }

    void Awake() {
        MonoBehaviourSingleton<PlatformManager>.Instance = this;
    }

    void Start() {
        CurrentDifficulty = Difficulty.Easy;
    }

    void Update() {
        // Queued configs count toward the target, so no new chunks are generated while earlier
        // ones are still draining from the queue.
        if (currentPlatformsCount + spawnConfigs.Count < platformsCount) {
            GenerateNextChunks();
        }

        // Walks backwards because RemovePlatform deletes from this list; any platform more than 40
        // units behind the character's z goes back to the pool.
        for (int i = generatedPlatforms.Count - 1; i >= 0; i--) {
            if (generatedPlatforms[i].CachedTransform.position.z + 40 < MonoBehaviourSingleton<Character>.Instance.Mesh.CentralPoint.CachedTransform.position.z) {
                RemovePlatform(generatedPlatforms[i]);
            }
        }
    }

    void OnEnable() {
        GameManager.OnGameReset += GameManager_OnGameReset;
    }

    void OnDisable() {
        GameManager.OnGameReset -= GameManager_OnGameReset;
    }

    public Transform GetPositionForNearestBonus() {
        // Picks a random bonus point on the next platform, or returns null when it has none.
        if (NextPlatform.BonusPoints.Count > 0) {
            return NextPlatform.BonusPoints[UnityEngine.Random.Range(0, NextPlatform.BonusPoints.Count)];
        }

        return null;
    }

    public void GenerateChunk(Chunk c) {
        // Mirroring is decided once per chunk, so all of its platforms share it. Pool keys are the
        // chunk name plus an index; a chunk named Start gives Start_0, Start_1, and so on.
        bool mirrored = c.CanBeMirrored ? UnityEngine.Random.Range(0f, 100f) < mirrorChance : false;

        for (int i = 0; i < c.Platforms.Count; i++) {
            Platform p = c.Platforms[i];

            // Platforms spawn immediately until three exist, and always outside play mode; later
            // ones are queued to spread spawning over time.
            if (generatedPlatforms.Count < 3 || !Application.isPlaying) {
                GeneratePlatform(p, mirrored, c.name + "_" + i);
            } else {
                spawnConfigs.Enqueue(new PlatformsSpawnConfig(p, mirrored, c.name + "_" + i));
            }
        }

        DequeueConfig();
    }

    int spawnQueueId = -1;

    /// <summary>
    /// Runs the queue as a chain of 0.1 s delayed calls, each spawning one platform and scheduling
    /// the next. A pending call is cancelled first so only one chain runs, and a chunk queued
    /// mid-chain just extends it.
    /// </summary>
    void DequeueConfig() {
        if (spawnQueueId > -1) {
            LeanTween.cancel(spawnQueueId);
        }

        if (spawnConfigs.Count > 0) {
            spawnQueueId = LeanTween.delayedCall(0.1f, () => {
                PlatformsSpawnConfig cfg = spawnConfigs.Dequeue();
                GeneratePlatform(cfg.pf, cfg.mirrored, cfg.poolKey);
                DequeueConfig();
            }).id;
        }
    }

    /// <summary>
    /// Before pooling, the platform is dropped from the list, its delete hook runs and a mirrored
    /// platform is unmirrored, so pooled instances return unmirrored.
    /// </summary>
    public void RemovePlatform(Platform pl) {
        for (int i = bonusPlaces.Count - 1; i >= 0; i--) {
            if (bonusPlaces[i] == null || bonusPlaces[i].position.z < MonoBehaviourSingleton<Character>.Instance.Mesh.CentralPoint.CachedTransform.position.z + 50) {
                bonusPlaces.Remove(bonusPlaces[i]);
            }
        }

        if (generatedPlatforms.Contains(pl))
            generatedPlatforms.Remove(pl);

        currentPlatformsCount--;

        pl.OnDeletePlatform();

        if (pl.isMirrored) {
            pl.OnUnMirrorPlatform();
        }

        MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(pl.poolKey, pl);
    }

    /// <summary>
    /// Returns the platform after p in spawn order, or null when p is last or not in the list.
    /// </summary>
    public Platform GetPlatformAfterThis(Platform p) {
        for (int i = 0; i < generatedPlatforms.Count; i++) {
            Platform pl = generatedPlatforms[i];

            if (pl == p && generatedPlatforms.Count - 1 >= i + 1) {
                return generatedPlatforms[i + 1];
            }
        }

        return null;
    }

    /// <summary>
    /// Takes an instance from the pool in play mode or instantiates one in the editor. It then
    /// places the platform, records its bonus points and counts it, applies mirroring and raises
    /// OnPlatformSpawned.
    /// </summary>
    Platform GeneratePlatform(Platform p, bool mirrored, string poolKey) {
        Platform platform = null;

        if (Application.isPlaying) {
            platform = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(poolKey, p) as Platform;
            platform.poolKey = poolKey;
        } else {
            platform = Instantiate(p);
        }

        if (generatedPlatforms.Count == 0) {
            // The first platform centres at forwardDistance / 1.5. With forwardDistance 6 and
            // rangeBetweenPlatforms 4, the centre is at z 4 and the far edge at 7, and
            // LastSpawnPosition becomes 9, half the gap beyond that edge.
            platform.CachedTransform.position = Vector3.zero + Vector3.forward * platform.MainConfig.forwardDistance / 1.5f;

            LastSpawnPosition = platform.CachedTransform.position + Vector3.forward * ((platform.MainConfig.forwardDistance / 2f) + rangeBetweenPlatforms / 2f);

            platform.MainSide = platform.MainConfig.usedSides;
        } else {
            // Each later platform centres half its length plus half the gap past
            // LastSpawnPosition. Continuing the example, a platform with forwardDistance 10
            // centres at 9 + 5 + 2 = 16 and moves LastSpawnPosition to 23, leaving exactly 4
            // between the edges at 7 and 11.
            platform.CachedTransform.position = LastSpawnPosition + Vector3.forward *
                        ((platform.MainConfig.forwardDistance / 2f) + rangeBetweenPlatforms / 2f);

            LastSpawnPosition = platform.CachedTransform.position + Vector3.forward *
                ((platform.MainConfig.forwardDistance / 2f) + rangeBetweenPlatforms / 2f);

            // FromPrevious takes the side of the last generated platform.
            platform.MainSide = platform.MainConfig.usedSides == PlatformSides.FromPrevious ? generatedPlatforms[generatedPlatforms.Count - 1].MainSide : platform.MainConfig.usedSides;
        }

        if (platform.BonusPoints.Count > 0) {
            bonusPlaces.AddRange(platform.BonusPoints);
        }

        currentPlatformsCount++;
        generatedPlatforms.Add(platform);

        if (mirrored) {
            platform.OnMirrorPlatform();
        }

        platform.OnPlatformCreated();

        if (OnPlatformSpawned != null) {
            OnPlatformSpawned(platform);
        }

        return platform;
    }

    /// <summary>
    /// Same search as GetPlatformAfterThis, keyed on CurrentPlatform.
    /// </summary>
    Platform GetNextPlatform() {
        for (int i = 0; i < generatedPlatforms.Count; i++) {
            if (generatedPlatforms[i] == CurrentPlatform && i + 1 < generatedPlatforms.Count) {
                return generatedPlatforms[i + 1];
            }
        }

        return null;
    }

    void GenerateNextChunks() {
        // Only on an empty field: the start chunk, then a random tutorial chunk while the tutorial
        // is incomplete, otherwise a random start chunk.
        if (generatedPlatforms.Count == 0) {
            GenerateChunk(startChunk);

            if (!MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialComplete) {
                GenerateChunk(tutorialChunks[UnityEngine.Random.Range(0, tutorialChunks.Count)]);
            } else {
                GenerateChunk(startChunks[UnityEngine.Random.Range(0, startChunks.Count)]);
            }
        }

        DifficultyConfig dc = null;

        // Takes the first entry whose points exceed the current score, with points 0 as a
        // catch-all, so list order matters. With Easy 100, Medium 300 and Hard 0, a score of 150
        // gives Medium and 500 gives Hard.
        for (int i = 0; i < difficulty.Count; i++) {
            DifficultyConfig cfg = difficulty[i];

            if (MonoBehaviourSingleton<Player>.Instance.CurrentScore < cfg.points || cfg.points == 0) {
                CurrentDifficulty = cfg.difficulty;
                dc = cfg;
                break;
            }
        }

        // A random set of that level: a set marked random yields one chunk through GetChunk,
        // otherwise all of its chunks spawn in order.
        DifficultySet set = dc.sets[UnityEngine.Random.Range(0, dc.sets.Count)];

        if (set.random) {
            Chunk c = GetChunk(set.chunks);
            GenerateChunk(c);
        } else {
            for (int j = 0; j < set.chunks.Count; j++) {
                Chunk c = set.chunks[j];

                GenerateChunk(c);
            }
        }
    }

    /// <summary>
    /// Avoids repeating the last chosen chunk unless the list holds only one. With A, B and C and
    /// LastChunk B, the pick is between A and C.
    /// </summary>
    Chunk GetChunk(List<Chunk> chunks) {
        List<Chunk> allChunks = new List<Chunk>();

        for (int i = 0; i < chunks.Count; i++) {
            Chunk c = chunks[i];

            if (c != LastChunk || chunks.Count == 1) {
                allChunks.Add(c);
            }
        }

        LastChunk = allChunks[UnityEngine.Random.Range(0, allChunks.Count)];
        return LastChunk;
    }

    /// <summary>
    /// Cancels the pending spawn and clears the queue first, so no stale platform appears after the
    /// field is emptied. Platforms are then removed backwards, since removal edits the list.
    /// </summary>
    void GameManager_OnGameReset() {
        if (spawnQueueId > -1) {
            LeanTween.cancel(spawnQueueId);
        }

        spawnConfigs.Clear();

        for (int i = generatedPlatforms.Count - 1; i >= 0; i--) {
            RemovePlatform(generatedPlatforms[i]);
        }

        CurrentDifficulty = Difficulty.Easy;

        // The score is zeroed unless IsScoreSaved is set.
        if (!MonoBehaviourSingleton<Player>.Instance.IsScoreSaved)
            MonoBehaviourSingleton<Player>.Instance.CurrentScore = 0;

        // Three rounds; the first one, on the empty list, adds the start chunks before its
        // difficulty chunk.
        for (int i = 0; i < 3; i++) {
            GenerateNextChunks();
        }
    }

    /// <summary>
    /// One difficulty level, which applies while the score is below points (0 means no limit) and
    /// chooses among its sets.
    /// </summary>
    [Serializable]
    public class DifficultyConfig {
        public Difficulty difficulty;
        public int points;
        public List<DifficultySet> sets;
    }

    /// <summary>
    /// Chunks of one difficulty option; random picks one of them, otherwise all of them spawn in
    /// order.
    /// </summary>
    [Serializable]
    public class DifficultySet {
        public bool random;
        public List<Chunk> chunks;
    }

    /// <summary>
    /// A platform prefab waiting in the spawn queue, with its mirroring flag and pool key.
    /// </summary>
    public class PlatformsSpawnConfig {
        public Platform pf;
        public bool mirrored;
        public string poolKey;

        public PlatformsSpawnConfig(Platform p, bool m, string k) {
            pf = p;
            mirrored = m;
            poolKey = k;
        }
    }
}
