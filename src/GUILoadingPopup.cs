using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gui loading popup.
/// </summary>
public class GUILoadingPopup : GUIPopup
{
    [SerializeField]
    private Image fade;

    [SerializeField]
    private RectTransform rotateIt;

    private float fadeA = 0.88235294117647058823529411764706f; 

    private Color CurrentColor { get { return MonoBehaviourSingleton<PresetManager>.Instance.PreviousConfig.fogColor; } }

    private float fadeR { get { return CurrentColor.r; } }
    private float fadeG { get { return CurrentColor.g; } }
    private float fadeB { get { return CurrentColor.b; } }
    /// <summary>
    /// Show the specified immediately and action.
    /// </summary>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="action">Action.</param>
    public override void Show(bool immediately = false, System.Action action = null)
    {
        base.Show(immediately, action);
        // Cancelling both tweens stops a running Hide fade. Otherwise its completion callback
        // would deactivate the fade image after this Show turned it back on.
        LeanTween.cancel(rotateIt.gameObject);
        LeanTween.cancel(fade.gameObject);
        rotateIt.localScale = Vector3.one;
        // The spinner loops until Show or Hide cancels it.
        LeanTween.rotateAroundLocal(rotateIt.gameObject, Vector3.back, 360.0f, 1.0f).setLoopClamp().setEase(LeanTweenType.easeInOutSine);
        fade.gameObject.SetActive(true);
        // The fade colour is read from the preset fog colour at call time. It reaches full fade
        // alpha over the longest transition time.
        LeanTween.color(fade.rectTransform, new Color(fadeR, fadeG, fadeB, fadeA), MaxTransitionTime);

    }
    /// <summary>
    /// Hide the specified immediately and action.
    /// </summary>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="action">Action.</param>
    public override void Hide(bool immediately = false, System.Action action = null)
    {
        LeanTween.cancel(rotateIt.gameObject);
        LeanTween.cancel(fade.gameObject);
        // The fade image stays active until alpha reaches zero. A later Show cancels this tween
        // and its deactivation.
        LeanTween.color(fade.rectTransform, new Color(fadeR, fadeG, fadeB, 0f), MaxTransitionTime).setOnComplete( ()=> {
            fade.gameObject.SetActive(false);
        });
        base.Hide(immediately, action);
    }

	
}
