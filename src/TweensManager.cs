/*
 * Applies a TweenEaseConfig and optional start and complete callbacks to a LeanTween descriptor,
 * and runs delayed actions through coroutines.
 */
using UnityEngine;
using System.Collections;

public class TweensManager : MonoBehaviourSingleton<TweensManager>
{
    void Awake()
    {
        MonoBehaviourSingleton<TweensManager>.Instance = this;
    }

    /// <summary>
    /// A null descriptor is ignored. If the curve id is not found, no ease is set, and easeType is
    /// not used as a fallback.
    /// </summary>
    public void SetEaseAndAction(LTDescr value, TweenEaseConfig easeConfig, System.Action onCompleteAction = null, System.Action onStartAction = null)
    {
        if (value != null)
        {
            if (easeConfig.useCurve)
            {
                AnimationCurve curve = MonoBehaviourSingleton<CurvesManager>.Instance.GetCurveById(easeConfig.curveId);
                if (curve != null)
                    value.setEase(curve);
            }
            else
                value.setEase(easeConfig.easeType);
            
            if (onCompleteAction != null)
                value.setOnComplete(onCompleteAction);

            if (onStartAction != null)
                value.setOnStart(onStartAction);
        }
    }

    public void TimerWithAction(float time, System.Action action)
    {
        StartCoroutine(StartTimer(time, action));
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a slowed Time.timeScale delays the action, and at
    /// timeScale 0 the wait does not advance.
    /// </summary>
    private IEnumerator StartTimer(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);

        if (action != null)
            action();
    }
}
