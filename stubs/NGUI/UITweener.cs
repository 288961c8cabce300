// Stand-in for NGUI's UITweener and its TweenPosition, TweenScale and TweenColor: tweens a value over time in Update.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// NGUI's UITweener.Method also has BounceIn and BounceOut, which this stub lacks.
    /// </summary>
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    bool mStarted;
    float mStartTime, mLast = -1f, mFactor, mDir = 1f;

    void Start() { Update(); }
    void OnEnable() { mLast = -1f; }

    void Update()
    {
        float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        float dt = mLast < 0f ? 0f : Mathf.Min(now - mLast, 0.1f);
        mLast = now;
        if (!mStarted) { mStarted = true; mStartTime = now + delay; dt = 0f; }
        if (now < mStartTime) return;

        mFactor += (duration > 0f ? dt / duration : 1f) * mDir;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDir = -mDir; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDir = -mDir; }
        }

        // When a Once tween ends, this stub only clamps, samples and disables itself; NGUI's
        // UITweener also runs its onFinished delegates.
        if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
        }
        else Sample(mFactor, false);
    }

    void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
        else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
        else if (method == Method.EaseInOut) v -= Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI);
        // This stub has no animationCurve; NGUI's Sample passes the eased value through one before
        // calling OnUpdate.
        OnUpdate(v, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Enables the tween and runs it towards `to` (forward) or `from`, from its current factor.
    public void Play(bool forward)
    {
        mDir = forward ? 1f : -1f;
        if (!enabled) { enabled = true; mStarted = false; }
        Update();
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    // Back to the start of the current direction (restarting the delay), and applies that value.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDir < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void OnUpdate(float f, bool isFinished) { transform.localPosition = from + (to - from) * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void OnUpdate(float f, bool isFinished) { transform.localScale = from + (to - from) * f; }
}

// Tweens the widget's colour, else the renderer's material colour, else the light's colour.
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    protected override void OnUpdate(float f, bool isFinished)
    {
        Color c = Color.Lerp(from, to, f);
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) { w.color = c; return; }
        Renderer r = GetComponent<Renderer>();
        if (r != null) { r.material.color = c; return; }
        Light l = GetComponent<Light>();
        if (l != null) l.color = c;
    }
}
