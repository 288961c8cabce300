// Driver of the Unity engine stand-in (not a Unity API): what the Unity player does around the scripts - scenes,
// the frame loop, object life cycle, keys and IMGUI input. Used by player/ and tests/ only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GuiElement
    {
        public string Kind;   // "Label", "Box", "TextField", "Button"
        public string Text;
        public override string ToString() => Kind + ": " + Text;
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static List<string> Log = new List<string>();
        public static List<GuiElement> Gui = new List<GuiElement>();

        public static string CurrentScene { get; private set; }
        public static int CurrentSceneIndex { get; private set; } = -1;
        public static bool QuitRequested { get; private set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int suspend;   // > 0: Awake/OnEnable/OnDisable wait (scene being built, object being cloned)
        internal static int pendingLevelIndex = -1;
        internal static string pendingLevelName;
        internal static string lastGuiLabel;
        internal static readonly HashSet<string> guiClicks = new HashSet<string>();
        internal static readonly Dictionary<string, string> guiTyped = new Dictionary<string, string>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();

        // ---- driver API ----

        // Destroys every object (persistent ones and prefabs too) without messages; time back to 0; scenes
        // unregistered; inputs, GUI and log cleared; PlayerPrefs forgotten in memory (read again from the file).
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            pendingDestroy.Clear();
            Camera.cameras.Clear();
            Physics.Reset();
            Scheduler.Clear();
            Time.Reset();
            Input.Reset();
            Gui.Clear();
            guiClicks.Clear();
            guiTyped.Clear();
            lastGuiLabel = null;
            Log.Clear();
            scenes.Clear();
            CurrentScene = null;
            CurrentSceneIndex = -1;
            QuitRequested = false;
            pendingLevelIndex = -1;
            pendingLevelName = null;
            suspend = 0;
            PlayerPrefs.Unload();
            Resources.cache.Clear();
            RenderSettings.skybox = null;
        }

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        public static void LoadScene(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) throw new ArgumentException("No scene registered as '" + name + "'");
            LoadScene(index);
        }

        // Destroys every scene object not marked DontDestroyOnLoad (prefabs are assets and stay), then builds the
        // scene. Objects built get Awake/OnEnable once the build is over, and Start in the next frame; objects
        // Destroy()ed by those Awakes go at once.
        public static void LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("No scene registered at index " + index);
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.par == null && !go.dontDestroy && !go.isPrefab) DestroyNow(go);
            Compact();
            guiTyped.Clear();   // a new scene's fields start from their own text
            CurrentScene = scenes[index].name;
            CurrentSceneIndex = index;
            suspend++;
            try { scenes[index].build(); }
            finally { suspend--; }
            if (suspend > 0) return;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.par == null) RefreshTree(go);
            // What Awake destroyed (a duplicate singleton) goes before any Start, as in Unity.
            ProcessDestroys();
        }

        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            RunStarts();
            float fdt = Time.fixedDeltaTime;
            if (fdt > 0f)
                while (Time.fixedTimeD + fdt <= Time.timeD + 1e-9)
                {
                    Time.fixedTimeD += fdt;
                    Scheduler.fixedStep++;
                    Time.inFixed = true;
                    try
                    {
                        CallAll("FixedUpdate");
                        Physics.Step(fdt);
                        Scheduler.ResumeFixed();
                    }
                    finally { Time.inFixed = false; }
                }
            CallAll("Update");
            Scheduler.ResumeFrame();
            Scheduler.RunInvokes();
            CallAll("LateUpdate");
            Gui.Clear();
            lastGuiLabel = null;
            // OnGUI is called once per frame here; Unity calls it several times per frame, at
            // least once for layout and once for repaint, plus once for each input event.
            CallAll("OnGUI");
            guiClicks.Clear();
            Scheduler.ResumeEndOfFrame();
            ProcessDestroys();
            if (pendingLevelIndex >= 0 || pendingLevelName != null)
            {
                string label = pendingLevelName ?? pendingLevelIndex.ToString();
                int index = pendingLevelName != null ? scenes.FindIndex(s => s.name == pendingLevelName) : pendingLevelIndex;
                pendingLevelIndex = -1;
                pendingLevelName = null;
                if (index < 0 || index >= scenes.Count)
                    Debug.LogError("Level '" + label + "' couldn't be loaded because it has not been added to the build settings.");
                else LoadScene(index);
            }
            Input.EndFrame();
            Compact();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        // Live objects, inactive ones and prefabs too, in creation order.
        public static List<GameObject> AllGameObjects() => objects.FindAll(g => !g.destroyed);

        // Any live object by name or a/b/c path; active scene objects first, then inactive ones, then the latest prefab.
        public static GameObject Find(string nameOrPath) => FindObject(nameOrPath, false);

        public static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            Refresh(go);
        }
        public static bool IsPrefab(GameObject go) => go.IsAsset;

        public static void PressKey(KeyCode key) => Input.pending.Add(key);
        public static void TypeInto(string label, string text) => guiTyped[label] = text;
        public static void ClickGuiButton(string text) => guiClicks.Add(text);

        // ---- internals ----

        internal static void Write(string line)
        {
            Console.Out.WriteLine(line);
            Log.Add(line);
        }

        // Logged as Unity does, with the script frames of the stack trace (the engine's own reflection frames cut).
        internal static void LogException(Exception e)
        {
            var lines = new List<string> { "Error: " + e.GetType().Name + ": " + e.Message };
            foreach (string line in (e.StackTrace ?? "").Split('\n'))
            {
                if (line.Contains("System.Reflection.") || line.Contains("System.RuntimeMethodHandle") || line.Contains("InvokeStub_")) break;
                if (line.Trim().Length > 0) lines.Add(line.TrimEnd('\r'));
            }
            Write(string.Join(Environment.NewLine, lines));
        }

        internal static void GuiDraw(string kind, string text) => Gui.Add(new GuiElement { Kind = kind, Text = text });

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Messages.Call(mb, "OnApplicationQuit");
            PlayerPrefs.SaveIfLoaded();
        }

        internal static void Register(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb: behaviours.Add(mb); break;
                case Camera cam: Camera.cameras.Add(cam); break;
                case Collider col: Physics.colliders.Add(col); break;
                case Rigidbody rb: Physics.bodies.Add(rb); break;
            }
        }

        internal static GameObject FindObject(string nameOrPath, bool activeOnly)
        {
            bool absolute = nameOrPath.StartsWith("/");
            string[] parts = nameOrPath.TrimStart('/').Split(new[] { '/' }, 2);
            GameObject best = null;
            int bestRank = 3;
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.name != parts[0] || (absolute && go.transform.par != null)) continue;
                GameObject target = parts.Length == 1 ? go : go.transform.Find(parts[1])?.gameObject;
                if (target == null) continue;
                int rank = target.activeInHierarchy ? 0 : target.IsAsset ? 2 : 1;
                if (rank == 0) return target;
                if (!activeOnly && (rank < bestRank || rank == 2 && bestRank == 2)) { best = target; bestRank = rank; }   // latest prefab
            }
            return best;
        }

        // Brings the Awake/OnEnable/OnDisable state of the object's scripts (and its children's) up to date.
        internal static void Refresh(GameObject go)
        {
            if (suspend == 0) RefreshTree(go);
        }
        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (suspend == 0) UpdateState(mb);
        }
        static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) UpdateState(mb);
            foreach (Transform k in go.transform.kids.ToArray()) RefreshTree(k.gameObject);
        }
        static void UpdateState(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            bool on = active && mb.m_Enabled;
            if (on && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Messages.Call(mb, "OnEnable");
                if (!mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
            }
            else if (!on && mb.onEnabled)
            {
                mb.onEnabled = false;
                Messages.Call(mb, "OnDisable");
            }
            // Coroutines end when the object goes inactive (not when the script is disabled).
            if (!mb.destroyed && !mb.go.activeInHierarchy) Scheduler.StopAll(mb);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        // Update, LateUpdate... on started, enabled scripts of active objects, in the order they were added.
        static void CallAll(string message)
        {
            // Scripts are called in the order they were added; Unity's Script Execution Order
            // settings have no counterpart in this stub.
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.destroyed || !mb.started || !mb.m_Enabled) continue;
                Messages.Msg m = Messages.Simple(mb.GetType(), message);
                if (m != null && mb.go.activeInHierarchy) Messages.Invoke(mb, m, null);
            }
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
                if (go.transform.par != null) { go.transform.par.kids.Remove(go.transform); go.transform.par = null; }
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
                    }
                }
            }
            else if (obj is Component comp)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Messages.Call(mb, "OnDisable"); }
                    if (mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
                    Scheduler.StopAll(mb);
                }
                comp.go.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform k in go.transform.kids) Collect(k.gameObject, list);
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Camera.cameras.RemoveAll(c => c.destroyed);
            Physics.colliders.RemoveAll(c => c.destroyed);
            Physics.bodies.RemoveAll(b => b.destroyed);
            Scheduler.Compact();
        }
    }
}
