/*
 * Holds an ease choice: a named curve when useCurve is set, otherwise a built-in LeanTween ease
 * type.
 */
using UnityEngine;

[System.Serializable]
public class TweenEaseConfig
{
    public bool useCurve;
    public string curveId;
    public LeanTweenType easeType = LeanTweenType.linear;
}
