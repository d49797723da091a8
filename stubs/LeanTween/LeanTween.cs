// Stand-in for the LeanTween tween library: starts tweens and advances them every frame.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    static LeanTween instance;

    readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Vector(rectTrans, () => rectTrans.anchoredPosition, v => rectTrans.anchoredPosition = v, to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, () => tr.position, v => tr.position = v, to, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, () => tr.localScale, v => tr.localScale = v, to, time);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, () => tr.localEulerAngles, v => tr.localRotation = Quaternion.Euler(v), to, time, true);
    }

    /// <summary>With angles, each end angle is first moved to the equivalent nearest its start, so every axis turns the short way.</summary>
    static LTDescr Vector(Object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to, float time, bool angles = false)
    {
        Vector3 from = Vector3.zero;
        return Add(new LTDescr(target, time,
            () =>
            {
                from = get();
                if (angles) to = new Vector3(Nearest(from.x, to.x), Nearest(from.y, to.y), Nearest(from.z, to.z));
            },
            t => set(Lerp(from, to, t))));
    }

    static float Nearest(float from, float to)
    {
        return from + Mathf.NormalizeAngle(to - from + 180f) - 180f;
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        float from = 0f;
        return Add(new LTDescr(gameObject, time,
            () =>
            {
                from = tr.eulerAngles.z;
                to = Nearest(from, to);
            },
            t =>
            {
                Vector3 e = tr.eulerAngles;
                tr.eulerAngles = new Vector3(e.x, e.y, Lerp(from, to, t));
            }));
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        Color from = to;
        Image image = null;
        LTDescr d = null;
        d = new LTDescr(rectTrans, time,
            () =>
            {
                image = rectTrans.GetComponent<Image>();
                from = d.HasFromColor ? d.FromColor : image != null ? image.color : to;
            },
            t =>
            {
                if (image != null)
                {
                    image.color = new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t));
                }
            });
        return Add(d);
    }

    static float Lerp(float from, float to, float t)
    {
        return t >= 1f ? to : from + (to - from) * t;
    }

    static Vector3 Lerp(Vector3 from, Vector3 to, float t)
    {
        return t >= 1f ? to : new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
    }

    static LTDescr Add(LTDescr descr)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<LeanTween>();
        }
        instance.tweens.Add(descr);
        return descr;
    }

    void Update()
    {
        foreach (LTDescr descr in tweens.ToArray())
        {
            if (descr.Advance(Time.deltaTime))
            {
                tweens.Remove(descr);
            }
        }
    }
}
