// Stand-in for the LeanTween plug-in (LeanTween, LTDescr, LeanTweenType, LTBezierPath, LeanTweenPath):
// tweens advance with game time frame by frame, driven by one hidden MonoBehaviour on a
// DontDestroyOnLoad GameObject made on first use, and call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Unlike LeanTween's own enum, this one has no easeSpring, punch or easeShake values.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
    once, clamp, pingPong, animationCurve
}

public class LTDescr
{
    private static int _nextId = 1;

    public int id { get; } = _nextId++;

    internal GameObject target;
    internal float time, delay, passed;
    internal bool started, finished, hasFrom, angles;
    internal Vector4 from, to;
    internal Func<Vector4> read;
    internal Func<Vector4> readTo;
    internal Action<Vector4> write;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal AnimationCurve curve;
    internal float overshoot = 1f;
    internal int directionsLeft = 1;
    internal float direction = 1f;
    internal bool destroyOnComplete;
    internal Action onComplete, onStart;
    internal Action<float> onUpdate;

    public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
    public LTDescr setFrom(float from) { this.from = new Vector4(from, 0, 0, 0); hasFrom = true; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { this.easeType = easeType; curve = null; return this; }
    public LTDescr setEase(AnimationCurve easeCurve) { easeType = LeanTweenType.animationCurve; curve = easeCurve; return this; }
    public LTDescr setOvershoot(float overshoot) { this.overshoot = overshoot; return this; }
    /// <summary>Goes there and back that many times; 0 or less: for ever.</summary>
    public LTDescr setLoopPingPong(int loops) { directionsLeft = loops <= 0 ? -1 : loops * 2; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setDestroyOnComplete(bool doesDestroy) { destroyOnComplete = doesDestroy; return this; }
    public LTDescr setEaseInQuad() { return setEase(LeanTweenType.easeInQuad); }
    public LTDescr setEaseInOutQuad() { return setEase(LeanTweenType.easeInOutQuad); }
    public LTDescr setEaseInOutCubic() { return setEase(LeanTweenType.easeInOutCubic); }
    public LTDescr setEaseOutSine() { return setEase(LeanTweenType.easeOutSine); }
    public LTDescr setEaseInBack() { return setEase(LeanTweenType.easeInBack); }
    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
    public LTDescr setEaseOutElastic() { return setEase(LeanTweenType.easeOutElastic); }

    /// <summary>Advances the tween by dt seconds; answers whether it is over.</summary>
    internal bool Advance(float dt)
    {
        if (target is object && !target) return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            onStart?.Invoke();
            if (!hasFrom && read != null) from = read();
        }
        passed += dt;
        if (passed < time)
        {
            Apply(passed / time);
            return false;
        }
        if (directionsLeft > 1 || directionsLeft < 0)
        {
            if (directionsLeft > 0) directionsLeft--;
            Apply(1f);
            passed = time > 0f ? passed % time : 0f;
            direction = -direction;
            return false;
        }
        Apply(1f);
        finished = true;
        onComplete?.Invoke();
        if (destroyOnComplete && target) UnityEngine.Object.Destroy(target);
        return true;
    }

    private void Apply(float ratio)
    {
        if (direction < 0f) ratio = 1f - ratio;
        float e = LeanTween.Ease(easeType, ratio, overshoot, curve);
        Vector4 end = readTo != null ? readTo() : to;
        if (angles)
            end = new Vector4(from.x + Mathf.DeltaAngle(from.x, end.x), from.y + Mathf.DeltaAngle(from.y, end.y),
                from.z + Mathf.DeltaAngle(from.z, end.z), 0);
        var value = new Vector4(from.x + (end.x - from.x) * e, from.y + (end.y - from.y) * e,
            from.z + (end.z - from.z) * e, from.w + (end.w - from.w) * e);
        write?.Invoke(value);
        onUpdate?.Invoke(value.x);
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTweenDriver _driver;

    /// <summary>The live tweens; none once the driver is gone (the engine was reset).</summary>
    private static List<LTDescr> Tweens { get { if (!_driver) _tweens.Clear(); return _tweens; } }

    // ---- moving ----
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, time, () => t.position, v => t.position = v, to);
    }
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Push(gameObject, time, () => t.position, v => t.position = v, to.position);
        d.readTo = () => to.position;
        return d;
    }
    public static LTDescr move(GameObject gameObject, Vector3[] to, float time) { return move(gameObject, new LTBezierPath(to), time); }
    public static LTDescr move(GameObject gameObject, LTBezierPath to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, time, null, v => t.position = to.point(v.x), new Vector4(1, 0, 0, 0));
    }
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Push(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to);
    }
    public static LTDescr moveLocal(GameObject gameObject, Vector3[] to, float time)
    {
        Transform t = gameObject.transform;
        var path = new LTBezierPath(to);
        return Push(gameObject, time, null, v => t.localPosition = path.point(v.x), new Vector4(1, 0, 0, 0));
    }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, time, () => new Vector4(t.localPosition.y, 0, 0, 0),
            v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), new Vector4(to, 0, 0, 0));
    }

    // ---- rotating ----
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Angles(Push(gameObject, time, () => t.eulerAngles, v => t.eulerAngles = v, to));
    }
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Angles(Push(gameObject, time, () => t.localEulerAngles, v => t.localEulerAngles = v, to));
    }
    public static LTDescr rotate(RectTransform rectTrans, Vector3 to, float time)
    {
        return Angles(Push(rectTrans.gameObject, time, () => rectTrans.localEulerAngles, v => rectTrans.localEulerAngles = v, to));
    }
    public static LTDescr rotate(RectTransform rectTrans, float to, float time)
    {
        return Angles(Push(rectTrans.gameObject, time, () => new Vector4(rectTrans.localEulerAngles.z, 0, 0, 0),
            v => rectTrans.localEulerAngles = new Vector3(rectTrans.localEulerAngles.x, rectTrans.localEulerAngles.y, v.x),
            new Vector4(to, 0, 0, 0)));
    }

    // ---- scaling and sizing ----
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, time, () => t.localScale, v => t.localScale = v, to);
    }
    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return scale(rectTrans.gameObject, to, time); }
    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Push(gameObject, time, () => new Vector4(t.localScale.y, 0, 0, 0),
            v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z), new Vector4(to, 0, 0, 0));
    }
    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Push(rectTrans.gameObject, time, () => (Vector3)rectTrans.sizeDelta, v => rectTrans.sizeDelta = new Vector2(v.x, v.y), (Vector3)to);
    }

    // ---- alpha ----
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Push(canvasGroup.gameObject, time, () => new Vector4(canvasGroup.alpha, 0, 0, 0), v => canvasGroup.alpha = v.x, new Vector4(to, 0, 0, 0));
    }
    /// <summary>The alpha of the object's sprites and renderers' materials, its children's too.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Push(gameObject, time, () =>
        {
            SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
            Renderer renderer = gameObject.GetComponent<Renderer>();
            float a = sprite != null ? sprite.color.a : renderer != null ? renderer.material.color.a : 1f;
            return new Vector4(a, 0, 0, 0);
        }, v =>
        {
            foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
            {
                if (r is SpriteRenderer s) { Color c = s.color; c.a = v.x; s.color = c; }
                else if (r.material != null) { Color c = r.material.color; c.a = v.x; r.material.color = c; }
            }
        }, new Vector4(to, 0, 0, 0));
    }

    // ---- values ----
    public static LTDescr value(float from, float to, float time)
    {
        return Push(null, time, null, null, new Vector4(to, 0, 0, 0)).setFrom(from);
    }
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Push(gameObject, time, null, null, new Vector4(to, 0, 0, 0)).setFrom(from);
    }
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Push(gameObject, time, null, v => callOnUpdate(v.x), new Vector4(to, 0, 0, 0)).setFrom(from);
    }
    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        LTDescr d = Push(gameObject, time, null, v => callOnUpdate(new Color(v.x, v.y, v.z, v.w)), new Vector4(to.r, to.g, to.b, to.a));
        d.from = new Vector4(from.r, from.g, from.b, from.a);
        d.hasFrom = true;
        return d;
    }
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr d = Push(gameObject, time, null, null, new Vector4(to.r, to.g, to.b, to.a));
        d.from = new Vector4(from.r, from.g, from.b, from.a);
        d.hasFrom = true;
        return d;
    }

    // ---- looking up and cancelling ----
    public static LTDescr descr(int uniqueId) { return Tweens.FirstOrDefault(d => d.id == uniqueId && !d.finished); }
    public static bool isTweening(GameObject gameObject) { return Tweens.Any(d => !d.finished && ReferenceEquals(d.target, gameObject)); }
    public static bool isTweening(int uniqueId) { return descr(uniqueId) != null; }
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in Tweens.Where(d => ReferenceEquals(d.target, gameObject)).ToList()) Remove(d);
    }
    public static void cancel(int uniqueId, bool callOnComplete)
    {
        LTDescr d = descr(uniqueId);
        if (d == null) return;
        Remove(d);
        if (callOnComplete) d.onComplete?.Invoke();
    }

    // ---- the frame ----
    private static LTDescr Angles(LTDescr d) { d.angles = true; return d; }

    private static LTDescr Push(GameObject target, float time, Func<Vector4> read, Action<Vector4> write, Vector4 to)
    {
        if (!_driver)
        {
            _tweens.Clear();
            var go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            _driver = go.AddComponent<LeanTweenDriver>();
            if (!_driver.awoken) Engine.Wake(_driver);
        }
        // Tweens go into a list that grows without bound, unlike LeanTween, which sets aside a
        // fixed number of tween slots (400 by default) and logs an error once they run out.
        var d = new LTDescr { target = target, time = time, read = read, write = write, to = to };
        _tweens.Add(d);
        return d;
    }

    private static void Remove(LTDescr d)
    {
        d.finished = true;
        _tweens.Remove(d);
    }

    internal static void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in _tweens.ToList())
            if (!d.finished && d.Advance(dt)) Remove(d);
    }

    internal static float Ease(LeanTweenType type, float t, float overshoot, AnimationCurve curve)
    {
        const float pi = Mathf.PI;
        float s = 1.70158f * overshoot;
        switch (type)
        {
            case LeanTweenType.animationCurve: return curve != null ? curve.Evaluate(t) : t;
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: t -= 1f; return t * t * t + 1f;
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: t -= 1f; return 1f - t * t * t * t;
            case LeanTweenType.easeInOutQuart: if (t < 0.5f) return 8f * t * t * t * t; t -= 1f; return 1f - 8f * t * t * t * t;
            case LeanTweenType.easeInQuint: return t * t * t * t * t;
            case LeanTweenType.easeOutQuint: t -= 1f; return 1f + t * t * t * t * t;
            case LeanTweenType.easeInOutQuint: if (t < 0.5f) return 16f * t * t * t * t * t; t -= 1f; return 1f + 16f * t * t * t * t * t;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * pi / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * pi / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(pi * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: t -= 1f; return Mathf.Sqrt(1f - t * t);
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - (-2f * t + 2f) * (-2f * t + 2f)) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return 1f - Bounce(1f - t);
            case LeanTweenType.easeOutBounce: return Bounce(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeInOutBack:
                s *= 1.525f;
                return t < 0.5f ? (2f * t) * (2f * t) * ((s + 1f) * 2f * t - s) / 2f
                    : ((2f * t - 2f) * (2f * t - 2f) * ((s + 1f) * (2f * t - 2f) + s) + 2f) / 2f;
            case LeanTweenType.easeInElastic:
                if (t <= 0f || t >= 1f) return t;
                return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * pi / 3f)) * overshoot;
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * pi / 3f)) * overshoot + 1f;
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * pi / 4.5f))) / 2f * overshoot
                    : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * pi / 4.5f)) / 2f * overshoot + 1f;
            default: return t;
        }
    }

    private static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

