// Scene "3game" (build index 3): play one planet. Builds what Unity's scene file held for PuzzleManager
// and its siblings: the manager object, the NGUI panels, labels, sprites, tweens and buttons they
// read, the prefabs they instantiate, the gravity centre, the walls and the cameras.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the single-planet play scene entirely in code. Build first creates the cameras, light,
/// gravity centre and walls. It then adds the manager's puzzle components and the NGUI tree of
/// panels, labels, sprites, buttons and tweens, then the prefabs. Last, it copies the built
/// references into the manager, generator and power-up fields. The manager object and UI Root are
/// both deactivated before anything is added and are only reactivated at the very end, so the Awake
/// of every component on or under them runs after its fields are filled. Button, Tween, SetLayer,
/// SetMaterial and Effect are shared with Scene4System, while Wall, PowerUpButton, TweenedLabel and
/// Star each return the object that Build stores.
/// </summary>
static class Scene3Game
{
    /// <summary>NGUI widgets sit on layer 8 (PuzzleManagerSystem treats layer 8 as UI).</summary>
    internal const int UILayer = 8;

    /// <summary>
    /// The steps run in a fixed order: build objects, assign fields, fill placeholders, hide
    /// panels, set layers, then activate UI Root before the manager.
    /// </summary>
    public static void Build()
    {
        // ---- cameras, light -------------------------------------------------------------
        Camera cam = SceneKit.MainCamera("Main Camera", null);
        // Unity cameras look along +z, so from z -25 the camera faces the scene at z 0; with
        // orthographicSize 5 the view is 10 world units tall.
        cam.transform.position = new Vector3(-0.5f, 0f, -25f);
        cam.orthographic = true;
        cam.orthographicSize = 5f;

        // the sky camera turns slowly (behind the game camera)
        GameObject sky = SceneKit.Make("Sky Camera", null, typeof(Camera), typeof(RotateSkyCamera));

        // Only the Light type is changed, and the light object is not kept.
        SceneKit.Make("Directional Light", null, typeof(Light)).GetComponent<Light>().type = LightType.Directional;
        SceneKit.Make("SelectionManager", null, typeof(SelectionManager));

        // gravity centre: PuzzleManager.Start switches it on, energyOut/success off
        GameObject gravity = SceneKit.Make("Gravity", null);
        // The gravity object is deactivated before MoveCenterGravity is added, so that component's
        // Awake waits until the object is first switched on.
        gravity.SetActive(false);
        gravity.AddComponent<MoveCenterGravity>();

        // walls: PuzzleGenerate.placeWallsColliders fits them to the view; StickyWall slows bodies
        GameObject walls = SceneKit.Make("Walls", null);
        // These positions only park the walls out of sight; a 10-unit cube centred at x 50 spans x
        // 45 to 55. placeWallsColliders later moves them to the view edges.
        GameObject wallLeft = Wall("WallLeft", walls.transform, new Vector3(-50f, 0f, 0f));
        GameObject wallRight = Wall("WallRight", walls.transform, new Vector3(50f, 0f, 0f));
        GameObject wallTop = Wall("WallTop", walls.transform, new Vector3(0f, 50f, 0f));
        GameObject wallBottom = Wall("WallBottom", walls.transform, new Vector3(0f, -50f, 0f));

        // ---- the manager (inactive until every field is set: PuzzleGenerate.Awake generates) ----
        GameObject managerGo = SceneKit.Make("Manager", null);
        // SetActive(false) must come before any AddComponent; added in the other order, each
        // component's Awake would run at once with all its fields still null.
        managerGo.SetActive(false);
        // Unity throws if the tag "manager" is not defined in the project's tag list.
        managerGo.tag = "manager";
        PuzzleManager manager = managerGo.AddComponent<PuzzleManager>();
        PuzzleGenerate generate = managerGo.AddComponent<PuzzleGenerate>();
        PuzzlePowerUps powerups = managerGo.AddComponent<PuzzlePowerUps>();
        PuzzleTutorial tutorial = managerGo.AddComponent<PuzzleTutorial>();
        // No fields are set on PuzzleGameOver or ManagerEffects here, so they are not kept in
        // locals.
        managerGo.AddComponent<PuzzleGameOver>();
        managerGo.AddComponent<ManagerEffects>();

        // ---- NGUI (inactive while built, so widgets and tweens wake up with their fields set) ----
        GameObject uiRoot = SceneKit.Make("UI Root", null);
        // Deactivating the root first holds back the Awake of every widget and tween created below
        // it until the root is activated at the end.
        uiRoot.SetActive(false);
        // This layer applies only to the root; SetLayer near the end pushes layer 8 down to every
        // descendant created in between.
        uiRoot.layer = UILayer;
        Transform ui = uiRoot.transform;
        // This camera, with UICamera, is handed to the generator by SetGeneratorFields.
        Camera uiCamera = SceneKit.Make("Camera", ui, typeof(Camera), typeof(UICamera)).GetComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 1f;

        // in-game panel: top bar, power-ups, explanations, congrats, tutorial robot
        GameObject panelInGame = SceneKit.Panel("PanelInGame", ui);
        Transform ig = panelInGame.transform;
        UITexture texturePlanetLevel = SceneKit.Make("TexturePlanetLevel", ig, typeof(UITexture)).GetComponent<UITexture>();
        UILabel labelLevel = SceneKit.Label("LabelLevel", ig, "");
        UILabel labelLevel2 = SceneKit.Label("LabelLevel2", ig, "");
        UISprite spriteEnergyProgress = SceneKit.Sprite("SpriteEnergyProgress", ig, "Progress10");
        UILabel labelEnergy = SceneKit.Label("LabelEnergy", ig, " ");
        // Star 1 starts filled and stars 2 and 3 start empty; the manager receives all three
        // sprites.
        UISprite spriteEnergyStar1 = SceneKit.Sprite("SpriteEnergyStar1", ig, "icon_star");
        UISprite spriteEnergyStar2 = SceneKit.Sprite("SpriteEnergyStar2", ig, "empty_star");
        UISprite spriteEnergyStar3 = SceneKit.Sprite("SpriteEnergyStar3", ig, "empty_star");
        // Button returns the UIButton, but the manager's field takes the GameObject.
        GameObject buttonPause = Button("ButtonPause", ig, manager, "pause", "Pause").gameObject;

        // three power-up buttons; each label's parent is its button (hidden at count 0)
        GameObject containerPowerups = SceneKit.Make("ContainerPowerups", ig);
        // AutoHidePowerUps sits on the container, and each of the three buttons below carries its
        // own TweenPosition.
        AutoHidePowerUps autoHide = containerPowerups.AddComponent<AutoHidePowerUps>();
        // Each method name is a public handler on PuzzlePowerUps; the index only sets the button's
        // x position.
        UILabel labelMagnets = PowerUpButton("ButtonMagnet", containerPowerups.transform, powerups, "magnets", "LabelMagnets", 0);
        UILabel labelStatics = PowerUpButton("ButtonStatic", containerPowerups.transform, powerups, "statics", "LabelStatics", 1);
        UILabel labelSpaceship = PowerUpButton("ButtonSpaceship", containerPowerups.transform, powerups, "spaceship", "LabelSpaceship", 2);

        GameObject explanation = SceneKit.Make("PowerUpsExplanation", ig);
        PowerUpsExplanation explain = explanation.AddComponent<PowerUpsExplanation>();
        // All three explanation buttons show the caption "?" and call a separate handler on
        // PowerUpsExplanation.
        Button("ButtonExplainMagnet", explanation.transform, explain, "showExplanationMagnet", "?");
        Button("ButtonExplainMagmaTorch", explanation.transform, explain, "showExplanationMagmaTorch", "?");
        Button("ButtonExplainSpaceship", explanation.transform, explain, "showExplanationSpaceship", "?");
        // textureExplanation is assigned before the label is built because the label is parented
        // to its transform.
        explain.textureExplanation = SceneKit.Make("TextureExplanation", explanation.transform, typeof(UITexture)).GetComponent<UITexture>();
        explain.labelExplanation = SceneKit.Label("LabelExplanation", explain.textureExplanation.transform, "");

        GameObject ingameBuyPowerUps = SceneKit.Make("InGameBuyPowerUps", ig);
        // This is one of three "Buy more" buttons, in-game, pause and game-over, all calling the
        // same buyMoreItems handler.
        GameObject buyButtonInGame = Button("BuyButtonInGame", ingameBuyPowerUps.transform, manager, "buyMoreItems", "Buy more").gameObject;

        UILabel labelCongrats = SceneKit.Label("LabelCongrats", ig, "");
        // Both tweens are disabled; played together, the label rises from y -400 to 150 while
        // growing from 0.2 to full scale over 0.5 s.
        Tween<TweenPosition>(labelCongrats.gameObject, tp => { tp.from = new Vector3(0f, -400f, 0f); tp.to = new Vector3(0f, 150f, 0f); tp.duration = 0.5f; });
        Tween<TweenScale>(labelCongrats.gameObject, ts => { ts.from = 0.2f * Vector3.one; ts.to = Vector3.one; ts.duration = 0.5f; });
        // The label is hidden only after its tweens are attached.
        labelCongrats.gameObject.SetActive(false);

        // tutorial robot: slides in from the left (PuzzleTutorial.isShowingNow compares x with to.x)
        GameObject spriteRobInstructions = SceneKit.Make("SpriteRobInstructions", ig, typeof(UISprite));
        Tween<TweenPosition>(spriteRobInstructions, tp => { tp.from = new Vector3(-1400f, -250f, 0f); tp.to = new Vector3(-600f, -250f, 0f); tp.duration = 0.5f; });
        // The robot starts at the tween's from point, x -1400, rather than at to.x -600, so it
        // only counts as shown once the tween has run forward.
        spriteRobInstructions.transform.localPosition = new Vector3(-1400f, -250f, 0f);
        // The instruction label and the OK button are children of the robot, so they slide with
        // it.
        tutorial.labelInstructions_Info = SceneKit.Label("LabelInstructions", spriteRobInstructions.transform, "");
        Button("ButtonOKInstructions", spriteRobInstructions.transform, tutorial, "OKinstructionsFinished", "OK");

        // letters of word puzzles (PuzzleGenerate.lettersPanel == PuzzleManager.panelLetters)
        GameObject panelLetters = SceneKit.Panel("PanelLetters", ui);

        // pause panel, with the options and the newsletter box
        GameObject panelPause = SceneKit.Panel("PanelPause", ui);
        Transform pp = panelPause.transform;
        SceneKit.Label("LabelPauseTitle", pp, "Pause");
        // Each pause button calls its handler on PuzzleManager by name; Restart and Quit go
        // through askFor handlers rather than acting at once.
        Button("ButtonResume", pp, manager, "resume", "Resume");
        Button("ButtonRestart", pp, manager, "askForRestart", "Restart");
        Button("ButtonQuit", pp, manager, "askForQuitting", "Quit");
        Button("ButtonOptions", pp, manager, "options", "Options");
        GameObject buyButtonPause = Button("BuyButtonPause", pp, manager, "buyMoreItems", "Buy more").gameObject;
        UILabel labelPauseMagnets = SceneKit.Label("LabelPauseMagnets", pp, "0");
        UILabel labelPauseStatics = SceneKit.Label("LabelPauseStatics", pp, "0");
        UILabel labelPauseSpaceship = SceneKit.Label("LabelPauseSpaceship", pp, "0");
        UILabel labelRank = SceneKit.Label("LabelRank", pp, "");
        UILabel labelRank2 = SceneKit.Label("LabelRank2", pp, "");
        UILabel labelUnlockedStars = SceneKit.Label("LabelUnlockedStars", pp, "");
        UISprite spriteRank = SceneKit.Sprite("SpriteRank", pp, "rank_01");
        // PanelOptions is not hidden here, so it becomes inactive only through the pause panel
        // that holds it.
        GameObject panelOptions = SceneKit.Make("PanelOptions", pp);
        // Both buttons of each audio or effect pair call the same switch handler; the manager
        // keeps all four objects.
        GameObject btnAudioOn = Button("BtnAudioOn", panelOptions.transform, manager, "switchAudio", "Music on").gameObject;
        GameObject btnAudioOff = Button("BtnAudioOff", panelOptions.transform, manager, "switchAudio", "Music off").gameObject;
        GameObject btnEffectOn = Button("BtnEffectOn", panelOptions.transform, manager, "switchEffect", "Effects on").gameObject;
        GameObject btnEffectOff = Button("BtnEffectOff", panelOptions.transform, manager, "switchEffect", "Effects off").gameObject;
        Button("ButtonBackOptions", panelOptions.transform, manager, "backOptions", "Back");
        GameObject newsletter = SceneKit.Make("Newsletter", pp);
        SceneKit.Label("LabelNewsletter", newsletter.transform, "Get the news by email:");
        // The email label and its status label go to the manager, which postEmailAddress uses.
        UILabel labelEmail = SceneKit.Label("LabelEmail", newsletter.transform, "");
        UILabel labelEmailStatus = SceneKit.Label("LabelEmailStatus", newsletter.transform, "");
        Button("ButtonPostEmail", newsletter.transform, manager, "postEmailAddress", "Sign up");

        // game-over panel: results, stars, rewards, next level
        GameObject panelGameOver = SceneKit.Panel("PanelGameOver", ui);
        Transform gameOver = panelGameOver.transform;
        // Each TweenedLabel is placed at its final spot and tweens in from 1200 units to the left;
        // for the title that is from (-1200, 250) to (0, 250).
        UILabel labelGameOverTitle = TweenedLabel("LabelGameOverTitle", gameOver, new Vector3(0f, 250f, 0f));
        UILabel labelGameOverTime = TweenedLabel("LabelGameOverTime", gameOver, new Vector3(0f, 150f, 0f));
        UILabel labelExtraReward = TweenedLabel("LabelExtraReward", gameOver, new Vector3(0f, -150f, 0f));
        UILabel labelStarTitle = TweenedLabel("LabelStarTitle", gameOver, new Vector3(-200f, 50f, 0f));
        UILabel labelStar = TweenedLabel("LabelStar", gameOver, new Vector3(-50f, 50f, 0f));
        // labelStar is positioned before the stars are built because each star copies its
        // localPosition as the fly-to target.
        labelStar.text = "0";
        // Vector3 is a value type, so countAt is a copy; star 1 flies from (-150, -20) to (-50,
        // 50), and moving labelStar later would not change that target.
        GameObject spriteStar1 = Star("SpriteStar1", gameOver, new Vector3(-150f, -20f, 0f), labelStar.transform.localPosition);
        GameObject spriteStar2 = Star("SpriteStar2", gameOver, new Vector3(0f, 0f, 0f), labelStar.transform.localPosition);
        GameObject spriteStar3 = Star("SpriteStar3", gameOver, new Vector3(150f, -20f, 0f), labelStar.transform.localPosition);
        GameObject texPlanet = SceneKit.Make("TextureGameOverPlanet", gameOver, typeof(UITexture));
        // The game-over planet slides from x 800 to x 300 over 1 s once the code plays it.
        Tween<TweenPosition>(texPlanet, tp => { tp.from = new Vector3(800f, 0f, 0f); tp.to = new Vector3(300f, 0f, 0f); tp.duration = 1f; });
        UISprite spriteRewardedItems = SceneKit.Sprite("SpriteRewardedItems", gameOver, "33");
        UILabel labelRewardedPowerupNumber = SceneKit.Label("LabelRewardedPowerupNumber", gameOver, "");
        GameObject buttonNext = Button("ButtonNext", gameOver, manager, "nextLevel", "Next").gameObject;
        // Replay on the game-over panel calls restart directly, while the pause panel's Restart
        // goes through askForRestart.
        Button("ButtonRestartGameOver", gameOver, manager, "restart", "Replay");
        Button("ButtonQuitGameOver", gameOver, manager, "askForQuitting", "Back to the system");
        GameObject buyButtonGameOver = Button("BuyButtonGameOver", gameOver, manager, "buyMoreItems", "Buy more").gameObject;

        // viral offer (unused by the code path, still wired)
        GameObject panelViral = SceneKit.Panel("PanelViral", ui);
        // The empty caption makes Button add no child label, so LabelOfferHints below is the
        // button's only label.
        GameObject buttonOfferHints = Button("ButtonOfferHints", panelViral.transform, manager, "nextLevelYes", "").gameObject;
        UILabel labelOfferHints = SceneKit.Label("LabelOfferHints", buttonOfferHints.transform, "");
        // All three viral-panel buttons call the same handler, nextLevelYes.
        GameObject btnChallengeFriends = Button("BtnChallengeFriends", panelViral.transform, manager, "nextLevelYes", "Challenge friends").gameObject;
        Button("ButtonViralNext", panelViral.transform, manager, "nextLevelYes", "Next");

        GameObject panelShareForMoreHints = SceneKit.Panel("PanelShareForMoreHints", ui);
        // The close and back buttons of these panels and the thanks OK button all call resume.
        Button("ButtonShareClose", panelShareForMoreHints.transform, manager, "resume", "Close");

        GameObject panelBuyMoreHints = SceneKit.Panel("PanelBuyMoreHints", ui);
        Transform bm = panelBuyMoreHints.transform;
        SceneKit.Label("LabelBuyMoreTitle", bm, "Get more power-ups");
        Button("ButtonBuySurvivalKit", bm, manager, "buySurvivalKit", "Survival kit");
        Button("ButtonBuyBuilderKit", bm, manager, "buyBuilderKit", "Builder kit");
        Button("ButtonBuyDeluxeKit", bm, manager, "buyDeluxeKit", "Deluxe kit");
        Button("ButtonBuyMoreBack", bm, manager, "resume", "Back");

        GameObject modalThanks = SceneKit.Panel("ModalWindowThanksYourPowerUpsAreNowLoaded", ui);
        SceneKit.Label("LabelThanks", modalThanks.transform, "Thank you! Your power-ups are now loaded.");
        Button("ButtonThanksOK", modalThanks.transform, manager, "resume", "OK");

        GameObject modalAreyousure = SceneKit.Panel("ModalWindowAreyousure", ui);
        // The Yes and No buttons get a null target, so Button leaves their onClick empty for
        // Areyousure to fill.
        Areyousure areyousure = modalAreyousure.AddComponent<Areyousure>();
        areyousure.labelSubtitle = SceneKit.Label("LabelSubtitle", modalAreyousure.transform, "");
        areyousure.buttonYes = Button("ButtonYes", modalAreyousure.transform, null, null, "Yes");
        areyousure.buttonNo = Button("ButtonNo", modalAreyousure.transform, null, null, "No");

        GameObject modalDemoFinished = SceneKit.Panel("ModalDemoFinished", ui);
        SceneKit.Label("LabelDemoFinished", modalDemoFinished.transform, "This is the end of the demo.");
        // The demo-finished OK calls quitConfirmed directly, skipping the askForQuitting step.
        Button("ButtonDemoFinishedOK", modalDemoFinished.transform, manager, "quitConfirmed", "OK");

        // new rank: "SpriteRank 0".."SpriteRank 16", each fading its colour
        GameObject panelNewRank = SceneKit.Panel("PanelNewRank", ui);
        // Seventeen rank sprites are laid out 50 units apart from x -400 (i 0) to x 400 (i 16).
        for (int i = 0; i < 17; i++)
        {
            GameObject rank = SceneKit.Make("SpriteRank " + i, panelNewRank.transform, typeof(UISprite));
            // The "00" format zero-pads, so i 0 gives "rank_01", i 8 gives "rank_09" and i 16
            // gives "rank_17".
            rank.GetComponent<UISprite>().spriteName = "rank_" + (i + 1).ToString("00");
            rank.transform.localPosition = new Vector3(-400f + 50f * i, 0f, 0f);
            // Unlike every other tween here this one is created enabled, so it runs as soon as
            // PanelNewRank becomes active.
            Tween<TweenColor>(rank, tc => { tc.from = Color.gray; tc.to = Color.gray; tc.duration = 1f; }, true);
        }
        UILabel labelNewRank = SceneKit.Label("LabelNewRank", panelNewRank.transform, "");
        UILabel labelNewRank2 = SceneKit.Label("LabelNewRank2", panelNewRank.transform, "");

        // ---- prefabs --------------------------------------------------------------------
        GameObject spaceshipPrefab = SceneKit.Prefab("Spaceship", typeof(MeshRenderer));
        // SetMaterial changes nothing if the prefab has no Renderer.
        SetMaterial(spaceshipPrefab, "Spaceship");
        GameObject whiteSmokePrefab = SceneKit.Prefab("WhiteSmoke", typeof(ParticleSystem));
        GameObject softStarPrefab = SceneKit.Prefab("SoftStar", typeof(ParticleSystem));

        // ---- inspector fields -----------------------------------------------------------
        SceneKit.SetGeneratorFields(generate, panelLetters.GetComponent<UIPanel>(), uiCamera, false);
        // The four walls are handed to the generator so placeWallsColliders can move and resize
        // them.
        generate.wallLeft = wallLeft;
        generate.wallRight = wallRight;
        generate.wallTop = wallTop;
        generate.wallBottom = wallBottom;

        // Each effect is a separate ParticleSystem prefab made by Effect.
        powerups.thunderboltPrefab = Effect("Thunderbolt");
        powerups.largeHitGreenBPrefab = Effect("LargeHitGreenB");
        powerups.largeHitBlueBPrefab = Effect("LargeHitBlueB");
        powerups.largeHitPurpleBPrefab = Effect("LargeHitPurpleB");
        powerups.smallHitWhiteCPrefab = Effect("SmallHitWhiteC");
        powerups.largeHitWhiteAPrefab = Effect("LargeHitWhiteA");

        // All manager fields are assigned here, before the manager object is activated at the end
        // of Build.
        manager.gravity = gravity;
        manager.spaceshipPrefab = spaceshipPrefab;
        manager.whiteSmokePrefab = whiteSmokePrefab;
        manager.softStarPrefab = softStarPrefab;
        manager.modalWindowthanksYourPowerUpsAreNowLoaded = modalThanks;
        manager.modalWindowAreyousure = modalAreyousure;
        manager.modalDemoFinished = modalDemoFinished;
        manager.btnAudioOn = btnAudioOn;
        manager.btnAudioOff = btnAudioOff;
        manager.btnEffectOn = btnEffectOn;
        manager.btnEffectOff = btnEffectOff;
        manager.panelPause = panelPause;
        manager.panelInGame = panelInGame;
        manager.panelGameOver = panelGameOver;
        manager.panelLetters = panelLetters;
        manager.panelViral = panelViral;
        manager.panelNewRank = panelNewRank;
        manager.panelShareForMoreHints = panelShareForMoreHints;
        manager.panelBuyMoreHints = panelBuyMoreHints;
        manager.spriteRobInstructions = spriteRobInstructions;
        manager.btnChallengeFriends = btnChallengeFriends;
        manager.containerPowerups = containerPowerups;
        manager.spriteStar1 = spriteStar1;
        manager.spriteStar2 = spriteStar2;
        manager.spriteStar3 = spriteStar3;
        manager.buttonOfferHints = buttonOfferHints;
        manager.buttonPause = buttonPause;
        manager.buyButtonPause = buyButtonPause;
        manager.buyButtonGameOver = buyButtonGameOver;
        manager.buyButtonInGame = buyButtonInGame;
        manager.texturePlanetLevel = texturePlanetLevel;
        // texPlanet was kept as a GameObject, so its UITexture is fetched here.
        manager.textureGameOverPlanet = texPlanet.GetComponent<UITexture>();
        manager.labelLevel = labelLevel;
        manager.labelLevel2 = labelLevel2;
        manager.labelGameOverTitle = labelGameOverTitle;
        manager.labelGameOverTime = labelGameOverTime;
        manager.labelExtraReward = labelExtraReward;
        manager.labelCongrats = labelCongrats;
        manager.labelStarTitle = labelStarTitle;
        manager.labelStar = labelStar;
        manager.labelMagnets = labelMagnets;
        manager.labelStatics = labelStatics;
        manager.labelSpaceship = labelSpaceship;
        manager.labelPauseMagnets = labelPauseMagnets;
        manager.labelPauseStatics = labelPauseStatics;
        manager.labelPauseSpaceship = labelPauseSpaceship;
        manager.labelOfferHints = labelOfferHints;
        manager.labelRewardedPowerupNumber = labelRewardedPowerupNumber;
        manager.spriteRewardedItems = spriteRewardedItems;
        manager.labelRank = labelRank;
        manager.labelRank2 = labelRank2;
        manager.labelUnlockedStars = labelUnlockedStars;
        manager.labelNewRank = labelNewRank;
        manager.labelNewRank2 = labelNewRank2;
        manager.labelEmail = labelEmail;
        manager.labelEmailStatus = labelEmailStatus;
        manager.spriteRank = spriteRank;
        manager.buttonNext = buttonNext;
        manager.labelEnergy = labelEnergy;
        manager.spriteEnergyStar1 = spriteEnergyStar1;
        manager.spriteEnergyStar2 = spriteEnergyStar2;
        manager.spriteEnergyStar3 = spriteEnergyStar3;
        manager.spriteEnergyProgress = spriteEnergyProgress;
        manager.ingameBuyPowerUps = ingameBuyPowerUps;
        manager.mainCamera = cam;

        // art and sounds: skyboxes (12, index up to 11), musics (12, index up to 7), clips...
        SceneKit.FillPlaceholders(managerGo);
        SceneKit.FillPlaceholders(uiRoot);
        SceneKit.FillPlaceholders(sky);

        // panels the scene file keeps hidden (their tweens start when they first show)
        foreach (GameObject hidden in new[] { panelPause, panelGameOver, panelViral, panelShareForMoreHints, panelBuyMoreHints,
                                              modalThanks, modalAreyousure, modalDemoFinished, panelNewRank })
            hidden.SetActive(false);

        // Layer 8 is applied recursively once all widgets exist, including the UI camera and the
        // panels already made inactive.
        SetLayer(uiRoot, UILayer);
        // UI Root is activated before the manager, so the widgets have already run Awake when
        // PuzzleGenerate.Awake starts generating.
        uiRoot.SetActive(true);
        managerGo.SetActive(true);
    }

