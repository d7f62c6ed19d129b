/*
 * Pooled wrapper around its child particle systems; PlayFx plays all of them. The object goes back
 * to the pool under its own name either after a set time, when poolAfterTime is on, or when the
 * game resets. Particles are cleared on return, so a reused instance starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticlesHelper : PoolableObject
{
    [SerializeField]
    private bool poolAfterTime;
    [SerializeField]
    private float time;

    private ParticleSystem[] particles;
    private ParticleSystem[] Particles
    {
        get
        {
            if (particles == null)
            {
                particles = GetComponentsInChildren<ParticleSystem>(true);
            }
            return particles;
        }
    }

    private void OnEnable()
    {
        GameManager.OnGameReset += GameManager_OnGameReset;
    }

    private void OnDisable()
    {
        GameManager.OnGameReset -= GameManager_OnGameReset;
    }

    public override void ReturnToPool()
    {
        base.ReturnToPool();

        for (int i = 0; i < Particles.Length; i++)
        {
            var part = Particles[i];
            part.Clear();
        }
    }

    public override void CreateFromPool()
    {
        base.CreateFromPool();
        if (poolAfterTime)
        {
            // Started by name so the reset handler can stop it with StopCoroutine(string), which
            // only stops coroutines started by name.
            StartCoroutine("BackToPool");
        }
    }

    public virtual void PlayFx()
    {
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].Play();
        }
    }

    protected void GameManager_OnGameReset()
    {
        StopCoroutine("BackToPool");
        PoolManager.Instance.MoveObjectToPool(name, this);
    }

    private IEnumerator BackToPool()
    {
        yield return new WaitForSeconds(time);
        PoolManager.Instance.MoveObjectToPool(name, this);
    }
}
