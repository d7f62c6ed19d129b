/*
 * Plays character sounds through a few fixed audio sources and hands playback to SoundManager.
 * Death and bonus sounds play on request. During a game, a true landing starts the run loop, while
 * a false one plays a jump clip and stops the run source. Outside a game, landing events only stop
 * the run source.
 */
using UnityEngine;

public class SoundsHelper : MonoBehaviour
{
    [SerializeField]
    private AudioSource sourceOne;
    [SerializeField]
    private AudioSource sourceTwo;
    [SerializeField]
    private AudioSource sourceThree;
    [SerializeField]
    private AudioSource runSource;
    [SerializeField]
    private AudioSource musicSource;

    private SoundManager sManager;
    private SoundManager Smanager
    {
        get
        {
            if (sManager == null)
            {
                sManager = SoundManager.Instance;
            }
            return sManager;
        }
    }

    private void OnEnable()
    {
        Character.OnLanded += Character_OnLanded;
    }

    private void OnDisable()
    {
        Character.OnLanded -= Character_OnLanded;
    }

    public void PlayDeathSound(DeathType type)
    {
        switch (type)
        {
            case DeathType.Collision:
                Smanager.PlaySound(sourceThree, "deathCollision", Character.Instance.Mesh.CentralPoint.CachedTransform.position, false);
                break;
            case DeathType.Falling:
                Smanager.PlaySound(sourceThree, "deathFalling", Character.Instance.Mesh.CentralPoint.CachedTransform.position, false);
                break;
        }
    }

    public void StopRunSound()
    {
        runSource.Stop();
    }

    public void PlayBonusPickUp()
    {
        // Reads SoundManager.Instance directly and passes Vector3.zero, while the death sounds are
        // placed at the character.
        SoundManager.Instance.PlaySound(sourceThree, "bPickUp", Vector3.zero, false);
    }

    private void Character_OnLanded(bool obj)
    {
        LeanTween.cancel(gameObject);
        if (GameManager.IsGameStarted)
        {
            PlayLandSound(obj);
            if (obj)
            {
                Smanager.PlaySound(runSource, "run", Vector3.zero, false);
            }
            else
            {
                runSource.Stop();
            }
        }
        else
        {
            runSource.Stop();
        }
    }

    /// <summary>
    /// Only a false flag makes a sound; Character.IsFirstJump picks between the two jump clips.
    /// </summary>
    private void PlayLandSound(bool obj)
    {
        if (obj)
        {
            return;
        }

        if (Character.IsFirstJump)
        {
            Smanager.PlaySound(sourceTwo, "firstJump", Vector3.zero, false);
        }
        else
        {
            Smanager.PlaySound(sourceTwo, "jump", Vector3.zero, false);
        }
    }
}