    // ---- shared with Scene4System -----------------------------------------------------

    internal static void SetMaterial(GameObject go, string name)
    {
        // Objects without a Renderer are left unchanged, so non-mesh prefabs can be passed safely.
        Renderer r = go.GetComponent<Renderer>();
        if (r != null) r.material = SceneKit.Mat(name);
    }

    /// <summary>An effect prefab (particles).</summary>
    internal static GameObject Effect(string name)
    {
        return SceneKit.Prefab(name, typeof(ParticleSystem));
    }

    /// <summary>An NGUI button whose onClick calls target.method (a public handler), with a caption.
    /// target null: the code fills onClick itself (Areyousure).</summary>
    internal static UIButton Button(string name, Transform parent, MonoBehaviour target, string method, string caption)
    {
        // Every button gets a UISprite and a UIButton on the same new object.
        GameObject b = SceneKit.Make(name, parent, typeof(UISprite), typeof(UIButton));
        UIButton button = b.GetComponent<UIButton>();
        // With a null target no delegate is added; otherwise the method name is bound by string to
        // the target component.
        if (target != null)
            button.onClick.Add(new EventDelegate(target, method));
        // A null or empty caption adds no "Label" child, which PowerUpButton relies on so that its
        // count label is the button's only label.
        if (!string.IsNullOrEmpty(caption))
            SceneKit.Label("Label", b.transform, caption);
        return button;
    }

