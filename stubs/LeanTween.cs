// Stand-in for the LeanTween tweening asset: the calls the game makes, advanced each frame by a hidden updater object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Ease types used by the game.</summary>
public enum LeanTweenType
{
    linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutCubic, easeInOutSine, easeOutSine,
    easeInOutCirc, easeInBack, easeOutBack, easeInOutBack, easeInOutBounce, punch
}

/// <summary>Tweens of transforms, UI colors and values; the component itself is the hidden updater.</summary>
public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTween updater;
    private static int lastId;

    private void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.done)
            {
                d.Step();
            }
        }
        tweens.RemoveAll(d => d.done);
    }

    private static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
    {
        if (updater == null)
        {
            tweens.Clear();
            // The updater here is an ordinary scene object, so loading another scene destroys it.
            // The next tween then makes a new one and clears every tween added before, and those
            // tweens never run. LeanTween instead keeps its updater across scene loads.
            updater = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr(++lastId, go, time, begin);
        tweens.Add(d);
        return d;
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float r) => a + (b - a) * r;

    private static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    private static float Closest(float from, float to) =>
        Math.Abs(to - 360f - from) < Math.Abs(to - from) ? to - 360f : Math.Abs(to + 360f - from) < Math.Abs(to - from) ? to + 360f : to;

    private static LTDescr Axis(GameObject go, Vector3 m, float to, float time, bool local)
    {
        Transform t = go.transform;
        return Add(go, time, () =>
        {
            float from = Dot(local ? t.localPosition : t.position, m);
            return r =>
            {
                Vector3 p = local ? t.localPosition : t.position;
                p += m * (from + (to - from) * r - Dot(p, m));
                if (local)
                {
                    t.localPosition = p;
                }
                else
                {
                    t.position = p;
                }
            };
        });
    }

    private static LTDescr Euler(GameObject go, Vector3 to, float time, bool local)
    {
        Transform t = go.transform;
        return Add(go, time, () =>
        {
            Vector3 from = local ? t.localEulerAngles : t.eulerAngles;
            Vector3 end = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
            return r =>
            {
                if (local)
                {
                    t.localEulerAngles = Lerp(from, end, r);
                }
                else
                {
                    t.eulerAngles = Lerp(from, end, r);
                }
            };
        });
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, () => { Vector3 from = t.position; return r => t.position = Lerp(from, to, r); });
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Add(go, time, () => { Vector3 from = t.localPosition; return r => t.localPosition = Lerp(from, to, r); });
    }

    /// <summary>Tweens the anchoredPosition.</summary>
    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        return Add(rt.gameObject, time, () => { Vector3 from = rt.anchoredPosition; return r => rt.anchoredPosition = Lerp(from, to, r); });
    }

    public static LTDescr moveX(GameObject go, float to, float time) => Axis(go, Vector3.right, to, time, false);

    public static LTDescr moveY(GameObject go, float to, float time) => Axis(go, Vector3.up, to, time, false);

    public static LTDescr moveZ(GameObject go, float to, float time) => Axis(go, Vector3.forward, to, time, false);

    public static LTDescr moveLocalX(GameObject go, float to, float time) => Axis(go, Vector3.right, to, time, true);

    public static LTDescr moveLocalY(GameObject go, float to, float time) => Axis(go, Vector3.up, to, time, true);

    public static LTDescr moveLocalZ(GameObject go, float to, float time) => Axis(go, Vector3.forward, to, time, true);

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        return Add(rt.gameObject, time, () => { Vector3 from = rt.localScale; return r => rt.localScale = Lerp(from, to, r); });
    }

    /// <summary>Turns about z by `by` degrees from the current angle.</summary>
    public static LTDescr rotate(RectTransform rt, float by, float time)
    {
        return Add(rt.gameObject, time, () =>
        {
            Vector3 from = rt.localEulerAngles;
            return r => rt.localEulerAngles = new Vector3(from.x, from.y, from.z + by * r);
        });
    }

    /// <summary>Tweens the world euler angles the shortest way.</summary>
    public static LTDescr rotate(GameObject go, Vector3 to, float time) => Euler(go, to, time, false);

    /// <summary>Tweens the local euler angles the shortest way.</summary>
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) => Euler(go, to, time, true);

    /// <summary>Turns by `degrees` about a world axis.</summary>
    public static LTDescr rotateAround(GameObject go, Vector3 axis, float degrees, float time)
    {
        Transform t = go.transform;
        return Add(go, time, () => { Quaternion from = t.rotation; return r => t.rotation = Quaternion.AngleAxis(degrees * r, axis) * from; });
    }

    /// <summary>Turns by `degrees` about a local axis.</summary>
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
    {
        Transform t = go.transform;
        return Add(go, time, () => { Quaternion from = t.localRotation; return r => t.localRotation = from * Quaternion.AngleAxis(degrees * r, axis); });
    }

    /// <summary>Tweens the color of the Image on the RectTransform.</summary>
    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        Image image = rt.GetComponent<Image>();
        return Add(rt.gameObject, time, () => { Color from = image.color; return r => image.color = Color.Lerp(from, to, r); });
    }

    /// <summary>Passes the value from `from` to `to` to onUpdate.</summary>
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = Add(go, time, () => r => { });
        d.report = r => from + (to - from) * r;
        return d;
    }

    public static LTDescr delayedCall(float time, Action callback) => Add(null, time, () => r => { }).setOnComplete(callback);

    /// <summary>Stops the tweens of the GameObject; with callOnComplete each one's onComplete runs.</summary>
    public static void cancel(GameObject go, bool callOnComplete = false)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.done && ReferenceEquals(d.go, go))
            {
                d.done = true;
                if (callOnComplete)
                {
                    d.onComplete?.Invoke();
                }
            }
        }
    }

    public static void cancel(int id) => tweens.ForEach(d => d.done |= d.id == id);
}

