// Scene "4system" (build index 4): a galaxy's planets. Builds what Unity's scene file held for
// PuzzleManagerSystem: the manager (with PuzzleGenerate for the big-ship intro and the BoxCollider
// that bounds the pan), the camera that pans and picks planets, the spline path, the planet and
// button prefabs, the big-ship intro objects, and the NGUI panels, labels and buttons.
using UnityEngine;

static class Scene4System
{
    public static void Build()
    {
        // ---- cameras ---------------------------------------------------------------------
        GameObject skyGo = SceneKit.Make("Sky Camera", null, typeof(Camera));
        Camera skyCamera = skyGo.GetComponent<Camera>();

        // position before TBPan is added (its Awake takes the camera position as the pan goal)
        Camera cam = SceneKit.MainCamera("Main Camera", null);
        cam.transform.position = new Vector3(0f, 0f, -50f);
        cam.orthographic = false;
        cam.fieldOfView = PuzzleManagerSystem.initFieldOfView;
        GameObject camGo = cam.gameObject;
        camGo.AddComponent<MoveSkyboxOnDrag>().skyCamera = skyCamera;
        camGo.AddComponent<TBPan>();
        SelectChildAfterDrag select = camGo.AddComponent<SelectChildAfterDrag>();

        SceneKit.Make("Directional Light", null, typeof(Light)).GetComponent<Light>().type = LightType.Directional;

        // ---- the manager (inactive until its fields are set: PuzzleGenerate.Awake generates) ----
        GameObject managerGo = SceneKit.Make("Manager", null);
        managerGo.SetActive(false);
        managerGo.tag = "manager";
        PuzzleManagerSystem manager = managerGo.AddComponent<PuzzleManagerSystem>();
        PuzzleGenerate generate = managerGo.AddComponent<PuzzleGenerate>();
        managerGo.AddComponent<BoxCollider>().isTrigger = true; // the pan area, sized by createSystem
        select.puzzleManager = manager;

        // ---- the path through the planets: SplineBend over its two marker children --------------
        GameObject pathSphere = SceneKit.Make("PathSphere", null);
        SceneKit.Make("Marker0", pathSphere.transform, typeof(SplineBendMarker));
        SceneKit.Make("Marker1", pathSphere.transform, typeof(SplineBendMarker)).transform.position = new Vector3(20f, 0f, 1f);
        SplineBend spline = pathSphere.AddComponent<SplineBend>();
        spline.RefreshMarkers();

        GameObject planetsParent = SceneKit.Make("Planets", null);

        // ---- big-ship intro (first visit): the ship, the asteroid it hits, the vortex ------------
        GameObject asteroid = SceneKit.Make("Asteroid", null, typeof(MeshRenderer));
        Scene3Game.SetMaterial(asteroid, "Asteroid");
        asteroid.transform.localScale = new Vector3(8f, 8f, 8f);
        GameObject spaceShip = SceneKit.Make("SpaceShip", null, typeof(MeshRenderer));
        Scene3Game.SetMaterial(spaceShip, "SpaceShip");
        spaceShip.transform.localScale = new Vector3(4f, 4f, 4f);
        GameObject vortex = SceneKit.Make("Vortex", null, typeof(ParticleSystem));
        asteroid.SetActive(false);
        spaceShip.SetActive(false);

        // a ship circling (SimpleOrbit: child 0 is the ship; it needs it in Awake)
        GameObject orbit = SceneKit.Make("Orbit", null);
        orbit.SetActive(false);
        orbit.transform.position = new Vector3(0f, 0f, 20f);
        GameObject orbitShip = SceneKit.Make("OrbitingShip", orbit.transform, typeof(MeshRenderer));
        Scene3Game.SetMaterial(orbitShip, "OrbitingShip");
        orbitShip.transform.localPosition = new Vector3(10f, 0f, 0f);
        orbit.AddComponent<SimpleOrbit>();
        orbit.SetActive(true);

        // ---- NGUI (inactive while built) ---------------------------------------------------
        GameObject uiRoot = SceneKit.Make("UI Root", null);
        uiRoot.SetActive(false);
        uiRoot.layer = Scene3Game.UILayer;
        Transform ui = uiRoot.transform;
        Camera uiCamera = SceneKit.Make("Camera", ui, typeof(Camera), typeof(UICamera)).GetComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 1f;

        // the system panel: rank, stars, power-up counts, back / shop buttons; planet buttons go here
        GameObject panelSystem = SceneKit.Panel("PanelSystem", ui);
        Transform ps = panelSystem.transform;
        UILabel labelRank = SceneKit.Label("LabelRank", ps, "");
        UILabel labelRank2 = SceneKit.Label("LabelRank2", ps, "");
        UISprite spriteRank = SceneKit.Sprite("SpriteRank", ps, "rank_01");
        UILabel labelUnlockedStars = SceneKit.Label("LabelUnlockedStars", ps, "");
        Scene3Game.Button("ButtonBackToUniverse", ps, manager, "backToUniverse", "Universe");
        Scene3Game.Button("ButtonShopItems", ps, manager, "shopItems", "Shop");
        Scene3Game.Button("ButtonCenter", ps, manager, "centerMe", "Current planet");
        GameObject panelBuyPowerUps = SceneKit.Make("PanelBuyPowerUps", ps);
        Transform pb = panelBuyPowerUps.transform;
        UILabel labelExplanationsPowerUps = SceneKit.Label("LabelExplanationsPowerUps", pb, "Magnets, plasma torches and spaceships help you finish a planet.");
        UILabel labelHints = SceneKit.Label("LabelHints", pb, "");
        UILabel labelStatics = SceneKit.Label("LabelStatics", pb, "");
        UILabel labelSpaceship = SceneKit.Label("LabelSpaceship", pb, "");
        SceneKit.Make("LevelList", ps, typeof(CenterOnCurrentLevel));

        // the shop
        GameObject panelShopItems = SceneKit.Panel("PanelShopItems", ui);
        Transform sh = panelShopItems.transform;
        SceneKit.Label("LabelShopTitle", sh, "Shop");
        GameObject buyButton = SceneKit.Make("BuyButton", sh);   // the buy buttons, hidden together in the demo
        Scene3Game.Button("ButtonBuySurvivalKit", buyButton.transform, manager, "buySurvivalKit", "Survival kit");
        Scene3Game.Button("ButtonBuyBuilderKit", buyButton.transform, manager, "buyBuilderKit", "Builder kit");
        Scene3Game.Button("ButtonBuyDeluxeKit", buyButton.transform, manager, "buyDeluxeKit", "Deluxe kit");
        Scene3Game.Button("ButtonWordActivator", buyButton.transform, manager, "IAPWordActivator", "Word galaxies");
        Scene3Game.Button("ButtonBackToSystem", sh, manager, "backToSystem", "Back");

        GameObject modalThanks = SceneKit.Panel("ModalWindowThanksForPurchase", ui);
        SceneKit.Label("LabelThanks", modalThanks.transform, "Thank you for your purchase!");
        Scene3Game.Button("ButtonThanksOK", modalThanks.transform, manager, "quitModalWindowThankYouPurchase", "OK");

        // ---- prefabs --------------------------------------------------------------------
        // a planet: its renderer takes the planet material; child 0 is the mesh the button follows
        GameObject prefabPlanet = SceneKit.Prefab("Planet", typeof(MeshRenderer), typeof(BoxCollider), typeof(TapSelect));
        Scene3Game.SetMaterial(prefabPlanet, "Planet");
        SceneKit.Make("Mesh", prefabPlanet.transform, typeof(MeshRenderer));
        Scene3Game.SetMaterial(prefabPlanet.transform.GetChild(0).gameObject, "PlanetMesh");

        // a planet's button: exactly one UILabel (on "Label", pulsing with TweenScale), star sprites, back
        GameObject prefabButtonPlanet = SceneKit.Prefab("ButtonPlanet", typeof(TapSelect), typeof(UIFollowTarget));
        prefabButtonPlanet.layer = Scene3Game.UILayer;
        SceneKit.Sprite("Back", prefabButtonPlanet.transform, "Back");
        for (int i = 1; i <= 3; i++)
            SceneKit.Sprite("Star" + i, prefabButtonPlanet.transform, "icon_star").transform.localPosition = new Vector3(-40f + 40f * (i - 1), -40f, 0f);
        UILabel planetLabel = SceneKit.Label("Label", prefabButtonPlanet.transform, "");
        Scene3Game.Tween<TweenScale>(planetLabel.gameObject, ts =>
        {
            ts.from = Vector3.one; ts.to = 1.2f * Vector3.one; ts.duration = 0.8f; ts.style = UITweener.Style.PingPong;
        });
        Scene3Game.SetLayer(prefabButtonPlanet, Scene3Game.UILayer);

        GameObject prefabPlayButton = SceneKit.Prefab("PlayButton", typeof(UISprite), typeof(UIFollowTarget));
        prefabPlayButton.layer = Scene3Game.UILayer;

        // ---- inspector fields -----------------------------------------------------------
        SceneKit.SetGeneratorFields(generate, null, uiCamera, false);

        manager.pathSphere = pathSphere;
        manager.planetsParent = planetsParent;
        manager.asteroid = asteroid;
        manager.spaceShip = spaceShip;
        manager.vortex = vortex;
        manager.panelSystem = panelSystem;
        manager.panelShopItems = panelShopItems;
        manager.modalWindowThanksForPurchase = modalThanks;
        manager.uiCamera = uiCamera;
        manager.thunderboltPrefab = Scene3Game.Effect("Thunderbolt");
        manager.prefabPlayButton = prefabPlayButton;
        manager.prefabPlanet = prefabPlanet;
        manager.prefabButtonPlanet = prefabButtonPlanet;
        manager.labelRank = labelRank;
        manager.labelRank2 = labelRank2;
        manager.spriteRank = spriteRank;
        manager.panelBuyPowerUps = panelBuyPowerUps;
        manager.buyButton = buyButton;
        manager.labelUnlockedStars = labelUnlockedStars;
        manager.labelExplanationsPowerUps = labelExplanationsPowerUps;
        manager.labelHints = labelHints;
        manager.labelStatics = labelStatics;
        manager.labelSpaceship = labelSpaceship;

        // art and sounds: skyboxes, musics, clips, darkPlanetMaterial...
        SceneKit.FillPlaceholders(managerGo);
        SceneKit.FillPlaceholders(uiRoot);

        panelShopItems.SetActive(false);
        modalThanks.SetActive(false);

        Scene3Game.SetLayer(uiRoot, Scene3Game.UILayer);
        uiRoot.SetActive(true);
        managerGo.SetActive(true);
    }
}