    /// <summary>Adds a tween (disabled unless enabled is true: the code plays it) and sets it up.</summary>
    internal static T Tween<T>(GameObject go, Action<T> setup, bool enabled = false) where T : UITweener
    {
        // The setup callback fills in from, to and duration before enabled is set; the caller
        // decides through the enabled argument whether the tween runs on its own.
        T t = go.AddComponent<T>();
        setup(t);
        t.enabled = enabled;
        return t;
    }

    internal static void SetLayer(GameObject go, int layer)
    {
        // Iterating a Transform visits inactive children as well, so the recursion reaches widgets
        // under panels that are already deactivated.
        go.layer = layer;
        foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
    }

    static GameObject Wall(string name, Transform parent, Vector3 position)
    {
        // Each wall has a BoxCollider and StickyWall; the position is in world space, and the cube
        // is 10 units on each side.
        GameObject wall = SceneKit.Make(name, parent, typeof(BoxCollider), typeof(StickyWall));
        wall.transform.position = position;
        wall.transform.localScale = new Vector3(10f, 10f, 10f);
        return wall;
    }

    /// <summary>A power-up button of containerPowerups (UISprite, UIButton, TweenPosition for
    /// AutoHidePowerUps) holding its count label.</summary>
    static UILabel PowerUpButton(string name, Transform parent, MonoBehaviour target, string method, string labelName, int index)
    {
        UIButton b = Button(name, parent, target, method, null);
        // Index 0, 1 and 2 give x -100, 0 and 100, all at y -300.
        Vector3 shown = new Vector3(-100f + 100f * index, -300f, 0f);
        b.transform.localPosition = shown;
        // Index 2, for example, tweens from (100, -300) to (100, -500), which is 200 units lower.
        Tween<TweenPosition>(b.gameObject, tp => { tp.from = shown; tp.to = shown + new Vector3(0f, -200f, 0f); tp.duration = 0.3f; }); // showMe plays it in reverse
        return SceneKit.Label(labelName, b.transform, "");
    }

