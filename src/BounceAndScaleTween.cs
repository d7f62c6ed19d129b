/*
 * Runs a looping bounce on a UI element with LeanTween. StartTween first resets rotation and
 * scale, then ping-pongs the scale toward scaleTo and, if asked, the rotation. CancelTween stops
 * every tween on the root's GameObject.
 */
using UnityEngine;

public class BounceAndScaleTween : MonoBehaviour 
{
    [SerializeField]
    private RectTransform bounceRoot;
    [SerializeField]
    private Vector3 scaleTo = Vector3.one * 1.05f;

    public void CancelTween()
    {
        LeanTween.cancel(bounceRoot.gameObject);
    }

    public void StartTween(bool withRotate = true)
    {
        SetDefaults(withRotate);
        if (withRotate)
        {
            LeanTween.rotate(bounceRoot, 20, 0.3f).setLoopPingPong();
        }
        LeanTween.scale(bounceRoot, scaleTo, 0.2f).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong();
    }

    public void SetDefaults(bool withRotate = true)
    {
        bounceRoot.localEulerAngles = withRotate ? Vector3.back * 10 : Vector3.zero;
        bounceRoot.localScale = Vector3.one;
    }
}
