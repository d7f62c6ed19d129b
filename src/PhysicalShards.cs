using System.Collections;
using UnityEngine;

/// <summary>
/// Pooled debris of a broken floor tile: plays its particles, then goes back to the pool.
/// </summary>
public class PhysicalShards : PoolableObject
{
    public const string SHARDS_KEY = "PhysicalShards";

    [SerializeField]
    private float lifeTime = 2f;

    private ParticleSystem[] particles;

    public void BlowShards(bool clear)
    {
        if (particles == null)
        {
            particles = GetComponentsInChildren<ParticleSystem>(true);
        }
        for (int i = 0; i < particles.Length; i++)
        {
            if (clear)
            {
                particles[i].Clear();
            }
            particles[i].Play();
        }
        StartCoroutine(BackToPool());
    }

    private IEnumerator BackToPool()
    {
        yield return new WaitForSeconds(lifeTime);
        MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(SHARDS_KEY, this);
    }
}
