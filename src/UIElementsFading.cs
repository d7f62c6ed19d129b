using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a group of graphics: FadeIn hides them, FadeOut shows them (dimmed when asked).
/// </summary>
public class UIElementsFading : MonoBehaviour
{
    private const float FADE_TIME = 0.2f;
    private const float DIMMED_ALPHA = 0.5f;

    [SerializeField]
    private List<Graphic> graphics;

    /// <summary>
    /// True while the graphics are hidden.
    /// </summary>
    public bool isFaded;

    private float alpha = 1f;
    private int tweenId = -1;

    /// <summary>
    /// Hides the graphics.
    /// </summary>
    public void FadeIn(bool immediately = false)
    {
        isFaded = true;
        FadeTo(0f, immediately);
    }

    /// <summary>
    /// Shows the graphics, half transparent when <paramref name="dimmed"/> is true.
    /// </summary>
    public void FadeOut(bool immediately = false, bool dimmed = false)
    {
        isFaded = false;
        FadeTo(dimmed ? DIMMED_ALPHA : 1f, immediately);
    }

    private void FadeTo(float target, bool immediately)
    {
        LeanTween.cancel(tweenId);
        if (immediately)
        {
            SetAlpha(target);
            return;
        }
        tweenId = LeanTween.value(gameObject, alpha, target, FADE_TIME).setIgnoreTimeScale(true).setOnUpdate(SetAlpha).id;
    }

    private void SetAlpha(float value)
    {
        alpha = value;
        for (int i = 0; i < graphics.Count; i++)
        {
            Color color = graphics[i].color;
            color.a = value;
            graphics[i].color = color;
        }
    }
}
