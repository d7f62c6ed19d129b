/*
 * Poolable object that finds its MeshRenderer the first time Render is read and then reuses that
 * reference.
 */
using UnityEngine;

public class BankaPoolHelper : PoolableObject
{
    private MeshRenderer render;
    public MeshRenderer Render
    {
        get
        {
            if (render == null)
            {
                render = GetComponent<MeshRenderer>();
            }
            return render;
        }
    }
}
