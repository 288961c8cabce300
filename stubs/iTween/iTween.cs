// Stand-in for iTween (Pixelplacement's tweening plug-in): each call adds an iTween component to the target that runs the tween in its Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic
    }
    public enum LoopType { none, loop, pingPong }

    static readonly List<iTween> live = new List<iTween>();

    // kind: move, rotate, scale, color, value, shake, punchposition, punchrotation, punchscale
    string kind, tweenName;
    Hashtable args;
    float time, delayLeft, elapsed, lastReal;
    bool realTime, begun, reverse, stopped;
    EaseType ease;
    LoopType loop;
    Vector3 v0, v1, offset;   // start/end (move, rotate, scale) or amount (shake, punch); offset now applied by shake/punch
    Color c0, c1;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        // An odd trailing value is dropped here; iTween instead logs an error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "move"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "rotate"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "scale"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "value"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Clean(args), "shake"); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, Clean(args), "punchposition"); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, Clean(args), "punchrotation"); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Clean(args), "punchscale"); }

    // The "from" calls put the object at the given value at once and tween it back to where it was.
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        Vector3 cur = target.transform.position;
        target.transform.position = Vec(a, "position", cur);
        a["position"] = cur;
        a.Remove("x"); a.Remove("y"); a.Remove("z");
        Launch(target, a, "move");
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        Vector3 cur = target.transform.eulerAngles;
        target.transform.eulerAngles = Vec(a, "rotation", cur);
        a["rotation"] = cur;
        a.Remove("x"); a.Remove("y"); a.Remove("z");
        Launch(target, a, "rotate");
    }

    // Colour of the renderer's material, else of the light; children too unless "includechildren" is false.
    public static void ColorTo(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        if (!(a["includechildren"] is bool inc) || inc)
            foreach (Transform child in target.transform) ColorTo(child.gameObject, a);
        Launch(target, a, "color");
    }

    public static void FadeFrom(GameObject target, Hashtable args)
    {
        Hashtable a = Clean(args);
        if (!(a["includechildren"] is bool inc) || inc)
            foreach (Transform child in target.transform) FadeFrom(child.gameObject, a);
        Color? cur = GetColor(target);
        if (cur == null) return;
        Color from = cur.Value;
        if (a.Contains("alpha")) from.a = F(a["alpha"]);
        SetColor(target, from);
        a.Remove("alpha");
        a["color"] = cur.Value;
        Launch(target, a, "color");
    }

    public static void StopByName(string name)
    {
        live.RemoveAll(t => t == null);
        foreach (iTween t in live.ToArray())
            if (t.tweenName == name) t.Stop();
    }

    static Hashtable Clean(Hashtable args)
    {
        Hashtable h = new Hashtable();
        foreach (DictionaryEntry d in args) h[d.Key.ToString().ToLowerInvariant()] = d.Value;
        return h;
    }

    static void Launch(GameObject target, Hashtable a, string kind)
    {
        if (target == null) return;
        iTween t = target.AddComponent<iTween>();
        t.args = a;
        t.kind = kind;
        // Only "time" sets the length; iTween also accepts "speed" in its place, which is not read
        // here.
        t.time = a.Contains("time") ? F(a["time"]) : 1f;
        t.delayLeft = a.Contains("delay") ? F(a["delay"]) : 0f;
        t.tweenName = a["name"] as string;
        t.realTime = a["ignoretimescale"] is bool b && b;
        object lt = a["looptype"];
        t.loop = lt is LoopType l ? l : (lt is string ls && Enum.TryParse(ls, out LoopType lp)) ? lp : LoopType.none;
        object et = a["easetype"];
        t.ease = et is EaseType e ? e : (et is string es && Enum.TryParse(es, out EaseType ep)) ? ep : EaseType.easeOutExpo;
        if (t.realTime) t.lastReal = Time.realtimeSinceStartup;
        live.Add(t);
    }

    void Update()
    {
        if (stopped) return;
        float dt = Time.deltaTime;
        if (realTime) { float now = Time.realtimeSinceStartup; dt = now - lastReal; lastReal = now; }
        if (!begun)
        {
            delayLeft -= dt;
            if (delayLeft > 0f) return;
            dt = -delayLeft;
            if (!Begin()) return;
        }
        elapsed += dt;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(reverse ? 1f - p : p);
        if (p < 1f) return;
        if (loop == LoopType.none) Stop();
        else { elapsed = 0f; if (loop == LoopType.pingPong) reverse = !reverse; }
        if (args["oncomplete"] is string m) Send("oncomplete", m, args["oncompleteparams"]);
    }

    // Takes the start values. A running tween of the same kind on the object is replaced, unless it has
    // exactly the same arguments, in which case this one is dropped.
    bool Begin()
    {
        begun = true;
        if (kind != "value")
            foreach (iTween o in GetComponents<iTween>())
            {
                if (o == this || o.stopped || !o.begun || o.kind != kind) continue;
                if (SameArgs(o.args, args)) { Stop(); return false; }
                o.Stop();
            }
        Transform tr = transform;
        switch (kind)
        {
            // Always world space: iTween's "islocal" argument, which moves and rotates in local
            // space, is not read here.
            case "move": v0 = tr.position; v1 = Vec(args, "position", v0); break;
            case "scale": v0 = tr.localScale; v1 = Vec(args, "scale", v0); break;
            case "rotate":
                v0 = tr.eulerAngles;
                Vector3 r = Vec(args, "rotation", v0);   // shortest way round on each axis
                v1 = new Vector3(v0.x + Mathf.DeltaAngle(v0.x, r.x), v0.y + Mathf.DeltaAngle(v0.y, r.y), v0.z + Mathf.DeltaAngle(v0.z, r.z));
                break;
            case "color":
                c0 = GetColor(gameObject) ?? Color.white;
                // Only "color" and "alpha" are read; iTween's separate "r", "g", "b" and "a" keys
                // are ignored.
                c1 = args.Contains("color") ? (Color)args["color"] : c0;
                if (args.Contains("alpha")) c1.a = F(args["alpha"]);
                break;
            case "value": break;
            default: v1 = Vec(args, "amount", Vector3.zero); break;
        }
        return true;
    }

    void Apply(float p)
    {
        float e = Ease(ease, p);
        Transform tr = transform;
        switch (kind)
        {
            case "move": tr.position = v0 + (v1 - v0) * e; break;
            case "scale": tr.localScale = v0 + (v1 - v0) * e; break;
            case "rotate": tr.eulerAngles = v0 + (v1 - v0) * e; break;
            case "color": SetColor(gameObject, Lerp(c0, c1, e)); break;
            // Only value tweens send onupdate, and onstart is never sent; iTween sends both for
            // every kind of tween.
            case "value": if (args["onupdate"] is string m) Send("onupdate", m, Value(e)); break;
            case "shake":
                float k = 1f - p;
                Shift(p >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-v1.x, v1.x) * k,
                    UnityEngine.Random.Range(-v1.y, v1.y) * k, UnityEngine.Random.Range(-v1.z, v1.z) * k));
                break;
            default: Shift(p >= 1f ? Vector3.zero : v1 * (Mathf.Sin(p * Mathf.PI * 6f) * (1f - p))); break;   // punch: decaying swing
        }
    }

    // Shake and punch move the object by an offset relative to wherever it is, so other motion still shows.
    void Shift(Vector3 o)
    {
        Vector3 d = o - offset;
        offset = o;
        Transform tr = transform;
        if (kind == "punchrotation") tr.localEulerAngles += d;
        else if (kind == "punchscale") tr.localScale += d;
        else tr.position += d;
    }

    object Value(float e)
    {
        object f = args["from"], t = args["to"];
        if (f is Vector3 a) return a + ((Vector3)t - a) * e;
        if (f is Vector2 b) return b + ((Vector2)t - b) * e;
        if (f is Color c) return Lerp(c, (Color)t, e);
        float x = F(f);
        return x + (F(t) - x) * e;
    }

    void Stop()
    {
        if (stopped) return;
        stopped = true;
        if (offset != Vector3.zero && this != null) Shift(Vector3.zero);
        live.Remove(this);
        Destroy(this);
    }

    // Sends a message to "<key>target" (default this object), as iTween's callbacks do.
    void Send(string key, string method, object value)
    {
        GameObject to = gameObject;
        if (args.Contains(key + "target")) { to = args[key + "target"] as GameObject; if (to == null) return; }
        to.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry d in a)
            if (!b.Contains(d.Key) || !Equals(d.Value, b[d.Key])) return false;
        return true;
    }

    static Vector3 Vec(Hashtable a, string key, Vector3 basis)
    {
        Vector3 v = a.Contains(key) ? (Vector3)a[key] : basis;
        if (a.Contains("x")) v.x = F(a["x"]);
        if (a.Contains("y")) v.y = F(a["y"]);
        if (a.Contains("z")) v.z = F(a["z"]);
        return v;
    }

    static float F(object o) { return Convert.ToSingle(o); }

    static Color Lerp(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    static Color? GetColor(GameObject go)
    {
        Renderer r = go.GetComponent<Renderer>();
        if (r != null && r.material != null) return r.material.color;
        Light l = go.GetComponent<Light>();
        if (l != null) return l.color;
        return null;
    }

    static void SetColor(GameObject go, Color c)
    {
        Renderer r = go.GetComponent<Renderer>();
        if (r != null && r.material != null) { r.material.color = c; return; }
        Light l = go.GetComponent<Light>();
        if (l != null) l.color = c;
    }

    // Easing curves: 0 -> 0, 1 -> 1. Bounce and elastic run linear.
    static float Ease(EaseType type, float p)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case EaseType.linear: return p;
            case EaseType.easeInSine: return 1f - Mathf.Cos(p * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(p * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return (1f - Mathf.Cos(p * Mathf.PI)) / 2f;
            case EaseType.easeInExpo: return p <= 0f ? 0f : Mathf.Pow(2f, 10f * (p - 1f));
            case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
            case EaseType.easeInOutExpo:
                return p <= 0f ? 0f : p >= 1f ? 1f : p < 0.5f ? Mathf.Pow(2f, 20f * p - 10f) / 2f : 1f - Mathf.Pow(2f, 10f - 20f * p) / 2f;
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - p * p);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (p - 1f) * (p - 1f));
            case EaseType.easeInBack: return p * p * ((back + 1f) * p - back);
            case EaseType.easeOutBack: { float q = p - 1f; return 1f + q * q * ((back + 1f) * q + back); }
            // This spring is a damped cosine, not iTween's own spring formula, so its shape
            // differs.
            case EaseType.spring: return p >= 1f ? 1f : 1f - Mathf.Cos(p * Mathf.PI * 4.5f) * Mathf.Exp(-6f * p);   // damped overshoot
        }
        string n = type.ToString();
        int pow = n.EndsWith("Quad") ? 2 : n.EndsWith("Cubic") ? 3 : n.EndsWith("Quart") ? 4 : n.EndsWith("Quint") ? 5 : 0;
        if (pow == 0) return p;
        if (n.StartsWith("easeInOut")) return p < 0.5f ? Mathf.Pow(2f * p, pow) / 2f : 1f - Mathf.Pow(2f - 2f * p, pow) / 2f;
        if (n.StartsWith("easeIn")) return Mathf.Pow(p, pow);
        return 1f - Mathf.Pow(1f - p, pow);
    }
}