/// <summary>The hidden driver: advances every tween once a frame.</summary>
internal sealed class LeanTweenDriver : MonoBehaviour
{
    private void Update() { LeanTween.Update(); }
}

/// <summary>A path of cubic bezier segments; each four points are start, end control, start control, end.</summary>
public class LTBezierPath
{
    public Vector3[] pts;
    private readonly float[] _lengths;
    public float length;

    public LTBezierPath(Vector3[] pts)
    {
        this.pts = pts;
        _lengths = new float[pts.Length / 4];
        for (int k = 0; k < _lengths.Length; k++)
        {
            Vector3 last = pts[k * 4];
            for (int i = 1; i <= 20; i++)
            {
                Vector3 p = Segment(k, i / 20f);
                _lengths[k] += (p - last).magnitude;
                last = p;
            }
            length += _lengths[k];
        }
    }

    /// <summary>The point at that share of the path's length.</summary>
    public Vector3 point(float ratio)
    {
        float distance = ratio * length;
        for (int k = 0; k < _lengths.Length; k++)
        {
            if (distance <= _lengths[k] || k == _lengths.Length - 1)
                return Segment(k, _lengths[k] > 0f ? distance / _lengths[k] : 1f);
            distance -= _lengths[k];
        }
        return pts[pts.Length - 1];
    }

    private Vector3 Segment(int k, float t)
    {
        Vector3 a = pts[k * 4], c1 = pts[k * 4 + 2], c2 = pts[k * 4 + 1], b = pts[k * 4 + 3];
        float u = 1f - t;
        return a * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + b * (t * t * t);
    }
}

/// <summary>A path placed in a scene: its points in LeanTween's bezier order.</summary>
public class LeanTweenPath : MonoBehaviour
{
    public Vector3[] vec3 = new Vector3[0];
}
