// Scene "2levelselect", the universe: the manager (PuzzleManagerLevelSelect + PuzzleGenerateDemoWords +
// ManagerEffects, tagged "manager"), the camera with MoveSkyboxOnDrag and its sky camera, the galaxy
// scroll view (LevelSelectUniverseOnFinished, children "1".."9" = the 9 galaxy buttons), the word
// activator buttons, the shop panels and the thank-you dialog.
using UnityEngine;

/// <summary>
/// Builds the level select scene in the same order as the start screen: cameras, inactive manager,
/// panels with buttons calling manager methods by name, manager fields, then activation.
/// </summary>
public static class Scene2LevelSelect
{
    public static void Build()
    {
        SceneKit.Persistent();

        Camera cam = SceneKit.MainCamera("Main Camera", null);
        cam.transform.position = new Vector3(0, 0, -10);
        cam.fieldOfView = 60;
        GameObject sky = SceneKit.Make("SkyCamera", null, typeof(Camera));
        // MoveSkyboxOnDrag sits on the main camera and moves the sky camera; the same mover is
        // given to the universe and skin scroll views below.
        MoveSkyboxOnDrag skyMover = cam.gameObject.AddComponent<MoveSkyboxOnDrag>();
        skyMover.skyCamera = sky.GetComponent<Camera>();

        Transform ui;
        Camera uiCam = SceneKit.UIRoot(out ui);
        GameObject lettersPanel = SceneKit.Panel("LettersPanel", ui);

        GameObject managerGo = SceneKit.Inactive("Manager", null);
        managerGo.tag = "manager";
        PuzzleManagerLevelSelect m = managerGo.AddComponent<PuzzleManagerLevelSelect>();
        PuzzleGenerateDemoWords gen = managerGo.AddComponent<PuzzleGenerateDemoWords>();
        managerGo.AddComponent<ManagerEffects>();

        // the universe: galaxy buttons in a horizontal scroll view
        GameObject panelUniverse = SceneKit.Panel("PanelUniverse", ui);
        // The universe has its own panel and scroll view; the galaxy buttons are its children, so
        // the clip offset decides which galaxy is centred.
        GameObject universe = SceneKit.Make("Universe", panelUniverse.transform, typeof(UIPanel), typeof(UIScrollView));
        // the clip window starts centred on galaxy 1 (each galaxy is 272 wide; galaxy g is selected
        // while the offset is in [68 + 272 (g-1), 340 + 272 (g-1)))
        universe.GetComponent<UIPanel>().clipOffset = new Vector2(204, 0);
        // The nine buttons are collected for the manager's galaxiesButton field.
        UIButton[] galaxies = new UIButton[9];
        for (int i = 0; i < 9; i++)
        {
            // Each button is named "1" to "9" and has UIDragScrollView, so dragging on a button
            // scrolls the view; its TweenScale grows from 0.6 to 1 in 0.3 s and starts disabled.
            GameObject b = SceneKit.Make("" + (i + 1), universe.transform, typeof(UITexture), typeof(UIButton), typeof(BoxCollider), typeof(TweenScale), typeof(UIDragScrollView));
            // Buttons are spaced 272 apart, so galaxy 3 sits at x 544 and, by the ranges above, is
            // selected for offsets from 612 to just under 884.
            b.transform.localPosition = new Vector3(272 * i, 0, 0);
            TweenScale tw = b.GetComponent<TweenScale>();
            tw.from = 0.6f * Vector3.one;
            tw.to = Vector3.one;
            tw.duration = 0.3f;
            tw.enabled = false;
            SceneKit.Label("LabelName", b.transform, "?");
            SceneKit.Label("LabelNumber", b.transform, "" + (i + 1));
            // Button i + 1 runs the manager method loadGalaxy1 to loadGalaxy9.
            SceneKit.Wire(b.GetComponent<UIButton>(), m, "loadGalaxy" + (i + 1));
            galaxies[i] = b.GetComponent<UIButton>();
        }
        // The unlock conditions are an empty label, given to the scroll view's handler with the
        // sky mover and the manager.
        GameObject unlock = SceneKit.Label("PanelUnlockConditions", panelUniverse.transform, "").gameObject;
        LevelSelectUniverseOnFinished onFinished = universe.AddComponent<LevelSelectUniverseOnFinished>();
        onFinished.panelUnlockConditions = unlock;
        onFinished.skyboxMover = skyMover;
        onFinished.manager = m;

        // The hint, static and spaceship counters are labels starting at "0", each under its own
        // parent object.
        UILabel labelHints = SceneKit.Label("LabelHints", SceneKit.Make("Magnets", panelUniverse.transform).transform, "0");
        UILabel labelStatics = SceneKit.Label("LabelStatics", SceneKit.Make("Statics", panelUniverse.transform).transform, "0");
        UILabel labelSpaceship = SceneKit.Label("LabelSpaceship", SceneKit.Make("Spaceships", panelUniverse.transform).transform, "0");
        // Both word activator buttons run shop; the manager gets both, and the check sprite shown
        // on the second.
        GameObject btnBuyWords = SceneKit.Button("BtnBuyWordActivator", panelUniverse.transform, "Word puzzles", m, "shop");
        GameObject btnWords = SceneKit.Button("BtnWordActivator", panelUniverse.transform, "Words", m, "shop");
        UISprite check = SceneKit.Sprite("CheckSprite", btnWords.transform, "Icon-Grey-Accept");
        SceneKit.Button("BtnShopItems", panelUniverse.transform, "Shop", m, "shopItems");
        SceneKit.Button("BtnPuzzleOfTheDay", panelUniverse.transform, "Puzzle of the day", m, "puzzleOfTheDay");
        SceneKit.Button("BtnStop", panelUniverse.transform, "Back", m, "stop");
        GameObject levels = SceneKit.Make("Levels", panelUniverse.transform);
        // The "000" format names the labels "Level 001" to "Level 009".
        for (int i = 1; i <= 9; i++) SceneKit.Label("Level " + i.ToString("000"), levels.transform, "");
        levels.AddComponent<CenterOnCurrentLevel>();

        // the word shop (word demo behind it) and the shop items
        GameObject panelShop = SceneKit.Panel("PanelShop", ui);
        SceneKit.Label("LabelTitle", panelShop.transform, "Word galaxies: every row must spell a word");
        // BuyRob runs IAPWordActivator and is also handed to the manager.
        GameObject buyRob = SceneKit.Button("BuyRob", panelShop.transform, "Buy word galaxies", m, "IAPWordActivator");
        SceneKit.Button("BtnBack", panelShop.transform, "Back", m, "backToUniverse");

        GameObject panelShopItems = SceneKit.Panel("PanelShopItems", ui);
        SceneKit.Label("LabelTitle", panelShopItems.transform, "Power-up kits");
        GameObject buyButton = SceneKit.Make("BuyButton", panelShopItems.transform);
        SceneKit.Button("BtnSurvivalKit", buyButton.transform, "Survival kit", m, "buySurvivalKit");
        SceneKit.Button("BtnBuilderKit", buyButton.transform, "Builder kit", m, "buyBuilderKit");
        SceneKit.Button("BtnDeluxeKit", buyButton.transform, "Deluxe kit", m, "buyDeluxeKit");
        GameObject skins = SceneKit.Make("Skins", panelShopItems.transform, typeof(UIPanel), typeof(UIScrollView));
        for (int i = 0; i < 4; i++)   // the skins, one each 300 units of the clip offset
            SceneKit.Make("Skin" + (i + 1), skins.transform, typeof(UISprite), typeof(BoxCollider), typeof(UIDragScrollView)).transform.localPosition = new Vector3(300 * i, 0, 0);
        // The skins scroll view gets the same sky mover as the universe.
        skins.AddComponent<SkinScrollviewOnFinished>().skyboxMover = skyMover;
        SceneKit.Button("BtnBack", panelShopItems.transform, "Back", m, "backToUniverse");

        GameObject thanks = SceneKit.Panel("ModalWindowThanksForPurchase", ui);
        SceneKit.Label("LabelThanks", thanks.transform, "Thank you for your purchase!");
        SceneKit.Button("BtnOK", thanks.transform, "OK", m, "quitModalWindowThankYouPurchase");

        // manager fields
        m.galaxy_buttons = new Texture[9];
        // Nine small textures named galaxy_button1 to galaxy_button9 fill the manager's galaxy
        // textures, one per galaxy button.
        for (int i = 0; i < 9; i++)
        {
            Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            t.name = "galaxy_button" + (i + 1);
            m.galaxy_buttons[i] = t;
        }
        m.levelSelectUniverseOnFinished = onFinished;
        m.galaxiesButton = galaxies;
        m.buyButton = buyButton;
        m.buyRob = buyRob;
        m.panelShop = panelShop;
        m.panelShopItems = panelShopItems;
        m.panelUniverse = panelUniverse;
        m.modalWindowThanksForPurchase = thanks;
        m.labelHints = labelHints;
        m.labelStatics = labelStatics;
        m.labelSpaceship = labelSpaceship;
        m.uiCamera = uiCam;
        m.checkSprite = check;
        m.btnBuyWordActivator = btnBuyWords;
        m.btnWordActivator = btnWords;

        // The letters panel and UI camera go to the word demo generator, as on the start screen.
        SceneKit.SetGeneratorFields(gen, lettersPanel.GetComponent<UIPanel>(), uiCam, false);
        gen.orthoGraphicSize = 9; // the shop's orthographic view of the word demo
        gen.prefabHitElectricAir = SceneKit.Prefab("HitElectricAir", typeof(ParticleSystem));

        // As on the start screen, placeholders are filled before the manager becomes active.
        SceneKit.FillPlaceholders(managerGo);
        managerGo.SetActive(true);
    }
}
