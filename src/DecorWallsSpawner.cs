/*
 * Pairs each spawned platform with a pooled DecorWalls placed at the platform's position plus
 * offset. Two parallel lists hold a platform and its decor at the same index. Each frame, pairs
 * whose platform has left PlatformManager.GeneratedPlatforms are returned to the pool. A platform
 * spawned again first releases its old decor.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a pooled DecorWalls beside every spawned platform and takes it back when the platform goes.
/// </summary>
public class DecorWallsSpawner : MonoBehaviour
{
    [SerializeField]
    private DecorWalls decorLink;
    [SerializeField]
    private Vector3 offset;

    private List<Platform> platforms = new List<Platform>();
    private List<DecorWalls> decors = new List<DecorWalls>();

    private void OnEnable()
    {
        PlatformManager.OnPlatformSpawned += PlatformManager_OnPlatformSpawned;
    }

    private void OnDisable()
    {
        PlatformManager.OnPlatformSpawned -= PlatformManager_OnPlatformSpawned;
    }

    private void Update()
    {
        List<Platform> generated = MonoBehaviourSingleton<PlatformManager>.Instance.GeneratedPlatforms;
        // Iterates backwards so that Release's RemoveAt keeps the remaining indexes valid.
        for (int i = platforms.Count - 1; i >= 0; i--)
        {
            if (!generated.Contains(platforms[i]))
            {
                Release(i);
            }
        }
    }

    private void PlatformManager_OnPlatformSpawned(Platform platform)
    {
        // A reused platform already in the list gets fresh decor instead of a second pair.
        int index = platforms.IndexOf(platform);
        if (index >= 0)
        {
            Release(index);
        }
        DecorWalls decor = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(decorLink.name, decorLink) as DecorWalls;
        decor.CachedTransform.position = platform.CachedTransform.position + offset;
        platforms.Add(platform);
        decors.Add(decor);
    }

    /// <summary>
    /// Both lists lose the same index, so platforms and decors stay aligned.
    /// </summary>
    private void Release(int index)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(decorLink.name, decors[index]);
        platforms.RemoveAt(index);
        decors.RemoveAt(index);
    }
}
