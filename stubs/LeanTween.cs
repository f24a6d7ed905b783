// Stand-in of the tween library LeanTween, not the library itself: the calls that src/ makes, as real
// tweens over game time that the engine stand-in steps once a frame.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    public static LTDescr alpha(RectTransform rect, float to, float time)
    {
        var graphic = rect.GetComponent<Graphic>();
        float from = graphic.alpha;
        return LTDescr.Add(rect.gameObject, time, p => graphic.alpha = from + (to - from) * p);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        float from = transform.position.x;
        return LTDescr.Add(gameObject, time, p => transform.position = new Vector3(from + (to - from) * p, transform.position.y, transform.position.z));
    }

    public static LTDescr scale(RectTransform rect, Vector3 to, float time)
    {
        var from = rect.localScale;
        return LTDescr.Add(rect.gameObject, time, p => rect.localScale = from + (to - from) * p);
    }

    /// <summary>
    /// Shows the sprites one after another on the rect's Image over the tween's time.
    /// </summary>
    public static LTDescr play(RectTransform rect, Sprite[] sprites)
    {
        var image = rect.GetComponent<Image>();
        return LTDescr.Add(rect.gameObject, 1f, p => image.sprite = sprites[Math.Min(sprites.Length - 1, (int)(p * sprites.Length))]);
    }
}

public class LTDescr
{
    private GameObject target;
    private float time, passed;
    private Action<float> apply;
    private Func<float, float> ease = p => p;
    private bool pingPong, back;
    private Action onComplete;

    internal static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        var descr = new LTDescr { target = target, time = time, apply = apply };
        Engine.tweens.Add(descr);
        return descr;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    public LTDescr setLoopOnce()
    {
        pingPong = false;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    public LTDescr setTime(float value)
    {
        time = value;
        return this;
    }

    public LTDescr setEaseOutQuad()
    {
        ease = p => 1 - (1 - p) * (1 - p);
        return this;
    }

    public LTDescr setEaseOutCirc()
    {
        ease = p => (float)Math.Sqrt(1 - (p - 1) * (p - 1));
        return this;
    }

    /// <summary>
    /// A ping-pong tween turns back at each end forever; any other ends and then calls onComplete.
    /// </summary>
    internal void Step(float deltaTime)
    {
        if (target == null)
        {
            Engine.tweens.Remove(this);
            return;
        }

        passed += deltaTime;
        float p = time > 0 ? Math.Min(1f, passed / time) : 1f;
        apply(back ? 1 - ease(p) : ease(p));

        if (p < 1)
        {
            return;
        }

        if (pingPong)
        {
            back = !back;
            passed = 0;
        }
        else
        {
            Engine.tweens.Remove(this);
            onComplete?.Invoke();
        }
    }
}
