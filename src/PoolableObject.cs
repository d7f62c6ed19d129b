using UnityEngine;

/// <summary>
/// An object kept by the PoolManager: active while in use, inactive while pooled.
/// </summary>
public class PoolableObject : MonoBehaviour
{
    private Transform cachedTransform;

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

    public virtual void CreateFromPool()
    {
        gameObject.SetActive(true);
    }

    public virtual void ReturnToPool()
    {
        gameObject.SetActive(false);
    }
}
