// Scene 0, the splash: the Splash script (it loads build index 1 on its first Start) and a main camera.
using UnityEngine;

public static class Scene0Splash
{
    public static void Build()
    {
        SceneKit.Persistent();
        Camera cam = SceneKit.MainCamera("Main Camera", null);
        cam.transform.position = new Vector3(0, 0, -10);
        SceneKit.Make("Splash", null, typeof(Splash));
    }
}
