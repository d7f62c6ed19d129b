/*
 * Moves the jelly through a run using the grounded, jumping, falling and IsDead flags, advanced by
 * Update only while GameManager.IsGameStarted. A tap while grounded starts a jump toward
 * PlatformManager.NextPos. When the arc ends the jelly is ungrounded, and the next Update lands it
 * on the platform below or kills it by falling. Physics listeners call OnCollision to land it or
 * kill it. Landing on a new platform scores after the first one, and dying plays effects, takes
 * snapshots, ends the tutorial and calls GameManager.GameOver.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's jelly in a run: runs forward, jumps from side to side on a tap, lands, falls and dies.
/// </summary>
public class Character : MonoBehaviourSingleton<Character>
{
    /// <summary>
    /// Raised with true on each landing and with false when a jump starts.
    /// </summary>
    public static event Action<bool> OnLanded;

    /// <summary>
    /// True from a game reset until the first jump of that run.
    /// </summary>
    public static bool IsFirstJump { get; private set; }

    [SerializeField]
    private JellyMesh mesh;
    [SerializeField]
    private CharacterFXHelper fxHelper;
    [SerializeField]
    private SoundsHelper soundsHelper;
    [SerializeField]
    private Vector3 startPosition;
    [SerializeField]
    private float speed = 8f;
    [SerializeField]
    private float zOffset = 4f;
    [SerializeField]
    private float jumpTime = 0.5f;
    [SerializeField]
    private float jumpHeight = 2f;
    [SerializeField]
    private float fallSpeed = 10f;
    [SerializeField]
    private int snapshotsCount = 3;

    private Transform cachedTransform;
    private bool grounded;
    private bool jumping;
    private bool falling;
    private float jumpTimer;
    private Vector3 jumpFrom;
    private Vector3 jumpTo;
    private Platform currentPlatform;
    private Platform heldPlatform;

    public JellyMesh Mesh
    {
        get
        {
            return mesh;
        }
        set
        {
            mesh = value;
        }
    }

    public CharacterFXHelper FXHelper
    {
        get
        {
            return fxHelper;
        }
    }

    public float ZOffset
    {
        get
        {
            return zOffset;
        }
    }

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }

    public bool IsDead { get; set; }

    private Vector3 CentralPos
    {
        get
        {
            return mesh.CentralPoint.CachedTransform.position;
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<Character>.Instance = this;
    }

    private void OnEnable()
    {
        GameManager.OnGameReset += GameManager_OnGameReset;
        UIFullScreenButton.OnFullScreenButtonClick += UIFullScreenButton_OnFullScreenButtonClick;
    }

    private void OnDisable()
    {
        GameManager.OnGameReset -= GameManager_OnGameReset;
        UIFullScreenButton.OnFullScreenButtonClick -= UIFullScreenButton_OnFullScreenButtonClick;
    }

    private void Update()
    {
        if (!GameManager.IsGameStarted)
        {
            return;
        }
        Vector3 pos = CentralPos;
        if (IsDead)
        {
            if (falling)
            {
                // A falling death sinks fallSpeed units per second every frame, while a collision
                // death leaves the jelly where it is.
                mesh.SetPosition(pos - Vector3.up * fallSpeed * Time.deltaTime);
            }
            return;
        }
        if (jumping)
        {
            jumpTimer += Time.deltaTime;
            float t = Math.Min(1f, jumpTimer / jumpTime);
            // Moves linearly from jumpFrom to jumpTo and adds a parabola 4·h·t·(1−t) that peaks at
            // h when t is 0.5. Example: with jumpHeight 2, t 0.25 adds 1.5 and t 0.5 adds 2.
            pos = jumpFrom + (jumpTo - jumpFrom) * t + Vector3.up * (4f * jumpHeight * t * (1f - t));
            mesh.SetPosition(pos);
            // When t reaches 1, grounded is still false, so the next frame runs the landing check
            // below.
            jumping = t < 1f;
            return;
        }
        if (!grounded)
        {
            Platform platform = GetPlatformUnder(pos);
            if (platform != null)
            {
                Land(platform, null);
            }
            else
            {
                Die(DeathType.Falling);
            }
            return;
        }
        // Runs forward speed units per second; leaving every generated platform's bounds is a
        // fall.
        pos.z += speed * Time.deltaTime;
        mesh.SetPosition(pos);
        if (GetPlatformUnder(pos) == null)
        {
            Die(DeathType.Falling);
            return;
        }
        TutorialManager tutorial = MonoBehaviourSingleton<TutorialManager>.Instance;
        // While the tutorial is on, this holds time once per platform, guarded by heldPlatform. It
        // does so when the seconds left to the platform's far end are at most SlowTimer. Example:
        // end 25, z 21, speed 8 give 0.5 s.
        if (!tutorial.IsTutorialComplete && heldPlatform != currentPlatform)
        {
            float end = currentPlatform.CachedTransform.position.z + currentPlatform.MainConfig.forwardDistance / 2f;
            if ((end - pos.z) / speed <= tutorial.SlowTimer)
            {
                heldPlatform = currentPlatform;
                tutorial.HoldTime = true;
            }
        }
    }

    /// <summary>
    /// A deadly contact kills the jelly. Touching the current platform while grounded only records
    /// the listener. Any other contact lands the jelly on the listener's platform, even mid-jump.
    /// </summary>
    public void OnCollision(PlatformPhysicListener listener, bool dead)
    {
        if (!GameManager.IsGameStarted || IsDead)
        {
            return;
        }
        if (dead)
        {
            Die(DeathType.Collision);
        }
        else if (grounded && listener.PlatformListener == currentPlatform)
        {
            MonoBehaviourSingleton<PlatformManager>.Instance.LastListener = listener;
        }
        else
        {
            Land(listener.PlatformListener, listener);
        }
    }

    private Platform GetPlatformUnder(Vector3 pos)
    {
        // Returns the first generated platform whose bounds contain the point, or null when none
        // does.
        return MonoBehaviourSingleton<PlatformManager>.Instance.GeneratedPlatforms.Find(x => x.CheckBounds(pos));
    }

    private void Jump()
    {
        jumpFrom = CentralPos;
        jumpTo = MonoBehaviourSingleton<PlatformManager>.Instance.NextPos;
        jumpTimer = 0f;
        jumping = true;
        grounded = false;
        fxHelper.PlayJumpFx(jumpFrom);
        if (OnLanded != null)
        {
            OnLanded(false);
        }
        IsFirstJump = false;
    }

    private void Land(Platform platform, PlatformPhysicListener listener)
    {
        if (jumping)
        {
            jumping = false;
            // Ending a jump early snaps x and y to the jump target and keeps the current z.
            mesh.SetPosition(new Vector3(jumpTo.x, jumpTo.y, CentralPos.z));
        }
        grounded = true;
        PlatformManager pm = MonoBehaviourSingleton<PlatformManager>.Instance;
        if (listener != null)
        {
            pm.LastListener = listener;
        }
        // Scores only on a change of platform with a previous one set, so the first landing after
        // a reset gives no point.
        if (platform != currentPlatform)
        {
            if (currentPlatform != null)
            {
                MonoBehaviourSingleton<Player>.Instance.CurrentScore++;
            }
            currentPlatform = platform;
        }
        pm.CurrentPlatform = platform;
        fxHelper.PlayLandFx(CentralPos);
        if (OnLanded != null)
        {
            OnLanded(true);
        }
    }

    private void Die(DeathType type)
    {
        IsDead = true;
        jumping = false;
        grounded = false;
        // The death type decides the effect played and whether Update keeps moving the jelly down.
        falling = type == DeathType.Falling;
        fxHelper.TrailPauseAndClear();
        if (falling)
        {
            fxHelper.PlayAaaFx();
        }
        else
        {
            fxHelper.PlayDeathCollision(CentralPos, MonoBehaviourSingleton<RepaintManager>.Instance.CurrentCharColor);
        }
        soundsHelper.StopRunSound();
        soundsHelper.PlayDeathSound(type);
        for (int i = 0; i < snapshotsCount; i++)
        {
            MonoBehaviourSingleton<SnapshotManager>.Instance.Snaphot();
        }
        TutorialManager tutorial = MonoBehaviourSingleton<TutorialManager>.Instance;
        // The first death ends the tutorial and releases any held time.
        if (!tutorial.IsTutorialComplete)
        {
            tutorial.HoldTime = false;
            tutorial.IsTutorialComplete = true;
        }
        MonoBehaviourSingleton<GameManager>.Instance.GameOver();
    }

    private void UIFullScreenButton_OnFullScreenButtonClick()
    {
        // Taps are ignored mid-jump, after death and outside a game.
        if (GameManager.IsGameStarted && !IsDead && grounded)
        {
            Jump();
        }
    }

    private void GameManager_OnGameReset()
    {
        IsDead = false;
        IsFirstJump = true;
        // Leaving grounded false makes the first Update land the jelly on whatever platform lies
        // under startPosition, or kill it by falling.
        grounded = false;
        jumping = false;
        falling = false;
        currentPlatform = null;
        heldPlatform = null;
        mesh.SetPosition(startPosition);
    }
}
