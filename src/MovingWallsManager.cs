/*
 * Returns the moving-wall settings for the difficulty that PlatformManager currently reports,
 * picking the forward or the left-right set. The list is filled in the inspector, and Awake
 * registers this component as the shared Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moving walls settings per difficulty and direction.
/// </summary>
public class MovingWallsManager : MonoBehaviourSingleton<MovingWallsManager>
{
    [Serializable]
    public class DifficultyWallsConfig
    {
        public Difficulty difficulty;
        public MovingWallsConfig forward;
        public MovingWallsConfig leftRight;
    }

    [SerializeField]
    private List<DifficultyWallsConfig> configs;

    private void Awake()
    {
        MonoBehaviourSingleton<MovingWallsManager>.Instance = this;
    }

    public MovingWallsConfig GetConfigForCurrentDifficulty(bool forward)
    {
        Difficulty difficulty = MonoBehaviourSingleton<PlatformManager>.Instance.CurrentDifficulty;
        // List.Find returns the first entry with that difficulty, so later duplicates are ignored.
        // Each difficulty that can be current needs an entry.
        DifficultyWallsConfig config = configs.Find(x => x.difficulty == difficulty);
        return forward ? config.forward : config.leftRight;
    }
}