    /// <summary>A game-over label that ManagerEffects slides in (TweenPosition).</summary>
    static UILabel TweenedLabel(string name, Transform parent, Vector3 at)
    {
        UILabel l = SceneKit.Label(name, parent, "");
        l.transform.localPosition = at;
        // A label placed at (-200, 50) slides in from (-1200 units left) at (-1400, 50).
        Tween<TweenPosition>(l.gameObject, tp => { tp.from = at + new Vector3(-1200f, 0f, 0f); tp.to = at; tp.duration = 0.5f; });
        return l;
    }

    /// <summary>A result star: UISprite, two TweenPositions (come in, then fly to the star count),
    /// a TweenScale, and sparks.</summary>
    static GameObject Star(string name, Transform parent, Vector3 at, Vector3 countAt)
    {
        GameObject star = SceneKit.Make(name, parent, typeof(UISprite));
        star.GetComponent<UISprite>().spriteName = "empty_star";
        star.transform.localPosition = at;
        // The come-in tween is added before the fly-to tween, so the two TweenPositions sit on the
        // star in that order; the star drops 400 units onto its spot in 0.5 s.
        Tween<TweenPosition>(star, tp => { tp.from = at + new Vector3(0f, 400f, 0f); tp.to = at; tp.duration = 0.5f; });
        Tween<TweenPosition>(star, tp => { tp.from = at; tp.to = countAt; tp.duration = 1f; });
        // Over 5 s the star shrinks from full size to 0.4 of it.
        Tween<TweenScale>(star, ts => { ts.from = Vector3.one; ts.to = 0.4f * Vector3.one; ts.duration = 5f; });
        // The Sparks particle system is a child of the star, so it moves with the star.
        SceneKit.Make("Sparks", star.transform, typeof(ParticleSystem));
        return star;
    }
}
