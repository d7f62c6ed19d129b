/*
 * Controls a pooled wall piece: it raises, lowers and tilts the child under scaleRoot, starts or
 * stops the effects under fxsRoot, and switches shadow casting. CreateFromPool turns shadows off,
 * clears the tilt and snaps the piece up. Update then turns shadows back on once the character's
 * central point comes within RANGE of it on z. Callers read Source for each sound, and it
 * alternates between the two audio sources that Awake queues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonolithPoolHelper : PoolableObject
{
    /// <summary>
    /// Distance along z, in world units, used by Update to decide when shadows are turned back on.
    /// </summary>
    private const int RANGE = 50;

    [SerializeField]
    private MeshRenderer monolithRender;

    [SerializeField]
    private GameObject scaleRoot;
    [SerializeField]
    private GameObject lightOn;
    public GameObject LightOn
    {
        get
        {
            return lightOn;
        }
    }

    [SerializeField]
    private GameObject lightOff;
    public GameObject LightOff
    {
        get
        {
            return lightOff;
        }
    }

    [SerializeField]
    private List<GameObject> objsToDisable;

    [SerializeField]
    private GameObject fxsRoot;

    [SerializeField]
    private AudioSource source1;

    [SerializeField]
    private AudioSource source2;

    /// <summary>
    /// Takes the front source and puts it at the back, so consecutive reads return source1,
    /// source2, source1 and so on. Awake must have filled the queue first, because Dequeue on an
    /// empty Queue throws.
    /// </summary>
    public AudioSource Source
    {
        get
        {
            AudioSource r = sources.Dequeue();
            sources.Enqueue(r);
            return r;
        }
    }

    private ParticleSystem[] particles;

    private bool isCastEnabled = true;
    /// <summary>
    /// The setter acts only on a change, so EnableCastShadows runs once per transition rather than
    /// every frame.
    /// </summary>
    private bool IsCastEnabled
    {
        get
        {
            return isCastEnabled;
        }
        set
        {
            if (isCastEnabled != value)
            {
                isCastEnabled = value;
                EnableCastShadows(isCastEnabled);
            }
        }
    }

    private Queue<AudioSource> sources = new Queue<AudioSource>();

    /// <summary>
    /// Collected once, including inactive children because of the true argument, and then reused
    /// for every later call.
    /// </summary>
    private ParticleSystem[] Particles
    {
        get
        {
            if (particles == null)
            {
                particles = fxsRoot.GetComponentsInChildren<ParticleSystem>(true);
            }
            return particles;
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

    void Awake()
    {
        sources.Enqueue(source1);
        sources.Enqueue(source2);
    }

    void Update()
    {
        if (!IsCastEnabled)
        {
            // Example: with the character at z=100 and this piece at z=140, 150 > 140 and shadows
            // turn on; with the piece at z=160 they stay off.
            if (CachedCharacter.Mesh.CentralPoint.CachedTransform.position.z + RANGE > CachedTransform.position.z)
            {
                IsCastEnabled = true;
            }
        }
    }

    public override void ReturnToPool()
    {
        base.ReturnToPool();
        LeanTween.cancel(scaleRoot);
    }

    public override void CreateFromPool()
    {
        base.CreateFromPool();
        // isCastEnabled starts true, so this call does reach EnableCastShadows and turns shadows
        // off until Update sees the character nearby.
        IsCastEnabled = false;

        scaleRoot.transform.localEulerAngles = Vector3.zero;
        // Forced and not down: the piece snaps to y=0.5 with no tween or sound, and the particles
        // play.
        MoveMonolithDown(false, true);
    }

    public void ShowHideObjects(bool show)
    {
        for (int i = 0; i < objsToDisable.Count; i++)
        {
            objsToDisable[i].SetActive(show);
        }
    }

    public void MoveMonolithDown(bool down, bool force = false)
    {
        if (force)
        {
            Vector3 pos = scaleRoot.transform.localPosition;
            // A forced move goes to -1 (down) or 0.5 (up). The tweened branch goes down only to
            // -0.4.
            pos.y = down ? -1f : 0.5f;
            scaleRoot.transform.localPosition = pos;
            if (down)
            {
                // The random tilt is applied only on a forced move down. CreateFromPool clears it
                // again.
                scaleRoot.transform.localEulerAngles = new Vector3(Random.Range(-12f, 12f), 0f, Random.Range(-8f, 8f));
            }
        }
        else
        {
            // Each read of Source advances the round robin, so the blip and the later fall sound
            // play on different sources.
            SoundManager.Instance.PlaySound(Source, "mBlip");
            LeanTween.moveLocalY(scaleRoot, down ? -0.4f : 0.5f, 0.15f).setOnComplete(() =>
                {
                    SoundManager.Instance.PlaySound(Source, "mFall");
                });
        }
        // This runs immediately, even while the tween is still moving: particles stop for down and
        // play for up.
        StopParticles(down);
    }

    /// <summary>
    /// Snaps to the same y as the tweened down target, -0.4, but leaves the particles and the sound
    /// untouched.
    /// </summary>
    public void MoveDownAndLevitate()
    {
        Vector3 pos = scaleRoot.transform.localPosition;
        pos.y = -0.4f;
        scaleRoot.transform.localPosition = pos;
    }

    private void StopParticles(bool stop)
    {
        for (int j = 0; j < Particles.Length; j++)
        {
            ParticleSystem ps = Particles[j];
            if (stop)
            {
                ps.Stop();
            }
            else
            {
                ps.Play();
            }
        }
    }

    void EnableCastShadows(bool enable)
    {
        monolithRender.shadowCastingMode = enable ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
    }
}
