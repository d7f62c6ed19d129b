/*
 * Plays the character's particle effects. A trail follows the character every frame, and one-shot
 * effects are taken from the pool manager at a given position. The trail's particle systems are
 * started, paused, stopped or cleared on landing, game start, game reset and screen changes. Each
 * Play method fetches a pooled copy keyed by its prefab's name, places it and plays it. Handlers
 * are added in OnEnable and removed in OnDisable, so they only run while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterFXHelper : MonoBehaviour
{
    [SerializeField]
    private ParticlesHelper jumpFx;
    [SerializeField]
    private ParticlesHelper landFx;
    [SerializeField]
    private ParticlesHelper menuLandFx;
    [SerializeField]
    private ParticlesHelper aaaFx;
    [SerializeField]
    private ParticlesHelper coinsCatch;
    [SerializeField]
    private ParticlesHelper repaintSplash;
    [SerializeField]
    private ParticlesHelper craftSplash;
    [SerializeField]
    private Transform trail;

    private ParticleSystem[] trails;
    /// <summary>
    /// Read from the trail's children on first use and then cached. Inactive children are skipped,
    /// since no includeInactive argument is passed, and systems added under trail later are not
    /// picked up.
    /// </summary>
    private ParticleSystem[] Trails
    {
        get
        {
            if (trails == null)
            {
                trails = trail.GetComponentsInChildren<ParticleSystem>();
            }
            return trails;
        }
    }
    private Character mainChar;
    /// <summary>
    /// Cached on first access; Character.Instance is read again only while the cache is null.
    /// </summary>
    private Character MainChar
    {
        get
        {
            if (mainChar == null)
            {
                mainChar = Character.Instance;
            }
            return mainChar;
        }
    }

    private Vector3 nextPos;

    private void Start()
    {
        for (int i = 0; i < Trails.Length; i++)
        {
            Trails[i].Clear();
            Trails[i].Stop();
        }
    }

    private void Update()
    {
        nextPos = Character.Instance.Mesh.CentralPoint.CachedTransform.position;
        // While alive, the trail sits half a unit above the central point; on death it stays at
        // the point's own height.
        nextPos.y = MainChar.IsDead ? nextPos.y : nextPos.y + 0.5f;
        trail.position = nextPos;
    }

    private void OnEnable()
    {
        Character.OnLanded += Character_OnLanded;
        GameManager.OnGameReset += GameManager_OnGameReset;
        GameManager.OnGameStarted += GameManager_OnGameStarted;
        GUIScreenManager.OnScreenWillBeShown += GUIScreenManager_OnScreenWillBeShown;
    }

    private void OnDisable()
    {
        Character.OnLanded -= Character_OnLanded;
        GameManager.OnGameReset -= GameManager_OnGameReset;
        GameManager.OnGameStarted -= GameManager_OnGameStarted;
        GUIScreenManager.OnScreenWillBeShown -= GUIScreenManager_OnScreenWillBeShown;
    }

    /// <summary>
    /// Entering the character selection screen stops and clears every trail system, so no leftover
    /// particles show there.
    /// </summary>
    private void GUIScreenManager_OnScreenWillBeShown(ScreenId previous, ScreenId next)
    {
        if (next == ScreenId.CharSelect)
        {
            for (int i = 0; i < Trails.Length; i++)
            {
                Trails[i].Stop();
                Trails[i].Clear();
            }
        }
    }

    /// <summary>
    /// Forwards the same flag to the landing handler: true may play the trail and false pauses it,
    /// subject to the IsGameStarted check there.
    /// </summary>
    private void GameManager_OnGameStarted(bool obj)
    {
        if (obj)
        {
            Character_OnLanded(true);
        }
        else
        {
            Character_OnLanded(false);
        }
    }

    /// <summary>
    /// Clears the emitted particles but leaves the systems in whatever play state they had.
    /// </summary>
    private void GameManager_OnGameReset()
    {
        for (int i = 0; i < Trails.Length; i++)
        {
            Trails[i].Clear();
        }
    }

    /// <summary>
    /// Does nothing before the game starts. A true flag plays every trail system unless the last
    /// listener hit is the right listener of the current forward-moving platform; a false flag
    /// pauses them all.
    /// </summary>
    private void Character_OnLanded(bool obj)
    {
        if (!GameManager.IsGameStarted)
        {
            return;
        }

        var platMan = PlatformManager.Instance;

        // Stays false for any platform that is not a PlatformMovingForward, so on those platforms
        // every true landing plays the trail.
        var isRightListener = false;
        if (platMan.CurrentPlatform is PlatformMovingForward)
        {
            isRightListener = platMan.LastListener == (platMan.CurrentPlatform as PlatformMovingForward).RightListener;
        }

        for (int i = 0; i < Trails.Length; i++)
        {
            if (obj)
            {
                if (!isRightListener)
                {
                    Trails[i].Play();
                }
            }
            else
            {
                Trails[i].Pause();
            }
        }
    }

    /// <summary>
    /// Stop with default arguments only ends emission, so particles already emitted live out their
    /// lifetime, unlike the Clear calls elsewhere.
    /// </summary>
    public void TrailPauseAndClear()
    {
        for (int i = 0; i < Trails.Length; i++)
        {
            Trails[i].Stop();
        }
    }
    
    public void PlayDeathCollision(Vector3 pos, ColorType type)
    {
        var fx = RepaintManager.Instance.GetDeathFxForType(type);
        // The pool key is the effect prefab's name, so each color's death effect gets its own
        // pool.
        var go = PoolManager.Instance.GetObjectFromPool(fx.name, fx) as ParticlesColorChanger;
        go.CachedTransform.position = pos;
        go.PlayFx();
    }

    public void PlayAaaFx()
    {
        var go = PoolManager.Instance.GetObjectFromPool(aaaFx.name, aaaFx) as ParticlesHelper;
        // Parented to the character's central point with a zero offset, so the effect moves with
        // the character instead of staying where it started.
        go.CachedTransform.parent = MainChar.Mesh.CentralPoint.CachedTransform;
        go.CachedTransform.localPosition = Vector3.zero;
        go.PlayFx();
    }

    public void PlayJumpFx(Vector3 pos)
    {
        var go = PoolManager.Instance.GetObjectFromPool(jumpFx.name, jumpFx) as ParticlesHelper;
        go.CachedTransform.position = pos;
        go.PlayFx();
    }

    public void PlayLandFx(Vector3 pos)
    {
        var go = PoolManager.Instance.GetObjectFromPool(landFx.name, landFx) as ParticlesHelper;
        go.CachedTransform.position = pos;
        go.PlayFx();
    }

    /// <summary>
    /// Unlike the void Play methods, this returns the instance so the caller can keep working with
    /// it after it starts.
    /// </summary>
    public ParticlesHelper PlayMenuLandFx(Vector3 pos)
    {
        var go = PoolManager.Instance.GetObjectFromPool(menuLandFx.name, menuLandFx) as ParticlesHelper;
        go.CachedTransform.position = pos;
        go.PlayFx();
        return go;
    }

    public void PlayCoinsCatchFx(Vector3 pos)
    {
        var go = PoolManager.Instance.GetObjectFromPool(coinsCatch.name, coinsCatch) as ParticlesHelper;
        go.CachedTransform.position = pos;
        go.PlayFx();
    }
    
    public void PlayRepaintSplash(Vector3 pos)
    {
        var go = PoolManager.Instance.GetObjectFromPool(repaintSplash.name, repaintSplash) as ParticlesHelper;
        go.CachedTransform.position = pos;
        go.PlayFx();
    }

    public ParticlesHelper PlayCraftSplash(Vector3 pos)
    {
        var go = PoolManager.Instance.GetObjectFromPool(craftSplash.name, craftSplash) as ParticlesHelper;
        go.CachedTransform.position = pos;
        go.PlayFx();
        return go;
    }
}

/// <summary>
/// Serializable pair of renderer lists used by ParticlesColorChanger: the first list gets a shared
/// material swapped in, the second a tint color set.
/// </summary>
[System.Serializable]
public class ChangeColorAndMat
{
    public List<Renderer> changeMats;
    public List<Renderer> changeColors;

}