/// <summary>One tween: its settings and its progress.</summary>
public class LTDescr
{
    /// <summary>Seconds to wait before the tween starts.</summary>
    public float delay;
    internal readonly GameObject go;
    internal bool done;
    internal Func<float, float> report = r => r;
    private readonly float time;
    private readonly Func<Action<float>> begin;
    private Action<float> apply;
    private Func<float, float> ease = t => t;
    internal Action onComplete;
    private Action onStart;
    private Action<float> onUpdate;
    private int loop;
    private bool ignoreTimeScale, started;
    private float elapsed;

    internal LTDescr(int id, GameObject go, float time, Func<Action<float>> begin)
    {
        this.id = id;
        this.go = go;
        this.time = time;
        this.begin = begin;
    }

    public int id { get; private set; }

    public LTDescr setEase(AnimationCurve curve)
    {
        ease = curve.Evaluate;
        return this;
    }

    public LTDescr setEase(LeanTweenType type)
    {
        ease = Ease(type);
        return this;
    }

    public LTDescr setOnStart(Action action)
    {
        onStart = action;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> action)
    {
        onUpdate = action;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    /// <summary>Restarts from the start each cycle; never completes.</summary>
    public LTDescr setLoopClamp()
    {
        loop = 1;
        return this;
    }

    /// <summary>Goes to the end and back, forever; never completes.</summary>
    public LTDescr setLoopPingPong()
    {
        loop = 2;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool ignore)
    {
        ignoreTimeScale = ignore;
        return this;
    }

    internal void Step()
    {
        if (!ReferenceEquals(go, null) && go == null)
        {
            done = true;
            return;
        }
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            apply = begin();
            onStart?.Invoke();
            if (done)
            {
                return;
            }
        }
        float t = time > 0f ? (elapsed - delay) / time : 1f;
        float e = ease(loop == 0 ? Math.Min(t, 1f) : loop == 1 ? t % 1f : 1f - Math.Abs(t % 2f - 1f));
        apply(e);
        onUpdate?.Invoke(report(e));
        if (loop == 0 && t >= 1f && !done)
        {
            done = true;
            onComplete?.Invoke();
        }
    }

    private static Func<float, float> Ease(LeanTweenType type)
    {
        const float s = 1.70158f, s2 = s * 1.525f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t => t * t;
            case LeanTweenType.easeOutQuad: return t => 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t => t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeOutCubic: return t => 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutSine: return t => (1f - MathF.Cos(MathF.PI * t)) / 2f;
            case LeanTweenType.easeOutSine: return t => MathF.Sin(MathF.PI * t / 2f);
            case LeanTweenType.easeInOutCirc:
                return t => t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
            case LeanTweenType.easeInBack: return t => t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack: return t => 1f + (s + 1f) * (t - 1f) * (t - 1f) * (t - 1f) + s * (t - 1f) * (t - 1f);
            case LeanTweenType.easeInOutBack:
                return t => t < 0.5f ? 2f * t * 2f * t * ((s2 + 1f) * 2f * t - s2) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((s2 + 1f) * (2f * t - 2f) + s2) + 2f) / 2f;
            case LeanTweenType.easeInOutBounce: return t => t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            // In this stub, punch is a single sine bump: 0 at the start, 1 halfway and back to 0
            // at the end. In LeanTween, punch is a curve that swings past zero both ways with
            // shrinking swings before it settles at 0.
            case LeanTweenType.punch: return t => MathF.Sin(MathF.PI * t);
            default: return t => t;
        }
    }

    private static float BounceOut(float x)
    {
        const float n = 7.5625f, d = 2.75f;
        if (x < 1f / d)
        {
            return n * x * x;
        }
        if (x < 2f / d)
        {
            return n * (x -= 1.5f / d) * x + 0.75f;
        }
        if (x < 2.5f / d)
        {
            return n * (x -= 2.25f / d) * x + 0.9375f;
        }
        return n * (x -= 2.625f / d) * x + 0.984375f;
    }
}
