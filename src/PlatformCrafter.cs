/*
 * Builds a platform from pooled copies of one part prefab, laid end to end along local z and
 * centred on this object. It also keeps JumpBound, a box of the configured size around the
 * platform's world position. CreatePlatformWithSize first returns any earlier parts to the pool,
 * so it can be called again to rebuild. The parts list is the state that building, shadow
 * switching and returning all share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Lays a platform out of pooled parts along its length and keeps the box the jelly can land in.
/// </summary>
public class PlatformCrafter : MonoBehaviour
{
    [SerializeField]
    private PoolableObject partLink;
    [SerializeField]
    private Vector3 size;
    [SerializeField]
    private float partLength = 1f;

    private List<PoolableObject> parts = new List<PoolableObject>();

    public Bounds JumpBound { get; private set; }

    public void CreatePlatformWithSize(bool castShadows)
    {
        MovePartsToPool();
        // Rounds the length to whole parts, with at least one. For example, size.z 5 with
        // partLength 1 gives 5 parts, and size.z 0.2 still gives 1. Math.Round rounds halves to
        // even, so 2.5 gives 2.
        int count = Math.Max(1, (int)Math.Round(size.z / partLength));
        for (int i = 0; i < count; i++)
        {
            // The prefab's name is the pool key, the same key MovePartsToPool uses.
            PoolableObject part = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(partLink.name, partLink);
            part.CachedTransform.parent = transform;
            // Centres each part in its slot: with 5 parts of length 1, part 0 sits at z -2 and
            // part 4 at z +2.
            part.CachedTransform.localPosition = Vector3.forward * (partLength * (i + 0.5f) - size.z / 2f);
            parts.Add(part);
        }
        TurnOnShadows(castShadows);
        RecalculateBoundsWithNewPosition();
    }

    public void RecalculateBoundsWithNewPosition()
    {
        // JumpBound does not follow the transform, and it ignores rotation and scale. Call this
        // again after moving the platform.
        JumpBound = new Bounds(transform.position, size);
    }

    public void MovePartsToPool()
    {
        for (int i = 0; i < parts.Count; i++)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(partLink.name, parts[i]);
        }
        parts.Clear();
    }

    public void TurnOnShadows(bool on)
    {
        for (int i = 0; i < parts.Count; i++)
        {
            MeshRenderer[] renderers = parts[i].GetComponentsInChildren<MeshRenderer>(true);
            for (int j = 0; j < renderers.Length; j++)
            {
                renderers[j].shadowCastingMode = on ? ShadowCastingMode.On : ShadowCastingMode.Off;
            }
        }
    }
}
