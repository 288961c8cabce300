// Helpers the scene builders share: what the Unity editor gives a scene file (objects with components,
// prefab assets, NGUI labels, the main camera) and blank placeholders for the art and sounds that are not here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
    /// <summary>A new active GameObject under parent (null = root) at the parent's origin
    /// (local position 0, no rotation, scale 1), with these components added in order.</summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = parent.gameObject.layer;
        }
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>Same, but the root is made a prefab asset first (inactive for everything until instantiated).</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        Engine.MakePrefab(go);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>An NGUI label object (UILabel) under parent with that text.</summary>
    public static UILabel Label(string name, Transform parent, string text)
    {
        UILabel label = (UILabel)Make(name, parent, typeof(UILabel)).GetComponent(typeof(UILabel));
        label.text = text;
        return label;
    }

    /// <summary>A main camera object tagged "MainCamera" with a Camera.</summary>
    public static Camera MainCamera(string name, Transform parent)
    {
        GameObject go = Make(name, parent, typeof(Camera));
        go.tag = "MainCamera";
        return (Camera)go.GetComponent(typeof(Camera));
    }

    /// <summary>Fills every null public field of type Material, Texture, Texture2D or AudioClip (and
    /// null or empty arrays of those, arrayLength entries) on every behaviour under root, inactive
    /// ones included, with blank placeholders named after the field. GameObject fields are left alone.</summary>
    public static void FillPlaceholders(GameObject root, int arrayLength = 12)
    {
        foreach (MonoBehaviour mb in root.GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type ft = f.FieldType;
                if (IsAsset(ft))
                {
                    if ((UnityEngine.Object)f.GetValue(mb) == null)
                        f.SetValue(mb, Blank(ft, f.Name));
                }
                else if (ft.IsArray && IsAsset(ft.GetElementType()))
                {
                    Array a = (Array)f.GetValue(mb);
                    if (a != null && a.Length > 0) continue;
                    a = Array.CreateInstance(ft.GetElementType(), arrayLength);
                    for (int i = 0; i < arrayLength; i++)
                        a.SetValue(Blank(ft.GetElementType(), f.Name + "[" + i + "]"), i);
                    f.SetValue(mb, a);
                }
            }
        }
        foreach (Transform child in root.transform)
            FillPlaceholders(child.gameObject, arrayLength);
    }

    static bool IsAsset(Type t)
    {
        return t == typeof(Material) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip);
    }

    static UnityEngine.Object Blank(Type t, string name)
    {
        if (t == typeof(Material)) return Mat(name);
        if (t == typeof(AudioClip)) return Clip(name);
        Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        tex.name = name;
        return tex;
    }

    /// <summary>A blank placeholder material.</summary>
    public static Material Mat(string name)
    {
        Material m = new Material();
        m.name = name;
        return m;
    }

    /// <summary>A blank placeholder sound (one second long, so a one-shot shows as playing for a second).</summary>
    public static AudioClip Clip(string name)
    {
        return new AudioClip(name, 1f);
    }

    // ---- small helpers for the builders of this folder ----

    /// <summary>The component T of go (AddComponent'ed by Make).</summary>
    public static T Get<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>();
    }

    /// <summary>A new root or child object made inactive before any component is added, for scripts
    /// whose Awake reads inspector fields: add components, set fields, then SetActive(true).</summary>
    public static GameObject Inactive(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>An NGUI button: UIButton + UISprite, a UILabel child with the text, and an onClick
    /// EventDelegate to target.method (when target is given).</summary>
    public static GameObject Button(string name, Transform parent, string text, MonoBehaviour target, string method)
    {
        GameObject go = Make(name, parent, typeof(UISprite), typeof(UIButton), typeof(BoxCollider));
        go.GetComponent<UISprite>().spriteName = "button";
        if (text != null) Label("Label", go.transform, text);
        if (target != null) Wire(go.GetComponent<UIButton>(), target, method);
        return go;
    }

    /// <summary>Adds an EventDelegate to target.method to the button's onClick, as the inspector does.</summary>
    public static void Wire(UIButton button, MonoBehaviour target, string method)
    {
        button.onClick.Add(new EventDelegate(target, method));
    }

    /// <summary>A plain object with a UIPanel (a menu panel).</summary>
    public static GameObject Panel(string name, Transform parent)
    {
        return Make(name, parent, typeof(UIPanel));
    }

    /// <summary>A sprite object (UISprite with that sprite name).</summary>
    public static UISprite Sprite(string name, Transform parent, string spriteName)
    {
        UISprite s = Make(name, parent, typeof(UISprite)).GetComponent<UISprite>();
        s.spriteName = spriteName;
        return s;
    }

    /// <summary>A prefab with a unit mesh (MeshRenderer) and optional extra components.</summary>
    public static GameObject MeshPrefab(string name, params Type[] components)
    {
        GameObject go = Prefab(name, typeof(MeshRenderer));
        go.GetComponent<MeshRenderer>().material = Mat(name);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>A UI root with an orthographic NGUI camera (not the main camera); UI objects go on layer 8.</summary>
    public static Camera UIRoot(out Transform root)
    {
        GameObject r = new GameObject("UI Root");
        r.layer = Scene3Game.UILayer;
        root = r.transform;
        GameObject camGo = Make("Camera", root, typeof(Camera), typeof(UICamera));
        Camera cam = camGo.GetComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 1;
        return cam;
    }

    /// <summary>The PuzzleGenerate inspector fields every generator of the game shares: tile and
    /// frame prefabs, glow, materials per colour (8 per skin), walls, letters.</summary>
    public static void SetGeneratorFields(PuzzleGenerate g, UIPanel lettersPanel, Camera uiCamera, bool withWalls)
    {
        g.framecubePrefab = MeshPrefab("framecube");
        g.shapecubePrefab = MeshPrefab("shapecube", typeof(BoxCollider), typeof(TileShadowSim));
        g.glowPrefab = MeshPrefab("glow");
        g.hitWhitePrefab = MeshPrefab("hitWhite");
        g.materials1 = Mats("skin1_color", 8);
        g.materials3 = Mats("skin3_color", 8);
        g.materials4 = Mats("skin4_color", 8);
        g.materials5 = Mats("skin5_color", 8);
        g.invisibleMaterial = Mat("invisible");
        g.tileLeftMaterial = Mat("tileLeft");
        g.tileTopMaterial = Mat("tileTop");
        g.tileRightMaterial = Mat("tileRight");
        g.tileBottomMaterial = Mat("tileBottom");
        g.bouncymaterial = new PhysicMaterial("bouncy");
        g.lettersPanel = lettersPanel;
        g.uiCamera = uiCamera;
        GameObject letter = Prefab("letter", typeof(UILabel), typeof(UIFollowTarget));
        letter.layer = Scene3Game.UILayer;
        g.letterPrefab = letter;
        g.shapes = new List<GameObject>();
        g.statics = new List<GameObject>();
        if (withWalls)
        {
            g.wallLeft = Make("wallLeft", null, typeof(BoxCollider));
            g.wallRight = Make("wallRight", null, typeof(BoxCollider));
            g.wallTop = Make("wallTop", null, typeof(BoxCollider));
            g.wallBottom = Make("wallBottom", null, typeof(BoxCollider));
        }
    }

    public static Material[] Mats(string prefix, int n)
    {
        Material[] m = new Material[n];
        for (int i = 0; i < n; i++) m[i] = Mat(prefix + i);
        return m;
    }

    /// <summary>The persistent singletons of the game, made once (their Awake keeps the first copy).</summary>
    public static void Persistent()
    {
        if (SoundManager.instance == null)
            Make("SoundManager", null, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(SoundManager));
        if (Engine.Find("MonetizationManager") == null)
            Make("MonetizationManager", null, typeof(MonetizationManager));
    }
}
