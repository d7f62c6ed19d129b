using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Platform whose pieces shift sideways between local x = -2 and x = 2. Setting MainSide resolves
/// the side and snaps the listeners to the matching x. When the character lands (LandedOnTweens),
/// this platform may slide its right piece. It then steers the next platform, if that one is also a
/// PlatformMovingPart, through MovePlatformToSide. tweenTime, chosen per spawn, sets the duration
/// of every one of these moves.
/// </summary>
public class PlatformMovingPart : Platform
{
    [Serializable]
    public class PlatformMovingPartConfig
    {
        public float minTime = 0.5f;
        public float maxTime = 1f;
        /// <summary>
        /// A percentage from 0 to 100, compared against a random float in LandedOnTweens.
        /// </summary>
        public float activateChance = 70f;
    }

    [SerializeField]
    private PlatformMovingPartConfig config;

    [SerializeField]
    private List<PlatformPhysicListener> listeners;

    [SerializeField]
    private AudioSource sSource;
    public PlatformSides currentSide { get; set; }

    public override PlatformSides MainSide
    {
        get
        {
            return base.MainSide;
        }
        set
        {
            // mainSide keeps the raw value, Random included, while currentSide holds the resolved
            // Left or Right.
            mainSide = value;
            currentSide = value;
            if (currentSide == PlatformSides.Random)
            {
                // A 50/50 choice between Right and Left.
                bool rand = UnityEngine.Random.Range(0, 100) < 50;
                currentSide = rand ? PlatformSides.Right : PlatformSides.Left;
            }

            SetListenersParams();
        }
    }

    private float tweenTime;

    public override void CreateFromPool()
    {
        base.CreateFromPool();
        // Used by the tweens in both LandedOnTweens and MovePlatformToSide.
        tweenTime = UnityEngine.Random.Range(config.minTime, config.maxTime);
    }

    public override void ReturnToPool()
    {
        base.ReturnToPool();
    }

    public override void OnDeletePlatform()
    {
        base.OnDeletePlatform();
        LeanTween.cancel(rightPlatform);
        LeanTween.cancel(leftPlatform);
    }

    public override void LandedOnTweens()
    {
        base.LandedOnTweens();

        if (UnityEngine.Random.Range(0f, 100f) < config.activateChance)
        {
            SoundManager.Instance.PlaySound(sSource, "pMove");
            // The right piece goes to x=2 when currentSide is Left and to x=-2 otherwise.
            LeanTween.moveLocalX(rightPlatform, currentSide == PlatformSides.Left ? 2 : -2, tweenTime).setOnStart(() =>
                {
                    // When the tween starts, the next platform is sent Left if listeners[1] is at
                    // a negative world x and Right otherwise. listeners therefore needs at least
                    // two entries.
                    Platform p = PlatformManager.Instance.GetPlatformAfterThis(this);
                    if (p != null && p is PlatformMovingPart)
                    {
                        (p as PlatformMovingPart).MovePlatformToSide(listeners[1].CachedTransform.position.x < 0 ? PlatformSides.Left : PlatformSides.Right);
                    }
                }).setOnUpdate(RecalculateBounds).setEase(LeanTweenType.easeInOutQuad);
        }
        else
        {
            Platform p = PlatformManager.Instance.GetPlatformAfterThis(this);
            if (p != null && p is PlatformMovingPart)
            {
                PlatformMovingPart pl = p as PlatformMovingPart;
                // Without the slide, the next platform moves only if it sits on the same side. The
                // test here is the reverse of the tween branch: a positive x of listeners[1] sends
                // it Left.
                if (pl.currentSide == currentSide)
                {
                    pl.MovePlatformToSide(listeners[1].CachedTransform.position.x > 0 ? PlatformSides.Left : PlatformSides.Right);
                }
            }
        }
    }

    public void MovePlatformToSide(PlatformSides side)
    {
        currentSide = side;

        SoundManager.Instance.PlaySound(sSource, "pMove");
        // Both pieces go to -2 for Left or 2 for Right, and each recalculates bounds when it
        // finishes.
        LeanTween.moveLocalX(leftPlatform, currentSide == PlatformSides.Left ? -2 : 2, tweenTime).setOnComplete(RecalculateBounds).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.moveLocalX(rightPlatform, currentSide == PlatformSides.Left ? -2 : 2, tweenTime).setOnComplete(RecalculateBounds).setEase(LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Parameterless overload used for setOnComplete. The float overload serves setOnUpdate.
    /// </summary>
    void RecalculateBounds()
    {
        RecalculateBounds(0f);
    }

    void RecalculateBounds(float val)
    {
        for (int i = 0; i < Crafters.Count; i++)
        {
            Crafters[i].RecalculateBoundsWithNewPosition();
        }
    }

    void SetListenersParams()
    {
        for (int i = 0; i < listeners.Count; i++)
        {
            PlatformPhysicListener lis = listeners[i];
            Vector3 pos = lis.transform.localPosition;
            // Listeners are snapped at once rather than tweened: -2 for Left, 2 for Right.
            pos.x = currentSide == PlatformSides.Left ? -2 : 2;
            lis.transform.localPosition = pos;
        }
    }
}
