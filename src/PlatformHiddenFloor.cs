/*
 * Platform with extra floor pieces that stay hidden until the character's collider enters the
 * trigger and then slide in from the side as the character approaches. On creation it picks one of
 * the configured sets, avoiding sets picked recently by any instance. It uses the set's left or
 * right lists according to MainSide and records each piece's original x. After the trigger fires,
 * Update calls ActivatePlatform on every piece each frame. A piece within showRange of the
 * character starts at x=-15 or x=15 and tweens back to its original x. ReturnToPool hides the
 * pieces, restores their x and clears the per-use lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlatformHiddenFloor : Platform
{
    [Serializable]
    public class PlatformSets
    {
        public List<GameObject> left;
        public List<AudioSource> leftSources;
        public List<GameObject> right;
        public List<AudioSource> rightSources;
        public float showTime = 0.5f;
        public float showRange = 11f;
    }

    /// <summary>
    /// Static, so it is shared by every instance. It holds the indexes of recently chosen sets and,
    /// once full, is kept at step entries by OnPlatformCreated.
    /// </summary>
    private static List<int> usedIndexes = new List<int>();

    [SerializeField]
    private List<PlatformSets> sets;
    [SerializeField]
    private BoxCollider trigger;
    [SerializeField]
    private List<AudioSource> sources;

    private PlatformSets currentSet;
    private List<GameObject> setPlatforms;
    private List<AudioSource> setSources;

    private bool isPlatformActivated;

    private List<float> startXs = new List<float>();
    private List<GameObject> activated = new List<GameObject>();

    /// <summary>
    /// Number of recent set indexes kept in usedIndexes.
    /// </summary>
    private int step = 2;

    void Update()
    {
        // Once triggered, every piece is retried each frame and ActivatePlatform skips those
        // already shown. setSources is read with the same index, so it needs at least as many
        // entries as setPlatforms.
        if (isPlatformActivated)
        {
            for (int i = 0; i < setPlatforms.Count; i++)
            {
                ActivatePlatform(setPlatforms[i], setSources[i]);
            }
        }
    }

    void OnEnable()
    {
        JellyMeshReferencePoint.OnJellyTriggerEnter += JellyMeshReferencePoint_OnJellyTriggerEnter;
    }

    void OnDisable()
    {
        JellyMeshReferencePoint.OnJellyTriggerEnter -= JellyMeshReferencePoint_OnJellyTriggerEnter;
    }

    public override void OnPlatformCreated()
    {
        // Example with three sets and usedIndexes {0, 2}: one entry, say 2, is removed, leaving
        // {0}. GenerateSet then picks from sets 1 and 2 and adds the choice, so the list holds two
        // entries again.
        if (usedIndexes.Count < step)
        {
            GenerateSet();
        }
        else
        {
            usedIndexes.Remove(usedIndexes[UnityEngine.Random.Range(0, usedIndexes.Count)]);
            GenerateSet();
        }

        // Rebuilds the main side's piece and every piece of the chosen set, then recalculates
        // bounds once.
        GameObject mainPlatform = MainSide == PlatformSides.Left ? leftPlatform : rightPlatform;
        PlatformCrafter mainCrafter = mainPlatform.GetComponentInChildren<PlatformCrafter>(true);
        if (mainCrafter != null)
        {
            mainCrafter.CreatePlatformWithSize(false);
        }

        for (int i = 0; i < setPlatforms.Count; i++)
        {
            PlatformCrafter crafter = setPlatforms[i].GetComponentInChildren<PlatformCrafter>(true);
            if (crafter != null)
            {
                crafter.CreatePlatformWithSize(false);
            }
        }

        RecalculateBounds();
    }

    public override void OnDeletePlatform()
    {
        base.OnDeletePlatform();
        for (int i = 0; i < setPlatforms.Count; i++)
        {
            LeanTween.cancel(setPlatforms[i]);
        }
    }

    public override void ReturnToPool()
    {
        base.ReturnToPool();
        // Clearing activated lets every piece slide in again on the next use.
        activated.Clear();
        for (int i = 0; i < setPlatforms.Count; i++)
        {
            GameObject platform = setPlatforms[i];
            platform.SetActive(false);
            Vector3 pos = platform.transform.localPosition;
            // startXs was filled by GenerateSet in the same order as setPlatforms, so index i
            // gives this piece's original x.
            pos.x = startXs[i];
            platform.transform.localPosition = pos;
            LeanTween.cancel(platform);
        }
        startXs.Clear();
    }

    public override void CreateFromPool()
    {
        base.CreateFromPool();
        isPlatformActivated = false;
        // Re-enables the trigger that JellyMeshReferencePoint_OnJellyTriggerEnter switched off.
        trigger.enabled = true;
    }

    private void GenerateSet()
    {
        List<PlatformSets> available = new List<PlatformSets>();
        for (int i = 0; i < sets.Count; i++)
        {
            // A single set is always available. Without this check it could already be in
            // usedIndexes, available would be empty, and indexing it would throw.
            if (!usedIndexes.Contains(i) || sets.Count == 1)
            {
                available.Add(sets[i]);
            }
        }

        // The integer form of Random.Range excludes the maximum, so index falls within available.
        int index = UnityEngine.Random.Range(0, available.Count);
        currentSet = available[index];
        setPlatforms = MainSide == PlatformSides.Left ? currentSet.left : currentSet.right;
        setSources = MainSide == PlatformSides.Left ? currentSet.leftSources : currentSet.rightSources;

        for (int i = 0; i < setPlatforms.Count; i++)
        {
            GameObject platform = setPlatforms[i];
            startXs.Add(platform.transform.localPosition.x);
        }

        // Finds the chosen set's index by reference so that it can be recorded in usedIndexes.
        for (int i = 0; i < sets.Count; i++)
        {
            if (sets[i] == currentSet)
            {
                usedIndexes.Add(i);
                break;
            }
        }
    }

    private void ActivatePlatform(GameObject obj, AudioSource source)
    {
        if (!activated.Contains(obj))
        {
            // Example: a piece at z=50 with showRange 11 appears once the character's z passes 39.
            if (obj.transform.position.z - currentSet.showRange < Character.Instance.Mesh.CachedTransform.position.z)
            {
                // A 50/50 choice of which side the piece slides in from.
                int startX = UnityEngine.Random.Range(0, 100) < 50f ? -15 : 15;
                // The configured x is read before the piece is moved away, so the tween returns it
                // to its designed spot.
                float targetX = obj.transform.localPosition.x;
                obj.transform.localPosition = new Vector3(startX, obj.transform.localPosition.y, obj.transform.localPosition.z);
                obj.SetActive(true);
                LeanTween.moveLocalX(obj, targetX, currentSet.showTime).setOnComplete(() =>
                    {
                        // Bounds are recalculated only on arrival, not while the piece is moving.
                        RecalculateBounds();
                        SoundManager.Instance.PlaySound(source, "phMoveStop");
                    }).setEase(LeanTweenType.easeOutCubic);
                activated.Add(obj);
            }
        }
    }

    void JellyMeshReferencePoint_OnJellyTriggerEnter(JellyMesh.JellyCollider obj)
    {
        // Reacts only to this platform's own trigger collider. Disabling the trigger makes
        // activation happen once per spawn.
        if (trigger == obj.Collider)
        {
            isPlatformActivated = true;
            trigger.enabled = false;
        }
    }

    void RecalculateBounds()
    {
        for (int i = 0; i < Crafters.Count; i++)
        {
            if (Crafters[i].isActiveAndEnabled)
            {
                Crafters[i].RecalculateBoundsWithNewPosition();
            }
        }
    }
}
