// A small working replacement for LeanTween, the outside tween library that src/ calls
// (src/DentedPixel/Lean.cs is the only piece of it in the project): the tweens src/ starts, run each
// frame by a component on an object of LeanTween's own.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only four tween kinds and three eases exist here; LeanTween's other calls, such as cancel, are
/// absent.
/// </summary>
public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static GameObject runner;

    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (LTDescr tween in tweens.ToArray())
                if (tween.gameObject == null || !tween.Advance()) tweens.Remove(tween);
        }
    }

    static LTDescr Add(GameObject gameObject, float time, Action<float> apply)
    {
        if (runner == null)
        {
            runner = new GameObject("~LeanTween");
            runner.AddComponent<Runner>();
        }
        var tween = new LTDescr(gameObject, time, apply);
        tweens.Add(tween);
        return tween;
    }

    static float Lerp(float from, float to, float f) => from * (1 - f) + to * f;

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = t.localPosition.y;
        return Add(gameObject, time, f => t.localPosition = new Vector3(t.localPosition.x, Lerp(from, to, f), t.localPosition.z));
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = t.position.y;
        return Add(gameObject, time, f => t.position = new Vector3(t.position.x, Lerp(from, to, f), t.position.z));
    }

    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform t = gameObject.transform;
        Quaternion from = t.localRotation;
        return Add(gameObject, time, f => t.localRotation = from * Quaternion.AngleAxis(add * f, axis));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localScale;
        return Add(gameObject, time, f => t.localScale = new Vector3(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f)));
    }
}

public class LTDescr
{
    internal readonly GameObject gameObject;
    readonly float time;
    readonly Action<float> apply;
    Func<float, float> ease = t => t;
    int loop; // 0 once, 1 ping-pong, 2 clamp
    Action onComplete;
    float passed;

    internal LTDescr(GameObject gameObject, float time, Action<float> apply)
    {
        this.gameObject = gameObject;
        this.time = time;
        this.apply = apply;
    }

    public LTDescr setEaseInOutCubic()
    {
        ease = t => t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
        return this;
    }

    public LTDescr setEaseOutQuint()
    {
        ease = t => 1 - (float)Math.Pow(1 - t, 5);
        return this;
    }

    public LTDescr setEaseOutBounce()
    {
        ease = t =>
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        };
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        loop = 1;
        return this;
    }

    public LTDescr setLoopClamp()
    {
        loop = 2;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>One frame on; false once a tween without a loop has ended.</summary>
    internal bool Advance()
    {
        passed += Time.deltaTime;
        float p = passed / time;
        if (loop == 0 && p >= 1)
        {
            apply(1);
            onComplete?.Invoke();
            return false;
        }
        apply(ease(loop == 1 ? 1 - Math.Abs(p % 2 - 1) : p % 1));
        return true;
    }
}
