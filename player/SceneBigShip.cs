// Scene "bigship" (no scene of the game loads it): PuzzleBigShip with its PuzzleGenerate on one object,
// which assembles galaxy 8's big ship; its skyboxes, musics and the music/effects switches.
using UnityEngine;

public static class SceneBigShip
{
    public static void Build()
    {
        SceneKit.Persistent();

        Camera cam = SceneKit.MainCamera("Main Camera", null);
        cam.transform.position = new Vector3(-0.5f, 0, -25);
        cam.orthographic = true;
        cam.orthographicSize = 5;

        Transform ui;
        Camera uiCam = SceneKit.UIRoot(out ui);
        GameObject lettersPanel = SceneKit.Panel("LettersPanel", ui);

        GameObject managerGo = SceneKit.Inactive("BigShip", null);
        managerGo.tag = "manager";
        PuzzleBigShip ship = managerGo.AddComponent<PuzzleBigShip>();
        PuzzleGenerate gen = managerGo.AddComponent<PuzzleGenerate>();

        GameObject menu = SceneKit.Panel("PanelMenu", ui);
        SceneKit.Button("BtnMusic", menu.transform, "Music on/off", ship, "switchAudio");
        SceneKit.Button("BtnEffects", menu.transform, "Effects on/off", ship, "switchEffect");

        ship.spaceshipPrefab = SceneKit.MeshPrefab("Spaceship");
        ship.whiteSmokePrefab = SceneKit.Prefab("WhiteSmoke", typeof(ParticleSystem));
        ship.mainCamera = cam;
        ship.puzzGenerator = gen;
        SceneKit.SetGeneratorFields(gen, lettersPanel.GetComponent<UIPanel>(), uiCam, true);

        SceneKit.FillPlaceholders(managerGo, 8);
        managerGo.SetActive(true);
    }
}
