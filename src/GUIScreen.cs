using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gui screen: shows and hides its items by moving them between their start and end positions.
/// </summary>
public class GUIScreen : MonoBehaviour
{
    [SerializeField]
    protected ScreenId id;

    [SerializeField]
    protected List<ScreenItemTransition> transitions;

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    public ScreenId Id { get { return id; } }

    /// <summary>
    /// Gets the longest transition time.
    /// </summary>
    public float MaxTransitionTime
    {
        get
        {
            float max = 0f;
            for (int i = 0; i < transitions.Count; i++)
            {
                max = Mathf.Max(max, transitions[i].time);
            }
            return max;
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Moves the items to their end positions, then calls the action.
    /// </summary>
    public virtual void Show(bool immediately = false, Action action = null)
    {
        Move(true, immediately, action);
    }

    /// <summary>
    /// Moves the items to their start positions, then calls the action.
    /// </summary>
    public virtual void Hide(bool immediately = false, Action action = null)
    {
        Move(false, immediately, action);
    }

    /// <summary>
    /// Shows the screen at once (used between screens that share the scene), then calls the action.
    /// </summary>
    public virtual void ForceShow(bool immediately = false, Action action = null)
    {
        Move(true, true, action);
    }

    /// <summary>
    /// Hides the screen at once, then calls the action.
    /// </summary>
    public virtual void ForceHide(bool immediately = false, Action action = null)
    {
        Move(false, true, action);
    }

    private void Move(bool show, bool immediately, Action action)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            ScreenItemTransition t = transitions[i];
            Vector3 target = show ? t.endPosition : t.startPosition;
            LeanTween.cancel(t.transform.gameObject);
            if (immediately)
            {
                t.transform.anchoredPosition = target;
                continue;
            }
            LTDescr tween = LeanTween.move(t.transform, target, t.time).setIgnoreTimeScale(true);
            if (show && t.usePunch)
            {
                tween.setOnComplete(() => LeanTween.move(t.transform, t.punch, t.punchTime).setEase(LeanTweenType.punch));
            }
            MonoBehaviourSingleton<TweensManager>.Instance.SetEaseAndAction(tween, t.easeConfig, null, null);
        }
        if (action != null)
        {
            StartCoroutine(CompleteAction(immediately ? 0f : MaxTransitionTime, action));
        }
    }

    private IEnumerator CompleteAction(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
