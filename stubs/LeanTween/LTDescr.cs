// Stand-in for the LeanTween tween library: one running tween, set up by chained calls.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LTDescr
{
    const float Epsilon = 1e-5f;

    readonly Object target;
    readonly float time;
    readonly Action begin;
    readonly Action<float> apply;
    float delay;
    float elapsed;
    bool started;
    bool done;
    LeanTweenType ease = LeanTweenType.linear;
    Action onComplete;

    internal bool HasFromColor { get; private set; }
    internal Color FromColor { get; private set; }

    internal LTDescr(Object target, float time, Action begin, Action<float> apply)
    {
        this.target = target;
        this.time = time;
        this.begin = begin;
        this.apply = apply;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setFromColor(Color col)
    {
        HasFromColor = true;
        FromColor = col;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    internal bool Advance(float deltaTime)
    {
        if (done || target == null)
        {
            return true;
        }
        elapsed += deltaTime;
        if (elapsed < delay - Epsilon)
        {
            return false;
        }
        if (!started)
        {
            started = true;
            begin();
        }
        float run = elapsed - delay;
        if (run >= time - Epsilon)
        {
            done = true;
            apply(1f);
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
        apply(Ease(run / time));
        return false;
    }

    /// <summary>
    /// Only linear and three quad curves exist in this stub; every other LeanTweenType falls back
    /// to linear, unlike LeanTween, which gives those types their own curves.
    /// </summary>
    float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            default:
                return t;
        }
    }
}
