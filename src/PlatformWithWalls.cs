/*
 * Platform that takes two walls from the pool, places them at leftPos and rightPos, and repeatedly
 * moves them along x or z. Each leg goes to the negation of the current local coordinate.
 * OnPlatformCreated spawns the walls and reads the difficulty config from MovingWallsManager. The
 * cycle starts at once, or from Update when the character comes within activateRange. Tweens runs
 * one two-leg cycle per wall, and the shared wallsToFinish counter restarts it when every wall is
 * done. Once the character nears a wall, Update raises disableOnNextTween. The next leg check then
 * sets Disabled, which swaps the wall lights and lowers the walls, ending the loop.
 * OnDeletePlatform stops the delays, snaps the walls up and returns them to the pool.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlatformWithWalls : Platform
{
    /// <summary>
    /// Pairs a callback with a wait in seconds so that both travel through the single object
    /// argument of StartCoroutine("Delay", ...).
    /// </summary>
    public class DelayWithAction
    {
        public System.Action action;
        public float delay;

        public DelayWithAction(System.Action a, float d)
        {
            action = a;
            delay = d;
        }
    }

    [Serializable]
    public class PlatformWithWallsConfig
    {
        public PFWithWallsDirection direction;
        public bool shouldStartOnRange;
        public float delay = 0.3f;
        public LeanTweenType easeType = LeanTweenType.easeInOutBack;
        public bool shouldBeDisabled = true;
        public float activateRange = 50f;
    }

    /// <summary>
    /// Acts only on a change. It swaps each wall's lit and unlit objects and, when becoming
    /// disabled, tweens both walls down without forcing. Setting it back to false only swaps the
    /// lights.
    /// </summary>
    private bool Disabled
    {
        get
        {
            return disabled;
        }
        set
        {
            if (disabled != value)
            {
                disabled = value;
                if (leftWall != null)
                {
                    leftWall.LightOn.gameObject.SetActive(!disabled);
                    leftWall.LightOff.gameObject.SetActive(disabled);
                }
                if (rightWall != null)
                {
                    rightWall.LightOn.gameObject.SetActive(!disabled);
                    rightWall.LightOff.gameObject.SetActive(disabled);
                }
                if (disabled)
                {
                    MoveMonolithDown(true);
                }
            }
        }
    }

    /// <summary>
    /// Only the false to true transition does anything, calling PlatformStart. Setting false does
    /// not stop running tweens.
    /// </summary>
    private bool IsStarted
    {
        get
        {
            return isStarted;
        }
        set
        {
            if (isStarted != value)
            {
                isStarted = value;
                if (isStarted)
                {
                    PlatformStart();
                }
            }
        }
    }

    [SerializeField]
    private PlatformWithWallsConfig config;

    private MovingWallsConfig CurrentConfig
    {
        get;
        set;
    }

    [SerializeField]
    private Transform leftPos;
    [SerializeField]
    private Transform rightPos;

    private MonolithPoolHelper leftWall;
    private MonolithPoolHelper rightWall;

    private bool ConfigSet
    {
        get;
        set;
    }

    private float leftWallTime;
    private float rightWallTime;

    /// <summary>
    /// Raised by Update when the character is near. It is checked when the next leg or delay
    /// starts, so a move already running finishes before the walls are disabled.
    /// </summary>
    private bool disableOnNextTween;

    /// <summary>
    /// Walls whose current two-leg cycle is still running. The last one to finish calls Tweens
    /// again.
    /// </summary>
    private int wallsToFinish;

    private bool disabled;

    private bool isStarted;

    private MovingWallsManager cachedWallCfg;

    private MovingWallsManager CachedWallCfg
    {
        get
        {
            if (cachedWallCfg == null)
            {
                cachedWallCfg = MovingWallsManager.Instance;
            }
            return cachedWallCfg;
        }
    }

    private Character cachedCharacter;

    private Character CachedCharacter
    {
        get
        {
            if (cachedCharacter == null)
            {
                cachedCharacter = Character.Instance;
            }
            return cachedCharacter;
        }
    }

    void Update()
    {
        if (ConfigSet)
        {
            if (IsStarted)
            {
                // Checks run only while the walls still move, disabling is configured, and the
                // flag is not yet set.
                if (!Disabled && config.shouldBeDisabled && !disableOnNextTween)
                {
                    if (leftWall != null)
                    {
                        // Example: a wall at z=120 with range 30 is flagged once the character's
                        // central point passes z=90.
                        if (leftWall.CachedTransform.position.z - CurrentConfig.range < CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                        {
                            disableOnNextTween = true;
                        }
                    }
                    if (rightWall != null)
                    {
                        if (rightWall.CachedTransform.position.z - CurrentConfig.range < CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                        {
                            disableOnNextTween = true;
                        }
                    }
                }
            }
            else
            {
                // Example: a platform at z=200 with forwardDistance 40 and activateRange 50 starts
                // once the character passes z=130.
                if (CachedTransform.position.z - (MainConfig.forwardDistance * 0.5f) - config.activateRange < CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                {
                    IsStarted = true;
                }
            }
        }
    }

    public override void ReturnToPool()
    {
        base.ReturnToPool();
        // ConfigSet is cleared so that Update does nothing until the next OnPlatformCreated.
        // IsStarted = false does not call PlatformStart.
        ConfigSet = false;
        IsStarted = false;
        Disabled = false;
        disableOnNextTween = false;
    }

    public override void OnDeletePlatform()
    {
        base.OnDeletePlatform();
        // Stopping by name matches the string-based StartCoroutine in TweenX, so pending waits for
        // X legs are dropped.
        StopCoroutine("Delay");
        // The forced move snaps both walls up and restarts their particles before they go back to
        // the pool.
        MoveMonolithDown(false, true);
        MonolithPoolHelper link = CachedPool.MonolithLink;
        if (leftWall != null)
        {
            LeanTween.cancel(leftWall.gameObject);
            // Both walls are returned under the pool key named after MonolithLink, the same key
            // they were taken with.
            CachedPool.MoveObjectToPool(link.name, leftWall);
        }
        if (rightWall != null)
        {
            LeanTween.cancel(rightWall.gameObject);
            CachedPool.MoveObjectToPool(link.name, rightWall);
        }
    }

    public override void OnPlatformCreated()
    {
        base.OnPlatformCreated();
        // Walls are spawned only in play mode. Tweens also returns early outside play mode.
        if (Application.isPlaying)
        {
            MonolithPoolHelper link = CachedPool.MonolithLink;
            if (leftPos != null)
            {
                leftWall = CachedPool.GetObjectFromPool(link.name,link) as MonolithPoolHelper;
                // The wall takes the marker's parent and local position, so it sits where the
                // marker is within the platform.
                leftWall.CachedTransform.parent = leftPos.parent;
                leftWall.CachedTransform.localPosition = leftPos.localPosition;
            }
            if (rightPos != null)
            {
                rightWall = CachedPool.GetObjectFromPool(link.name,link) as MonolithPoolHelper;
                rightWall.CachedTransform.parent = rightPos.parent;
                rightWall.CachedTransform.localPosition = rightPos.localPosition;
            }
            // The argument is true only for Forward, so forward and sideways walls read separate
            // difficulty configs.
            CurrentConfig = CachedWallCfg.GetConfigForCurrentDifficulty(config.direction == PFWithWallsDirection.Forward);
            // Without range starting, the cycle starts here. Update begins its distance checks
            // once ConfigSet is true.
            if (!config.shouldStartOnRange)
            {
                IsStarted = true;
            }
            ConfigSet = true;
        }
    }

    private void PlatformStart()
    {
        // Each wall gets its own duration, drawn once per start and reused for every leg.
        rightWallTime = UnityEngine.Random.Range(CurrentConfig.minTime, CurrentConfig.maxTime);
        leftWallTime = UnityEngine.Random.Range(CurrentConfig.minTime, CurrentConfig.maxTime);
        if (config.direction == PFWithWallsDirection.LeftRight)
        {
            // For LeftRight, a 50% chance mirrors both walls' world x (for example 3 becomes -3),
            // so they begin from the opposite sides.
            bool shouldChange = UnityEngine.Random.Range(0, 100) < 50;
            if (shouldChange)
            {
                if (leftWall != null)
                {
                    Vector3 pos = leftWall.CachedTransform.position;
                    pos.x = -pos.x;
                    leftWall.CachedTransform.position = pos;
                }
                if (rightWall != null)
                {
                    Vector3 pos = rightWall.CachedTransform.position;
                    pos.x = -pos.x;
                    rightWall.CachedTransform.position = pos;
                }
            }
        }

        Tweens();
    }

    private void Tweens()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // Checked at the start of each cycle. Disabling here schedules nothing more, so the loop
        // ends.
        if (disableOnNextTween)
        {
            Disabled = true;
            return;
        }
        // Example: with both walls this is 2. The first wall to finish its second leg brings it to
        // 1 and the second brings it to 0, which restarts Tweens. With no walls it is 0 and
        // nothing is scheduled.
        wallsToFinish = (leftWall != null ? 1 : 0) + (rightWall != null ? 1 : 0);
        if (leftWall != null)
        {
            // Clears any tween still running on a wall before new legs are scheduled on it.
            LeanTween.cancel(leftWall.gameObject);
        }
        if (rightWall != null)
        {
            LeanTween.cancel(rightWall.gameObject);
        }
        if (config.direction == PFWithWallsDirection.Forward)
        {
            if (leftWall != null)
            {
                // The first leg targets minus the current local z. The second leg computes its
                // target after the first ends, so it returns. Example: 4, then -4, then 4.
                TweenZ(leftWall, -leftWall.CachedTransform.localPosition.z, leftWallTime, config.delay, () =>
                    {
                        TweenZ(leftWall, -leftWall.CachedTransform.localPosition.z, leftWallTime, config.delay, () =>
                            {
                                if (--wallsToFinish == 0)
                                {
                                    Tweens();
                                }
                            });
                    });
            }

            if (rightWall != null)
            {
                TweenZ(rightWall, -rightWall.CachedTransform.localPosition.z, rightWallTime, config.delay, () =>
                    {
                        TweenZ(rightWall, -rightWall.CachedTransform.localPosition.z, rightWallTime, config.delay, () =>
                            {
                                if (--wallsToFinish == 0)
                                {
                                    Tweens();
                                }
                            });
                    });
            }
        }
        else
        {
            if (leftWall != null)
            {
                // X legs go through TweenX, which waits config.delay in a coroutine. Z legs use
                // the tween's own delay instead.
                TweenX(leftWall, -leftWall.CachedTransform.localPosition.x, leftWallTime, config.delay, () =>
                    {
                        TweenX(leftWall, -leftWall.CachedTransform.localPosition.x, leftWallTime, config.delay, () =>
                            {
                                if (--wallsToFinish == 0)
                                {
                                    Tweens();
                                }
                            });
                    });
            }

            if (rightWall != null)
            {
                TweenX(rightWall, -rightWall.CachedTransform.localPosition.x, rightWallTime, config.delay, () =>
                    {
                        TweenX(rightWall, -rightWall.CachedTransform.localPosition.x, rightWallTime, config.delay, () =>
                            {
                                if (--wallsToFinish == 0)
                                {
                                    Tweens();
                                }
                            });
                    });
            }
        }
    }

    private void MoveMonolithDown(bool down, bool force = false)
    {
        if (leftWall != null)
        {
            leftWall.MoveMonolithDown(down, force);
        }

        if (rightWall != null)
        {
            rightWall.MoveMonolithDown(down, force);
        }
    }

    /// <summary>
    /// Waits da.delay seconds frame by frame and cuts the wait short once disabling is pending. If
    /// the flag is set, it disables the walls and drops the action, so that wall neither moves nor
    /// counts down wallsToFinish.
    /// </summary>
    IEnumerator Delay(DelayWithAction da)
    {
        float timer = 0f;

        while (timer < da.delay)
        {
            yield return null;

            timer += Time.deltaTime;

            // Ending the wait early makes disabling take effect on the next frame rather than
            // after the full delay.
            if (disableOnNextTween || Disabled)
            {
                timer = da.delay;
            }
        }

        if (disableOnNextTween)
        {
            Disabled = true;
            yield break;
        }

        if (da.action != null)
        {
            da.action();
        }
    }

    private void TweenX(MonolithPoolHelper obj, float position, float time,float delay, System.Action action)
    {
        // Once disabled, no leg is scheduled, so the callback chain for this wall ends here.
        if (Disabled)
        {
            return;
        }
        StartCoroutine("Delay", new DelayWithAction(() =>
            {
                if (GameManager.IsGameStarted)
                {
                    // The sound plays only while the game has started and the wall is ahead of the
                    // character by less than 60 units. Example: a wall at z=150 plays with the
                    // character at z=100 but not at z=80.
                    if (obj.CachedTransform.position.z > CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                    {
                        if (obj.CachedTransform.position.z - 60f < CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                        {
                            SoundManager.Instance.PlaySound(obj.Source, "mMove");
                        }
                    }
                }
                // position was computed when TweenX was called. For the second leg that call
                // happens inside the first leg's callback, after the first leg has finished.
                LeanTween.moveLocalX(obj.gameObject, position, time).setEase(config.easeType).setOnComplete(() =>
                    {
                        if (action != null)
                        {
                            action();
                        }
                    });
            }, delay));
    }

    private void TweenZ(MonolithPoolHelper obj, float position, float time,float delay, System.Action action)
    {
        // Z legs check the flag immediately because their wait happens inside the tween rather
        // than in Delay.
        if (disableOnNextTween)
        {
            Disabled = true;
            return;
        }
        // The delay is applied through the descriptor's delay field at the end of the chain. The
        // start callback therefore runs after that wait, and the distance check for the sound uses
        // positions at that moment.
        LeanTween.moveLocalZ(obj.gameObject, position, time).setEase(config.easeType).setOnComplete(() =>
            {
                if (action != null)
                {
                    action();
                }
            }).setOnStart(() =>
                {
                    if (GameManager.IsGameStarted)
                    {
                        if (obj.CachedTransform.position.z > CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                        {
                            if (obj.CachedTransform.position.z - 60f < CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z)
                            {
                                SoundManager.Instance.PlaySound(obj.Source, "mMoveLong");
                            }
                        }
                    }
                }).delay = delay;
    }
}
