using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Gui popup.
/// </summary>
public class GUIPopup : MonoBehaviour
{
    /// <summary>
    /// The identifier.
    /// </summary>
    [SerializeField]
    protected PopupId id;

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public PopupId Id { get { return id; } }


    /// <summary>
    /// Screen animation
    /// </summary>
    [SerializeField]
    protected List<ScreenItemTransition> transitions;

    private TweensManager cachedTweenManager;


    /// <summary>
    /// Gets the cached tween manager.
    /// </summary>
    /// <value>The cached tween manager.</value>
    private TweensManager CachedTweenManager
    {
        get
        {
            // The singleton is looked up on first use only.
            if (cachedTweenManager == null)
            {
                cachedTweenManager = MonoBehaviourSingleton<TweensManager>.Instance;
            }
            return cachedTweenManager;
        }
    }

    /// <summary>
    /// Gets the max transition time.
    /// </summary>
    /// <value>The max transition time.</value>
    public float MaxTransitionTime
    {
        get
        {
            // This is the longest transition time, or 0 when the list is empty. For times 0.2, 0.5
            // and 0.3 it returns 0.5. It is used as the action delay and as the fade duration.
            float max = 0.0f;
            for (int i = 0; i < transitions.Count; i++)
            {
                ScreenItemTransition tmpTransition = transitions[i];
                if (max < tmpTransition.time)
                {
                    max = tmpTransition.time;
                }

            }
            return max;
        }
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Show the specified immediately and action.
    /// </summary>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="action">Action.</param>
    public virtual void Show(bool immediately = false, System.Action action = null)
    {
        HideAndShow(true, immediately, action);
    }

    /// <summary>
    /// Hide the specified immediately and action.
    /// </summary>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="action">Action.</param>
    public virtual void Hide(bool immediately = false, System.Action action = null)
    {
        HideAndShow(false, immediately, action);
    }

    /// <summary>
    /// Hides the and show.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="action">Action.</param>
    private void HideAndShow(bool show, bool immediately, System.Action action = null)
    {

        // The immediate path snaps every item to its end position. The action still goes through a
        // coroutine, so it runs after the yield rather than inside this call.
        if (immediately == true)
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                ScreenItemTransition tmpTransition = transitions[i];
                tmpTransition.transform.anchoredPosition = show ? tmpTransition.endPosition : tmpTransition.startPosition;
            }

            if (action != null)
            {
                StartCoroutine(CompleteAction(0f, action));
            }

            return;
        }

        for (int i = 0; i < transitions.Count; i++)
        {
            ScreenItemTransition tmpTransition = transitions[i];

            // Cancelling stops an unfinished move in the opposite direction from fighting this
            // one.
            LeanTween.cancel(tmpTransition.transform.gameObject);

            LTDescr tmpLeanTween = LeanTween.move(tmpTransition.transform, show ? tmpTransition.endPosition : tmpTransition.startPosition, tmpTransition.time);
            // Moves run at unscaled time, so they animate whatever Time.timeScale is.
            tmpLeanTween.setIgnoreTimeScale(true);
            // The punch plays only when showing, and only after the move finishes.
            if (show == true && tmpTransition.usePunch == true)
            {
                tmpLeanTween.setOnComplete(() =>
                {
                    LeanTween.move(tmpTransition.transform, tmpTransition.punch, tmpTransition.punchTime).setEase(LeanTweenType.punch);
                });
            }

            CachedTweenManager.SetEaseAndAction(tmpLeanTween, tmpTransition.easeConfig, null, null);
        }

        if (action != null)
        {
            // The action is timed by the longest transition, not by tween callbacks. Punch time is
            // not included.
            StartCoroutine(CompleteAction(MaxTransitionTime, action));
        }
    }

    /// <summary>
    /// Completes the action.
    /// </summary>
    /// <returns>The action.</returns>
    /// <param name="time">Time.</param>
    /// <param name="action">Action.</param>
    private IEnumerator CompleteAction(float time, System.Action action)
    {
        // StartCoroutine needs this GameObject active. GUIPopupManager activates popups before
        // calling Show.
        yield return new WaitForSeconds(time);
        action();
    }

}
