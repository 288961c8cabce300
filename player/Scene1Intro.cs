// Scene "1intro", the start screen: the manager (PuzzleManagerStartScreen + PuzzleGenerateIntro +
// ManagerEffects, tagged "manager") with its menus (play, options, credits, thank-you dialog), the demo
// puzzle holder (DemoMotion), the newsletter form (MailChimpUI), the background (planets, ships, light,
// sky camera) and the helpers KillApp and ProfileScript.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the start screen in code: background and cameras, then the inactive manager, the panels
/// whose buttons call manager methods by name, the manager's fields, and last the activation of the
/// manager.
/// </summary>
public static class Scene1Intro
{
    public static void Build()
    {
        // Each scene builder in this program begins with this call.
        SceneKit.Persistent();

        // cameras: the main one looks at the demo puzzles; the ship camera renders layer 10 (ships)
        Camera cam = SceneKit.MainCamera("Main Camera", null);
        cam.transform.position = new Vector3(0, 0, -10);
        // Orthographic size 7 matches the generator's orthoGraphicSize set further down.
        cam.orthographic = true;
        cam.orthographicSize = 7;
        GameObject shipCamGo = SceneKit.Make("ShipCamera", null, typeof(Camera));
        shipCamGo.layer = 10;
        shipCamGo.transform.position = new Vector3(0, 0, -10);
        // The ship camera is handed to the manager below both as a Camera and as its object.
        Camera shipCam = shipCamGo.GetComponent<Camera>();
        shipCam.fieldOfView = 60;
        SceneKit.Make("SkyCamera", null, typeof(Camera), typeof(RotateSkyCamera));

        // background
        GameObject light = SceneKit.Make("Light", null, typeof(Light), typeof(MovingLight));
        // A point light, moved by MovingLight.
        light.GetComponent<Light>().type = LightType.Point;
        GameObject planetGreen = SceneKit.Make("PlanetGreen", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(RotateOnDrag));
        planetGreen.transform.position = new Vector3(7.5f, 8.5f, 20);
        Rigidbody spin = planetGreen.AddComponent<Rigidbody>(); // RotateOnDrag turns a body by torque
        // Without gravity the body only turns, and angular drag 0.5 lets a spin slow down on its
        // own.
        spin.useGravity = false;
        spin.angularDrag = 0.5f;
        GameObject planetYellow = SceneKit.Make("PlanetYellow", null, typeof(MeshRenderer), typeof(BoxCollider));
        planetYellow.transform.position = new Vector3(-5.8f, -1.5f, 20);
        // Three ship prefabs for MovingShips, an object on layer 10 like the ship camera.
        GameObject[] shipPrefabs = { SceneKit.MeshPrefab("Cruiser"), SceneKit.MeshPrefab("Fighter"), SceneKit.MeshPrefab("Freighter") };
        GameObject ships = SceneKit.Make("MovingShips", null, typeof(MovingShip));
        ships.layer = 10;
        ships.GetComponent<MovingShip>().spaceshipPrefabs = shipPrefabs;
        GameObject orbit = SceneKit.Make("Orbit", null);
        orbit.transform.position = new Vector3(0, 0, 40);
        // OrbitShip sits 10 units out from the Orbit object, which is at z 40; SimpleOrbit is
        // added to the centre object afterwards.
        SceneKit.Make("OrbitShip", orbit.transform, typeof(MeshRenderer)).transform.localPosition = new Vector3(10, 0, 0);
        orbit.AddComponent<SimpleOrbit>();
        SceneKit.Make("Profiler", null, typeof(ProfileScript));
        SceneKit.Make("KillApp", null, typeof(KillApp));
        // The demo holder's DemoMotion is handed to the generator as demomotion.
        DemoMotion demo = SceneKit.Make("DemoPuzzle", null, typeof(DemoMotion)).GetComponent<DemoMotion>();

        // UI
        Transform ui;
        // UIRoot returns the UI camera and gives the root transform through ui; all panels are
        // made under that root.
        Camera uiCam = SceneKit.UIRoot(out ui);
        GameObject lettersPanel = SceneKit.Panel("LettersPanel", ui);

        // the manager: made inactive so PuzzleGenerate's Awake finds its fields set
        GameObject managerGo = SceneKit.Inactive("Manager", null);
        // The tag is set while the object is still inactive, before any of its components run.
        managerGo.tag = "manager";
        PuzzleManagerStartScreen m = managerGo.AddComponent<PuzzleManagerStartScreen>();
        PuzzleGenerateIntro gen = managerGo.AddComponent<PuzzleGenerateIntro>();
        managerGo.AddComponent<ManagerEffects>();

        GameObject panelPlay = SceneKit.Panel("PanelPlay", ui);
        // The last argument names the manager method the button runs; that name is also what the
        // call command matches.
        SceneKit.Button("BtnPlay", panelPlay.transform, "Play", m, "pickDifficulty");
        SceneKit.Button("BtnOptions", panelPlay.transform, "Options", m, "options");
        // Buttons kept in variables are the ones the manager receives as fields below.
        GameObject btnCredits = SceneKit.Button("BtnCredits", panelPlay.transform, "Credits", m, "credits");
        GameObject btnClose = SceneKit.Button("BtnClose", panelPlay.transform, "Quit", m, "Quit");
        SceneKit.Button("BtnFacebook", panelPlay.transform, "Facebook page", m, "facebook");
        GameObject btnConnect = SceneKit.Button("BtnConnect", panelPlay.transform, "Like us", m, "connect");
        GameObject btnLogout = SceneKit.Button("BtnFacebookLogout", panelPlay.transform, "Logout", m, "Logout");
        GameObject labelWelcome = SceneKit.Label("LabelWelcome", panelPlay.transform, "Welcome, space builder!").gameObject;
        GameObject playerTexture = SceneKit.Make("PlayerTexture", panelPlay.transform, typeof(UITexture));
        SceneKit.Label("LabelNew", panelPlay.transform, "NEW: word puzzles!").gameObject.AddComponent<Blink>();

        GameObject panelOptions = SceneKit.Panel("PanelOptions", ui);
        SceneKit.Label("LabelTitle", panelOptions.transform, "Options");
        // Both buttons of each on/off pair call the same method, switchAudio or switchFX, and the
        // manager gets all four buttons.
        GameObject audioOn = SceneKit.Button("BtnAudioOn", panelOptions.transform, "Music: on", m, "switchAudio");
        GameObject audioOff = SceneKit.Button("BtnAudioOff", panelOptions.transform, "Music: off", m, "switchAudio");
        GameObject effectOn = SceneKit.Button("BtnEffectOn", panelOptions.transform, "Effects: on", m, "switchFX");
        GameObject effectOff = SceneKit.Button("BtnEffectOff", panelOptions.transform, "Effects: off", m, "switchFX");
        SceneKit.Button("BtnResetAll", panelOptions.transform, "Reset all progress", m, "resetAllConfirm");
        SceneKit.Button("BtnRestore", panelOptions.transform, "Restore purchases", m, "restoreIAP");
        SceneKit.Button("BtnBack", panelOptions.transform, "Back", m, "backOptions");

        GameObject panelCredits = SceneKit.Panel("PanelCredits", ui);
        SceneKit.Label("LabelTitle", panelCredits.transform, "Credits");
        SceneKit.Label("LabelCredits", panelCredits.transform, "Game design and code: Evteto\nMusic and sounds: Evteto");
        GameObject logo = SceneKit.Make("Logo", panelCredits.transform, typeof(MeshRenderer), typeof(AnimatedAlpha), typeof(AnimateMeshAlpha));
        AnimateMeshAlpha fade = logo.GetComponent<AnimateMeshAlpha>();
        // The logo's fade is driven by AnimatedAlpha, targets only its own renderer and starts
        // with an empty material list.
        fade.controlledByAnimatedAlpha = true;
        fade.targets = new List<Renderer> { logo.GetComponent<MeshRenderer>() };
        fade.meshMaterials = new List<Material>();
        logo.GetComponent<MeshRenderer>().sharedMaterial = SceneKit.Mat("logo");
        SceneKit.Button("BtnBack", panelCredits.transform, "Back", m, "backCredits");

        // The thank-you dialog is its own panel; its OK button runs
        // quitModalWindowThankYouPurchase.
        GameObject thanks = SceneKit.Panel("ModalWindowThanksForPurchase", ui);
        SceneKit.Label("LabelThanks", thanks.transform, "Thank you for your purchase!");
        SceneKit.Button("BtnOK", thanks.transform, "OK", m, "quitModalWindowThankYouPurchase");

        // The newsletter form is a root object, outside the UI root, and is drawn from the start.
        MailChimpUI mail = SceneKit.Make("MailChimp", null, typeof(MailChimpUI)).GetComponent<MailChimpUI>();
        mail.apiKey = "00000000000000000000000000000000-us1";
        mail.listId = "newsletter";
        mail.dataCenter = "us1";
        mail.groupingsName = "Players";
        mail.groupValue = "Desktop";
        mail.loadLevelOnSuccess = string.Empty;
        mail.isDrawn = true;

        // manager fields
        m.panelPlay = panelPlay;
        m.btnClose = btnClose;
        m.btnCredits = btnCredits;
        m.btnAudioOn = audioOn;
        m.btnAudioOff = audioOff;
        m.btnEffectOn = effectOn;
        m.btnEffectOff = effectOff;
        m.panelOptions = panelOptions;
        m.panelCredits = panelCredits;
        m.modalWindowThanksForPurchase = thanks;
        m.btnFacebookLogout = btnLogout;
        m.btnConnect = btnConnect;
        m.playerTexture = playerTexture;
        m.labelWelcome = labelWelcome;
        // The intro music clip is looked up by name.
        m.introMusic = SceneKit.Clip("introMusic");
        m.spaceshipCamera = shipCam;
        m.shipCamera = shipCamGo;
        m.puzzGenerator = gen;
        m.planetGreen = planetGreen.transform;
        m.planetYellow = planetYellow.transform;
        // Both planets go into the manager's list of objects with a shader.
        m.objectsWithShader = new List<GameObject> { planetGreen, planetYellow };
        m.spaceshipPrefab = SceneKit.MeshPrefab("Spaceship");
        m.whiteSmokePrefab = SceneKit.Prefab("WhiteSmoke", typeof(ParticleSystem));
        m.particleFadePuzzleAppear = SceneKit.Prefab("ParticleFadePuzzleAppear", typeof(ParticleSystem));

        // The letters panel and UI camera are passed to the generator here.
        SceneKit.SetGeneratorFields(gen, lettersPanel.GetComponent<UIPanel>(), uiCam, false);
        gen.orthoGraphicSize = 7;
        gen.prefabHitElectricAir = SceneKit.Prefab("HitElectricAir", typeof(ParticleSystem));
        // The generator gets the demo holder's DemoMotion.
        gen.demomotion = demo;

        // Placeholders are filled while the manager is still inactive, so SetActive(true) starts
        // its components with every field set.
        SceneKit.FillPlaceholders(managerGo);
        managerGo.SetActive(true);
    }
}
