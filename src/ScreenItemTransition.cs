using System;
using UnityEngine;

/// <summary>
/// One animated item of a screen or popup: moved between its start (hidden) and end (shown) positions.
/// </summary>
[Serializable]
public class ScreenItemTransition
{
    public RectTransform transform;
    public Vector3 startPosition;
    public Vector3 endPosition;
    public Vector3 punch;
    public float time;
    public float punchTime;
    public bool usePunch;
    public TweenEaseConfig easeConfig = new TweenEaseConfig();
}
