/*
 * Pooled particle effect that can be recolored. GenerateFxWithColor applies a material and a tint
 * to its renderers, appends the color type to its name and sends itself to the pool under that new
 * name.
 */
using UnityEngine;

public class ParticlesColorChanger : ParticlesHelper
{
    [SerializeField]
    private ChangeColorAndMat changer;

    private RepaintManager cachedRepaintManager;
    private RepaintManager CachedRepaintManager
    {
        get
        {
            if (cachedRepaintManager == null)
            {
                cachedRepaintManager = RepaintManager.Instance;
            }
            return cachedRepaintManager;
        }
    }

    public void GenerateFxWithColor(ColorWithMaterial data)
    {
        for (int i = 0; i < changer.changeMats.Count; i++)
        {
            changer.changeMats[i].sharedMaterial = data.mat;
        }

        for (int i = 0; i < changer.changeColors.Count; i++)
        {
            changer.changeColors[i].material.SetColor("_TintColor", data.color);
        }

        // The changed name becomes the pool key used by ForceMoveToPool.
        name += data.type;

        ForceMoveToPool();
    }

    public void ForceMoveToPool()
    {
        GameManager_OnGameReset();
    }
}
