// Stand-in for the Unify-wiki Profile helper: named timers on the (simulated) real-time clock, printed by PrintResults.
using System.Collections.Generic;
using UnityEngine;

public static class Profile
{
    class Timer { public float started = -1f, total; public int count; }

    static readonly Dictionary<string, Timer> timers = new Dictionary<string, Timer>();
    static readonly List<string> order = new List<string>();

    public static void StartProfile(string tag)
    {
        if (!timers.TryGetValue(tag, out Timer t)) { timers[tag] = t = new Timer(); order.Add(tag); }
        t.started = Time.realtimeSinceStartup;
    }

    public static void EndProfile(string tag)
    {
        if (!timers.TryGetValue(tag, out Timer t) || t.started < 0f)
        {
            Debug.LogWarning("Profile: EndProfile(\"" + tag + "\") without StartProfile");
            return;
        }
        t.total += Time.realtimeSinceStartup - t.started;
        t.count++;
        t.started = -1f;
    }

    public static void PrintResults()
    {
        Debug.Log("Profile results:");
        foreach (string tag in order)
        {
            Timer t = timers[tag];
            float avg = t.count > 0 ? t.total / t.count : 0f;
            Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Profile {0}: {1} calls, total {2:0.000} s, average {3:0.000} s", tag, t.count, t.total, avg));
        }
    }
}
