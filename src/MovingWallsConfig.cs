using System;

/// <summary>
/// How moving walls behave: stop range before the character and tween time range.
/// </summary>
[Serializable]
public class MovingWallsConfig
{
    public float range;
    public float minTime;
    public float maxTime;
}
