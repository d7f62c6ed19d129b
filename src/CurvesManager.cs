/*
 * Holds AnimationCurves set in the inspector under string ids. GetCurveById returns the first
 * curve whose id matches, so the earlier entry wins on duplicates, or null when no id matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation curves for tweens, by id.
/// </summary>
public class CurvesManager : MonoBehaviourSingleton<CurvesManager>
{
    [Serializable]
    public class CurveWithId
    {
        public string id;
        public AnimationCurve curve;
    }

    [SerializeField]
    private List<CurveWithId> curves;

    private void Awake()
    {
        MonoBehaviourSingleton<CurvesManager>.Instance = this;
    }

    public AnimationCurve GetCurveById(string id)
    {
        CurveWithId item = curves.Find(x => x.id == id);
        return item != null ? item.curve : null;
    }
}
