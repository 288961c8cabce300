// The scenes in Unity's build order (0 splash, 1 "1intro", 2 "2levelselect", 3 "3game", 4 "4system"),
// then the two scenes for code no game scene loads: "bigship" (PuzzleBigShip) and "inventory" (NGUI example).
using UnityEngine;

public static class Scenes
{
    public static void RegisterAll()
    {
        Engine.RegisterScene("0splash", Scene0Splash.Build);
        Engine.RegisterScene("1intro", Scene1Intro.Build);
        Engine.RegisterScene("2levelselect", Scene2LevelSelect.Build);
        Engine.RegisterScene("3game", Scene3Game.Build);
        Engine.RegisterScene("4system", Scene4System.Build);
        Engine.RegisterScene("bigship", SceneBigShip.Build);
        Engine.RegisterScene("inventory", SceneInventory.Build);
    }
}
