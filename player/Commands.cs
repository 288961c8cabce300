// The command layer of the start: one typed line is executed against the engine
// stand-in, as the player's input would reach the game, and what it prints is returned.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Turns one typed line into engine actions. Run guards and prints, Execute dispatches on the first
/// word, and the gesture helpers send FingerGestures and NGUI messages. The engine advances a frame
/// after each step, so receivers act on one step before the next arrives. Every result, error or
/// usage hint comes back as text.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Invariant culture makes "1.5" parse and print with a dot whatever the machine's locale;
    /// TryFloat, F and the int case of TryConvert all use it.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Executes one command line; returns its output (also written to the console).</summary>
    public static string Run(string line)
    {
        string output;
        // Trimming first matters because Execute takes the remainder after the command word by
        // length, which needs the line to begin with that word.
        try { output = Execute(line.Trim()); }
        catch (Exception e)
        {
            // Methods invoked through reflection in Call wrap their exception in
            // TargetInvocationException; unwrapping reports the game's own exception type and
            // message.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // The error goes back as output instead of being rethrown, so one failing command does
            // not end the input loop that calls Run.
            output = "error: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
        }
        // Blank and comment lines give empty output and print nothing.
        if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
        return output;
    }

    static string Execute(string line)
    {
        // An empty line or one starting with # does nothing; returning here also guarantees parts
        // has at least one word below.
        if (line.Length == 0 || line.StartsWith("#")) return "";
        string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0].ToLowerInvariant();
        // rest keeps everything after the command word with its inner spacing, so "tap Planet
        // Green" gives rest "Planet Green" and names with spaces survive.
        string rest = line.Substring(parts[0].Length).Trim();
        switch (cmd)
        {
            case "wait":
                // Engine.Run advances the given seconds; the reply notes when a quit was requested
                // during that time.
                if (parts.Length < 2 || !TryFloat(parts[1], out float secs)) return "usage: wait <seconds>";
                Engine.Run(secs);
                return "waited " + F(secs) + " s" + (Engine.QuitRequested ? " (quit)" : "");
            case "show": return Show();
            // The argument is everything after the method word, so "call setName Big Ship" passes
            // "Big Ship"; with no argument arg is null, which makes Call look only for
            // parameterless methods.
            case "call": return parts.Length < 2 ? "usage: call <method> [arg]" : Call(parts[1], parts.Length > 2 ? rest.Substring(parts[1].Length).Trim() : null);
            case "tap": return rest.Length == 0 ? "usage: tap <object>" : Tap(rest, false);
            case "doubletap": return rest.Length == 0 ? "usage: doubletap <object>" : Tap(rest, true);
            case "drag":
                // The last two words are the coordinates and all words between the command and
                // them form the object name, e.g. "drag Ship A 1 2" gives name "Ship A", x 1, y 2;
                // fewer than four words is a usage error.
                if (parts.Length < 4 || !TryFloat(parts[parts.Length - 2], out float x) || !TryFloat(parts[parts.Length - 1], out float y))
                    return "usage: drag <object> <x> <y>";
                return Drag(string.Join(" ", parts, 1, parts.Length - 3), x, y);
            case "twist":
                // As for drag, the last word is the angle in degrees and the words between form
                // the name.
                if (parts.Length < 3 || !TryFloat(parts[parts.Length - 1], out float deg)) return "usage: twist <object> <deg>";
                return Twist(string.Join(" ", parts, 1, parts.Length - 2), deg);
            case "pinch":
                if (parts.Length < 2 || !TryFloat(parts[1], out float cm)) return "usage: pinch <cm>";
                return Pinch(cm);
            case "key":
                // Key names match KeyCode members ignoring case, so "key escape" presses
                // KeyCode.Escape.
                if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out KeyCode key)) return "unknown key: " + (parts.Length > 1 ? parts[1] : "");
                Engine.PressKey(key);
                Engine.Frame();
                Engine.Frame();
                return "key " + key;
            case "type":
                if (parts.Length < 2) return "usage: type <field> <text>";
                SplitField(rest, out string field, out string text);
                // no IMGUI field of that name: an NGUI input's label (e.g. LabelEmail) takes the text
                UILabel input = Engine.Gui.Any(e => e.Text == field) ? null : Engine.Find(field)?.GetComponent<UILabel>();
                // A found label takes the text directly; otherwise Engine.TypeInto gets the field
                // name and text.
                if (input != null) input.text = text; else Engine.TypeInto(field, text);
                Engine.Frame();
                return "typed into " + field;
            case "click":
                if (rest.Length == 0) return "usage: click <text>";
                // The whole remainder is the button text, so texts with spaces such as "Reset all
                // progress" work.
                Engine.ClickGuiButton(rest);
                Engine.Frame();
                return "clicked " + rest;
            case "find": return rest.Length == 0 ? "usage: find <name>" : FindInfo(rest);
            case "quit":
                Application.Quit();
                return "quit";
            default: return "unknown command: " + parts[0];
        }
    }

    /// <summary>Splits "type" arguments: a quoted field, else the longest leading words that name a
    /// drawn GUI label or field text (labels may have spaces, e.g. First Name), else the first word.</summary>
    static void SplitField(string rest, out string field, out string text)
    {
        // A leading quote with a closing one names the field exactly: "\"First Name\" Ann Lee"
        // gives field First Name and text "Ann Lee". Without a closing quote the quote stays part
        // of the first word below.
        if (rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0)
        {
            int q = rest.IndexOf('"', 1);
            field = rest.Substring(1, q - 1);
            text = rest.Substring(q + 1).Trim();
            return;
        }
        // Splitting on spaces and dropping empty entries collapses runs of spaces inside the typed
        // text to one.
        string[] w = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // k counts down from all but the last word to one word, so the longest matching prefix
        // wins and at least one word is left as text; "First Name Ann" tries "First Name" before
        // "First".
        for (int k = w.Length - 1; k >= 1; k--)
        {
            string candidate = string.Join(" ", w, 0, k);
            if (Engine.Gui.Any(e => e.Text == candidate))
            {
                field = candidate;
                text = string.Join(" ", w, k, w.Length - k);
                return;
            }
        }
        // With no match the first word is the field and the rest the text; a single word gives
        // empty text. Execute's word count check means w is never empty here.
        field = w[0];
        text = string.Join(" ", w, 1, w.Length - 1);
    }

    // ---------------------------------------------------------------- show

    static string Show()
    {
        // Builds a snapshot of what a player would see and hear: scene, active panels, visible
        // labels and sprites, IMGUI elements, main camera and sounding audio.
        StringBuilder sb = new StringBuilder();
        sb.Append("scene: ").Append(Engine.CurrentScene).Append('\n');
        // Null entries are skipped and only objects active in the hierarchy are listed; both later
        // loops use this same list.
        List<GameObject> all = Engine.AllGameObjects().Where(g => g != null && g.activeInHierarchy).ToList();
        sb.Append("panels: ").Append(string.Join(", ", all.Where(g => g.GetComponent<UIPanel>() != null).Select(g => g.name))).Append('\n');
        foreach (GameObject g in all)
        {
            UILabel l = g.GetComponent<UILabel>();
            // Disabled or empty labels are left out; newlines are escaped so each label stays on
            // one output line, and the colour is printed only when it is not white.
            if (l != null && l.enabled && !string.IsNullOrEmpty(l.text))
                sb.Append("  label ").Append(ShortName(g)).Append(": ").Append(l.text.Replace("\n", "\\n"))
                  .Append(l.color != Color.white ? " (colour " + F(l.color.r) + ", " + F(l.color.g) + ", " + F(l.color.b) + ")" : "").Append('\n');
            UISprite s = g.GetComponent<UISprite>();
            if (s != null && s.enabled && !string.IsNullOrEmpty(s.spriteName))
                sb.Append("  sprite ").Append(ShortName(g)).Append(": ").Append(s.spriteName).Append('\n');
        }
        foreach (GuiElement e in Engine.Gui)
            sb.Append("  gui ").Append(e.Kind).Append(": ").Append(e.Text).Append('\n');
        Camera cam = Camera.main;
        if (cam != null)
            sb.Append("camera: ").Append(cam.name).Append(" at ").Append(V(cam.transform.position))
              .Append(cam.orthographic ? " ortho size " + F(cam.orthographicSize) : " fov " + F(cam.fieldOfView)).Append('\n');
        else sb.Append("camera: none\n");
        foreach (GameObject g in all)
            foreach (AudioSource a in g.GetComponents<AudioSource>())
            {
                if (!a.enabled) continue;
                // The music source is told apart by comparing with the SoundManager's music
                // source; with no SoundManager every playing source is listed as an effect.
                bool music = SoundManager.instance != null && a == SoundManager.instance.AudioSourceMusic;
                if (a.isPlaying)
                    sb.Append(music ? "music: " : "effect: ").Append(a.clip.name).Append(a.loop ? " (loop)" : "").Append('\n');
                // A one-shot is listed while its start is within its clip length, but for at least
                // half a second: a 0.2 s clip stays listed for 0.5 s, a 3 s clip for 3 s.
                AudioClip shot = a.lastOneShot;
                if (shot != null && Time.realtimeSinceStartup - a.lastOneShotTime < Math.Max(shot.length, 0.5f))
                    sb.Append("effect: ").Append(shot.name).Append('\n');
            }
        // Only the trailing newline of the last line is removed.
        return sb.ToString().TrimEnd('\n');
    }

    // ---------------------------------------------------------------- call

    static string Call(string method, string arg)
    {
        // First looks for an NGUI button whose onClick list names the method, since pressing it is
        // what a player would do.
        UIButton button = null;
        foreach (GameObject g in Engine.AllGameObjects())
        {
            if (g == null) continue;
            UIButton b = g.GetComponent<UIButton>();
            if (b == null || b.onClick == null || !b.onClick.Any(d => d != null && d.methodName == method)) continue;
            // A later match replaces the current one only when none is chosen yet or the new one
            // is active and the current one is not; among active buttons the first found stays.
            if (button == null || (g.activeInHierarchy && !button.gameObject.activeInHierarchy)) button = b;
        }
        if (button != null && button.gameObject.activeInHierarchy)
        {
            string path = Path(button.gameObject);
            // A disabled button is reported and not pressed.
            if (!button.isEnabled) return "button " + path + " is disabled (" + method + ")";
            // EventDelegate.Execute runs the button's whole onClick list, so any other delegates
            // on that button run as well.
            EventDelegate.Execute(button.onClick);
            Engine.Frame();
            return "pressed " + path + " (" + method + ")";
        }
        // An inactive matching button ends the search here: the method is then not called directly
        // on any behaviour.
        if (button != null) return "button for " + method + " is not active: " + Path(button.gameObject);
        // Fallback: the first public instance method of that name on any active behaviour whose
        // parameters fit, meaning none when there is no argument, or exactly one that TryConvert
        // can fill.
        foreach (GameObject g in Engine.AllGameObjects())
        {
            if (g == null || !g.activeInHierarchy) continue;
            foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (m.Name != method) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args;
                    if (arg == null && ps.Length == 0) args = new object[0];
                    else if (arg != null && ps.Length == 1 && TryConvert(arg, ps[0].ParameterType, out object v)) args = new[] { v };
                    else continue;
                    // The reply is built before the call, while g and its parents still have the
                    // names it reads.
                    string done = "called " + mb.GetType().Name + "." + method + (arg != null ? "(" + arg + ")" : "()") + " on " + Path(g);
                    // An exception from the method reaches Run wrapped, and Run unwraps it.
                    m.Invoke(mb, args);
                    Engine.Frame();
                    return done;
                }
            }
        }
        return "no button or active behaviour with method " + method;
    }

    /// <summary>
    /// Converts a typed argument for string, int, float, bool and GameObject parameters, the last
    /// looked up by name; any other type, or an unparsable value, fails so that overload is
    /// skipped.
    /// </summary>
    static bool TryConvert(string s, Type t, out object v)
    {
        v = null;
        if (t == typeof(string)) { v = s; return true; }
        if (t == typeof(int) && int.TryParse(s, NumberStyles.Integer, Inv, out int i)) { v = i; return true; }
        if (t == typeof(float) && TryFloat(s, out float f)) { v = f; return true; }
        if (t == typeof(bool) && bool.TryParse(s, out bool b)) { v = b; return true; }
        if (t == typeof(GameObject)) { v = Engine.Find(s); return v != null; }
        return false;
    }

    // ---------------------------------------------------------------- gestures

    static FingerGestures.Finger finger = new FingerGestures.Finger();

    /// <summary>
    /// With no main camera, or for a camera's own object, the point is the screen centre; otherwise
    /// the object's world position is projected by the main camera and its depth dropped.
    /// </summary>
    static Vector2 ScreenPoint(GameObject go)
    {
        Camera cam = Camera.main;
        if (cam == null || go.GetComponent<Camera>() != null) return new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector3 p = cam.WorldToScreenPoint(go.transform.position);
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// The one shared finger is reset and published as FingerGestures.Touches, so code reading the
    /// current touches sees the simulated finger; each gesture empties the list again when done.
    /// </summary>
    static FingerGestures.FingerList Fingers(Vector2 pos, Vector2 prev)
    {
        finger.Index = 0;
        finger.PreviousPosition = prev;
        finger.Position = pos;
        FingerGestures.FingerList list = new FingerGestures.FingerList { finger };
        FingerGestures.Touches = list;
        return list;
    }

    /// <summary>Sends a recognizer message to the selection and, as the recognizers on the camera
    /// do, to the main camera's object (the global listener).</summary>
    static void Send(GameObject target, string message, object gesture)
    {
        // DontRequireReceiver lets objects without a handler ignore the message without an error.
        if (target != null && target) target.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
        Camera cam = Camera.main;
        // The camera is skipped when it is the target itself, so it does not get the same message
        // twice.
        if (cam != null && cam.gameObject != target) cam.gameObject.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The object is returned even when inactive, with error set; callers stop on any error and use
    /// the object only when error is null.
    /// </summary>
    static GameObject Target(string name, out string error)
    {
        GameObject go = Engine.Find(name);
        error = null;
        if (go == null) error = "no object " + name;
        else if (!go.activeInHierarchy) error = "object " + name + " is not active";
        return go;
    }

    static string Tap(string name, bool twice)
    {
        GameObject go = Target(name, out string err);
        if (err != null) return err;
        string path = Path(go);
        Vector2 p = ScreenPoint(go);
        // The tap arrives already recognized, with Taps 2 for a double tap.
        TapGesture g = new TapGesture { Position = p, StartPosition = p, Selection = go, Fingers = Fingers(p, p),
                                        State = GestureRecognitionState.Recognized, Taps = twice ? 2 : 1 };
        // The hovered object is set only for objects on the UI layer and cleared otherwise.
        UICamera.hoveredObject = go.layer == Scene3Game.UILayer ? go : null;
        Send(go, twice ? "OnDoubleTap" : "OnTap", g);
        if (!twice)
        {
            // NGUI: a click on a widget reaches its OnClick receivers (UIButton runs its onClick list).
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        Engine.Frame();
        // Emptying Touches after the frame lifts the simulated finger.
        FingerGestures.Touches = new FingerGestures.FingerList();
        return (twice ? "double tapped " : "tapped ") + path;
    }

    /// <summary>
    /// Number of update steps for twist and pinch, and the least number of frames for a drag.
    /// </summary>
    const int Steps = 10;

    static string Drag(string name, float x, float y)
    {
        GameObject go = Target(name, out string err);
        if (err != null) return err;
        string path = Path(go);
        Camera cam = Camera.main;
        if (cam == null) return "no main camera";
        Vector2 start = ScreenPoint(go);
        // The end point is projected at the object's own depth so it lands where the object would
        // be moved; a camera object uses depth 0.
        float depth = go.GetComponent<Camera>() != null ? 0f : go.transform.position.z;
        Vector3 e3 = cam.WorldToScreenPoint(new Vector3(x, y, depth));
        Vector2 end = new Vector2(e3.x, e3.y);
        DragGesture g = new DragGesture { Selection = go, StartPosition = start, Position = start, Fingers = Fingers(start, start),
                                          Phase = ContinuousGesturePhase.Started };
        Send(go, "OnDrag", g);
        Engine.Frame();
        // A finger moves one frame at a time (about 6 pixels a frame), slows down as it reaches the
        // point and stays there: the recognizer then sends one more update with no move, and the
        // release carries that last (zero) move.
        int frames = Math.Max(Steps, (int)((end - start).magnitude / 6f));
        Vector2 prev = start;
        // NGUI: a widget (UI layer 8) also gets UICamera's OnDrag with each move, in its own units.
        Vector2 uiFrom = go.transform.position, uiPrev = uiFrom;
        // The loop runs frames + 1 times; on the last pass i is clamped to frames, so t stays 1
        // and the move is zero.
        for (int i = 1; i <= frames + 1; i++)
        {
            // Ease-out cubic, t = 1 - (1 - i/frames)^3: with 10 frames, i = 5 gives 0.875, so the
            // steps shrink as the finger nears the end.
            float t = 1f - (float)Math.Pow(1f - Math.Min(i, frames) / (float)frames, 3);
            Vector2 pos = Vector2.Lerp(start, end, t);
            // The UI path interpolates in world units from the object's position to (x, y) with
            // the same t, and each message carries only that step's difference.
            Vector2 uiPos = Vector2.Lerp(uiFrom, new Vector2(x, y), t);
            if (go.layer == Scene3Game.UILayer) go.SendMessage("OnDrag", uiPos - uiPrev, SendMessageOptions.DontRequireReceiver);
            uiPrev = uiPos;
            g.Fingers = Fingers(pos, prev);
            g.Position = pos;
            g.DeltaMove = pos - prev;
            g.TotalMove = pos - start;
            g.Phase = ContinuousGesturePhase.Updated;
            Send(go, "OnDrag", g);
            Engine.Frame();
            prev = pos;
        }
        // The Ended message keeps the last update's values, so its DeltaMove is the zero move of
        // the extra pass.
        g.Phase = ContinuousGesturePhase.Ended;
        Send(go, "OnDrag", g);
        Engine.Frame();
        FingerGestures.Touches = new FingerGestures.FingerList();
        return "dragged " + path + " to (" + F(x) + ", " + F(y) + ")";
    }

    static string Twist(string name, float deg)
    {
        GameObject go = Target(name, out string err);
        if (err != null) return err;
        string path = Path(go);
        Vector2 p = ScreenPoint(go);
        TwistGesture g = new TwistGesture { Selection = go, Position = p, StartPosition = p, Fingers = Fingers(p, p),
                                            Phase = ContinuousGesturePhase.Started };
        Send(go, "OnTwist", g);
        Engine.Frame();
        for (int i = 1; i <= Steps; i++)
        {
            // Each update turns by an equal share: 90 degrees gives a delta of 9 and totals 9, 18,
            // up to 90.
            g.DeltaRotation = deg / Steps;
            g.TotalRotation = deg * i / Steps;
            g.Phase = ContinuousGesturePhase.Updated;
            Send(go, "OnTwist", g);
            Engine.Frame();
        }
        // The end carries no further turn but keeps the full total.
        g.DeltaRotation = 0;
        g.Phase = ContinuousGesturePhase.Ended;
        Send(go, "OnTwist", g);
        Engine.Frame();
        FingerGestures.Touches = new FingerGestures.FingerList();
        return "twisted " + path + " by " + F(deg);
    }

    /// <summary>Pinch by cm (positive spreads the fingers) to every active object that takes OnPinch.</summary>
    static string Pinch(float cm)
    {
        float pixels = cm / 1f.Centimeters();
        // Receivers are active objects with any behaviour declaring OnPinch, public or not; they
        // get the message directly, as the pinch has no selection.
        List<GameObject> receivers = Engine.AllGameObjects().Where(go => go != null && go.activeInHierarchy &&
            go.GetComponents<MonoBehaviour>().Any(mb => mb != null && mb.GetType().GetMethod("OnPinch",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) != null)).ToList();
        Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // The fingers start 200 apart and Gap grows by each delta, e.g. 20 in total over 10 steps
        // gives 202, 204, up to 220.
        PinchGesture g = new PinchGesture { Position = c, StartPosition = c, Gap = 200, Fingers = Fingers(c, c), Phase = ContinuousGesturePhase.Started };
        foreach (GameObject r in receivers) r.SendMessage("OnPinch", g, SendMessageOptions.DontRequireReceiver);
        Engine.Frame();
        for (int i = 1; i <= Steps; i++)
        {
            g.Delta = pixels / Steps;
            g.Gap += g.Delta;
            g.Phase = ContinuousGesturePhase.Updated;
            // Objects destroyed during an earlier step are skipped.
            foreach (GameObject r in receivers) if (r) r.SendMessage("OnPinch", g, SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
        }
        g.Delta = 0;
        g.Phase = ContinuousGesturePhase.Ended;
        foreach (GameObject r in receivers) if (r) r.SendMessage("OnPinch", g, SendMessageOptions.DontRequireReceiver);
        Engine.Frame();
        FingerGestures.Touches = new FingerGestures.FingerList();
        return "pinched " + F(cm) + " cm (" + receivers.Count + " receiver" + (receivers.Count == 1 ? "" : "s") + ")";
    }

    // ---------------------------------------------------------------- find

    static string FindInfo(string name)
    {
        // Unlike the gesture commands this also reports inactive objects.
        GameObject go = Engine.Find(name);
        if (go == null) return "no object " + name;
        Transform t = go.transform;
        return Path(go) + "\n  activeSelf " + go.activeSelf + ", activeInHierarchy " + go.activeInHierarchy +
               ", tag " + go.tag + ", layer " + go.layer +
               "\n  position " + V(t.position) + ", rotation " + V(t.eulerAngles) + ", scale " + V(t.localScale) +
               "\n  components: " + string.Join(", ", go.GetComponents<Component>().Where(c => c != null).Select(c => c.GetType().Name)) +
               "\n  children: " + t.childCount;
    }

    // ---------------------------------------------------------------- formatting

    static string ShortName(GameObject go)
    {
        // Generic child names Label and Icon get their parent's name in front, such as
        // "BtnPlay/Label", so Show's lines tell them apart.
        Transform p = go.transform.parent;
        return (go.name == "Label" || go.name == "Icon") && p != null ? p.name + "/" + go.name : go.name;
    }

    /// <summary>
    /// Walks up to the root and joins the names, giving paths like "Root/Panel/Button".
    /// </summary>
    public static string Path(GameObject go)
    {
        string p = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
        return p;
    }

    static bool TryFloat(string s, out float f) { return float.TryParse(s, NumberStyles.Float, Inv, out f); }
    /// <summary>
    /// At most two decimals with trailing zeros dropped: 1.5 gives "1.5", 2 gives "2", 0.333 gives
    /// "0.33".
    /// </summary>
    static string F(float f) { return f.ToString("0.##", Inv); }
    static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
}
