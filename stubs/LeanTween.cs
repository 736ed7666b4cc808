// Stand-in for LeanTween, the tweening library: tweens run on the engine's frame loop, advance by Time.deltaTime (so
// Time.timeScale speeds them up), apply the value and call onComplete at the end; a new scene clears them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only four ease types exist in this stub; LeanTween itself defines many more.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeOutBounce, easeInOutBounce }

public class LTDescr
{
    internal GameObject target;
    internal float time, delay, passed;
    internal Vector3 from, to;
    internal Func<Vector3> read;        // when set, the tween starts from the target's value once its delay is over
    internal Action<Vector3> write;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal bool started, paused, pingPong, backward;

    public int id { get; internal set; }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; return this; }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return -t * (t - 2f);
            case LeanTweenType.easeOutBounce: return Bounce(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            default: return t;
        }
    }

    static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    // Advances by dt; false once the tween is over.
    internal bool Step(float dt)
    {
        if (delay > 0f) { delay -= dt; return true; }
        if (!started) { started = true; if (read != null) from = read(); }
        passed += dt;
        float t = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float e = Ease(ease, backward ? 1f - t : t);
        Vector3 value = from + (to - from) * e;
        write?.Invoke(value);
        onUpdate?.Invoke(value.x);
        if (t < 1f) return true;
        if (!pingPong) return false;
        passed = 0f;
        backward = !backward;
        return true;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween()
    {
        Engine.OnFrame += Update;
        Engine.OnReset += () => tweens.Clear();
    }

    /// <summary>
    /// Does nothing in this stub; LeanTween's init sets up its pool of tweens, which caps how many
    /// can run at once.
    /// </summary>
    public static void init() { }

    static void Update()
    {
        foreach (LTDescr d in tweens.ToList())
        {
            if (d.paused || !tweens.Contains(d)) continue;
            if (!ReferenceEquals(d.target, null) && d.target == null) { tweens.Remove(d); continue; }
            bool running;
            try { running = d.Step(Time.deltaTime); }
            catch (Exception e) { Debug.LogException(e); tweens.Remove(d); continue; }
            if (running) continue;
            tweens.Remove(d);
            try { d.onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    static LTDescr Add(GameObject target, float time, Vector3 from, Vector3 to, Func<Vector3> read, Action<Vector3> write)
    {
        LTDescr d = new LTDescr { id = ++lastId, target = target, time = time, from = from, to = to, read = read, write = write };
        tweens.Add(d);
        return d;
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, time, rectTrans.anchoredPosition, to, () => rectTrans.anchoredPosition, v => rectTrans.anchoredPosition = v);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, t.localScale, to, () => t.localScale, v => t.localScale = v);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return scale(rectTrans.gameObject, to, time); }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), null, null);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, Vector3.zero, Vector3.zero, null, null).setOnComplete(callback);
    }

    public static bool isTweening(GameObject gameObject) { return tweens.Any(d => ReferenceEquals(d.target, gameObject)); }

    // Stops every tween of the object without calling its onComplete.
    public static void cancel(GameObject gameObject) { tweens.RemoveAll(d => ReferenceEquals(d.target, gameObject)); }

    public static void pause(int uniqueId) { foreach (LTDescr d in tweens) if (d.id == uniqueId) d.paused = true; }
    public static void resume(int uniqueId) { foreach (LTDescr d in tweens) if (d.id == uniqueId) d.paused = false; }
}
