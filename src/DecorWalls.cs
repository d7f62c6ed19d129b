/*
 * Pooled wall decoration that rerolls itself each time it is taken from the pool. It may hide an
 * optional object, or show it at a randomly picked anchor, with looping pipe particles that may be
 * on or off. While those particles are active, Update fades an attached audio source by the wall's
 * z distance from the character. Sound on/off events, the distance check and the pool return all
 * go through one enabled flag, which turns the source on only while global sound is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorWalls : PoolableObject
{
    #region SerializeFields
    [SerializeField]
    private Transform randomObject;
    [SerializeField]
    private Transform fxRoot;
    [SerializeField]
    private AudioSource fxSource;
    [SerializeField]
    private List<Transform> positionsToSet;
    /// <summary>
    /// Percent chances checked against Random.Range(0, 100f): disableChance hides randomObject, and
    /// fxDisableChance hides the particles.
    /// </summary>
    [SerializeField]
    [Range(0, 100)]
    private float disableChance;
    [SerializeField]
    [Range(0, 100)]
    private float fxDisableChance;
    [SerializeField]
    [Range(0, 100)]
    private float markDisplayChance;
    [SerializeField]
    private List<Transform> markPoints;
    [SerializeField]
    private List<Transform> marks;
    #endregion

    #region PrivateFields
    private ParticleSystem[] pipeParticles;
    /// <summary>
    /// Starts true, so the first assignment of true is ignored by the setter, and fxSource keeps
    /// its inspector state until a false value arrives.
    /// </summary>
    private bool isFxSourceEnabled = true;
    #endregion

    #region Properties
    /// <summary>
    /// Includes inactive children and is cached after the first call.
    /// </summary>
    private ParticleSystem[] PipeParticles
    {
        get
        {
            if (pipeParticles == null)
            {
                pipeParticles = fxRoot.GetComponentsInChildren<ParticleSystem>(true);
            }
            return pipeParticles;
        }
    }
    private GameObject currentMark { get; set; }
    /// <summary>
    /// Acts only when the value changes; the source is then enabled only if both this flag and
    /// SoundManager.IsSoundOn are true.
    /// </summary>
    private bool IsFxSourceEnabled
    {
        get
        {
            return isFxSourceEnabled;
        }
        set
        {
            if (value != isFxSourceEnabled)
            {
                isFxSourceEnabled = value;
                if (fxSource != null)
                {
                    fxSource.enabled = SoundManager.IsSoundOn ? isFxSourceEnabled : false;
                }
            }
        }
    }
    #endregion

    #region MonoBehaviour
    private void Update()
    {
        if (fxRoot != null && fxRoot.gameObject.activeInHierarchy && fxSource != null)
        {
            // Only the z axis counts. For example, dist 40 gives (50 - 40) / 20 = 0.5 volume. Past
            // 50 the source is disabled, under 30 it plays at full volume, and the clamp keeps the
            // fade at 0.1 or more near 50.
            var dist = Mathf.Abs(CachedTransform.position.z - Character.Instance.Mesh.CentralPoint.CachedTransform.position.z);
            if (dist > 50)
            {
                IsFxSourceEnabled = false;
            }
            else
            {
                IsFxSourceEnabled = true;
                if (dist < 30)
                {
                    fxSource.volume = 1;
                }
                else
                {
                    fxSource.volume = Mathf.Clamp((50 - dist) / 20, 0.1f, 1);
                }
            }
        }
    }

    private void OnEnable()
    {
        SoundManager.OnSoundOn += SoundManager_OnSoundOn;
    }

    private void OnDisable()
    {
        SoundManager.OnSoundOn -= SoundManager_OnSoundOn;
    }

    private void SoundManager_OnSoundOn(bool obj)
    {
        // The source is also set directly below because the setter skips equal values. If sound is
        // switched on while the flag is already true, only the next line re-enables the source.
        IsFxSourceEnabled = obj;
        if (fxSource != null)
        {
            fxSource.enabled = obj;
        }
    }
    #endregion

    #region Pool
    /// <summary>
    /// Hides the mark chosen earlier, if any, and turns the flag off so a pooled wall stays silent.
    /// </summary>
    public override void ReturnToPool()
    {
        base.ReturnToPool();
        if (currentMark != null)
        {
            currentMark.SetActive(false);
            currentMark = null;
        }
        IsFxSourceEnabled = false;
    }

    public override void CreateFromPool()
    {
        base.CreateFromPool();

        RandomizeDecor();
    }
    #endregion

    #region SelfMade
    private void RandomizeDecor()
    {
        // One roll decides hiding. With no anchors, randomObject keeps whatever active state and
        // parent it had before.
        var rand = Random.Range(0, 100f);

        if (rand < disableChance)
        {
            if (randomObject != null)
            {
                randomObject.gameObject.SetActive(false);
            }
        }
        else if (positionsToSet.Count > 0)
        {
            if (randomObject != null)
            {
                randomObject.gameObject.SetActive(true);
                if (fxRoot != null)
                {
                    // A separate roll. The particles are cleared before playing so leftovers from
                    // an earlier use don't show.
                    var isParticleEnabled = Random.Range(0, 100f) > fxDisableChance;
                    fxRoot.gameObject.SetActive(isParticleEnabled);
                    if (isParticleEnabled)
                    {
                        for (int i = 0; i < PipeParticles.Length; i++)
                        {
                            var particle = PipeParticles[i];
                            particle.Clear();
                            particle.Play();
                        }
                    }
                }

                {
                    // The integer Random.Range excludes its upper bound, so any index from 0 to
                    // Count - 1 can be picked.
                    randomObject.parent = positionsToSet[Random.Range(0, positionsToSet.Count)];
                    randomObject.localPosition = Vector3.zero;
                }
            }
        }
    }
    #endregion
}
