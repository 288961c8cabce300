// Stand-in for NGUI's UIButton, EventDelegate and UICamera: click handlers kept as EventDelegate lists and run on OnClick.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
        if (call != null) { target = call.Target as MonoBehaviour; methodName = call.Method.Name; }
    }

    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    // Calls the callback, or the target's parameterless method of that name (public or not, inherited too).
    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(methodName, flags, null, System.Type.EmptyTypes, null);
            if (m != null) { m.Invoke(target, null); return true; }
        }
        return false;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
    }

    /// <summary>
    /// This Add appends even a callback already in the list; NGUI's Add hands back the existing
    /// entry instead.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    bool mEnabled = true;

    /// <summary>
    /// isEnabled here keeps its own flag; NGUI's UIButton reads and sets the enabled state of its
    /// collider instead.
    /// </summary>
    public bool isEnabled { get { return enabled && mEnabled; } set { mEnabled = value; } }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
}
