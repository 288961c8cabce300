// Start screen demo, start-screen menus, play, level select and the system scene, each run
// through the player's scenes and commands.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts with Harness.Boot, which clears the StateManager singleton and, unless fresh is
/// false, points prefs at a new temp file. No test therefore sees another test's progress.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Read through the property on every use, because each Boot sets the static instance to null;
    /// a reference cached before a Boot would outlive that reset.
    /// </summary>
    static StateManager S => StateManager.Instance;

    [Fact]
    public void StartScreenDemoPuzzlesCycleAndTheShipLaunches()
    {
        Harness.Boot();
        Harness.Do("wait 30");
        Assert.Equal("1intro", Engine.CurrentScene);
        // At least two log lines naming introMakeShape within the 30 waited seconds show that the
        // demo shape was made more than once.
        Assert.True(Engine.Log.Count(l => l.Contains("introMakeShape")) >= 2); // built, cleared, built again
        GameObject ship = Engine.Find("Spaceship(Clone)");
        Assert.True(ship.activeInHierarchy);
        Assert.NotNull(ship.GetComponent<DemoMotionSpaceship>());
        Harness.NoExceptions();
    }

    [Fact]
    public void StartScreenMenusSaveTheSettingAndQuit()
    {
        Harness.Boot();
        // Switching audio off in the options panel must turn the panel's text to "Music: off". The
        // same check is repeated after the reboot below.
        Harness.Do("wait 5", "call options", "call switchAudio");
        Assert.Contains("Music: off", Harness.Do("show"));
        Assert.Contains("PanelCredits", Harness.Do("call backOptions", "call credits", "show"));
        Harness.Do("call backCredits", "call facebook");
        Assert.Contains(Engine.Log, l => l.StartsWith("OpenURL: "));
        Assert.Contains("Thank you", Harness.Do("call BuyConfirmed", "show"));
        Assert.DoesNotContain("Thank you", Harness.Do("call quitModalWindowThankYouPurchase", "show"));
        Harness.Do("key Escape");
        Assert.True(Engine.QuitRequested);

        // With fresh false, PrefsFile is reused, so this half checks that the music setting
        // survived a new run. resetAllConfirm must then bring galaxy 0's cleared count, set to 1
        // by hand, back to 0.
        Harness.Boot(fresh: false);
        Assert.Contains("Music: off", Harness.Do("wait 5", "call options", "show"));
        S.topLevelCleared[0] = 1;
        Harness.Do("call resetAllConfirm");
        Assert.Equal(0, S.getTopLevelCleared(0));
        Harness.Do("call Quit");
        Assert.True(Engine.QuitRequested);
        Harness.NoExceptions();
    }

    [Fact]
    public void PlayGoesToTheSystemFirstThenToLevelSelect()
    {
        Harness.Boot();
        // With nothing cleared, Play leads to 4system. In the second run, one cleared planet in
        // galaxy 0 makes the same call go to 2levelselect. The field is set after the first wait,
        // once the start scene has an instance.
        Harness.Do("wait 5", "call pickDifficulty", "wait 2");
        Assert.Equal("4system", Engine.CurrentScene);

        Harness.Boot();
        Harness.Do("wait 5");
        S.topLevelCleared[0] = 1;
        Harness.Do("call pickDifficulty", "wait 2");
        Assert.Equal("2levelselect", Engine.CurrentScene);
        Harness.NoExceptions();
    }

    [Fact]
    public void LevelSelectUnlocksShowsConditionsAndNavigates()
    {
        Harness.Boot();
        Harness.Do("wait 5");
        // All of galaxy 0 cleared plus two planets of galaxy 1 opens the second galaxy (index 1).
        // The third must still show "?" and refuse loadGalaxy3.
        S.topLevelCleared[0] = S.getTotalPlanetNumber(0);
        S.topLevelCleared[1] = 2;
        Harness.Do("call pickDifficulty", "wait 2");
        Transform universe = Engine.Find("Universe").transform;
        Assert.Equal(-272f, universe.localPosition.x);                 // moved to galaxy 2, the last open one
        Assert.Equal(S.galaxyNames[1], Engine.Find("2").transform.GetChild(0).GetComponent<UILabel>().text);
        Assert.Equal("?", Engine.Find("3").transform.GetChild(0).GetComponent<UILabel>().text);
        Assert.Contains("disabled", Harness.Do("call loadGalaxy3"));

        Assert.Contains("PanelShopItems", Harness.Do("call shopItems", "show"));
        Harness.Do("call backToUniverse", "call shop");
        Assert.True(Engine.Find("PanelShop").activeInHierarchy);
        Harness.Do("call backToUniverse");
        Assert.Equal(-272f, universe.localPosition.x);                 // back stays on galaxy 2

        Harness.Do("drag 3 0 0", "wait 1");
        // Dragging onto object "3" brings up its unlock conditions. The count is galaxy 1's
        // planets minus the two cleared: with 10 planets it reads "Finish 8 planets". The doubled
        // backslash makes the expected text hold a literal backslash-n, not a line break.
        string unlock = "Finish " + (S.getTotalPlanetNumber(1) - 2) + " planets\\nin galaxy 2\\nto unlock";
        Assert.Contains("PanelUnlockConditions: " + unlock, Harness.Do("show"));

        Harness.Do("call loadGalaxy2", "wait 2");
        Assert.Equal("4system", Engine.CurrentScene);
        // currentGalaxy is zero-based, so loadGalaxy2 sets it to 1.
        Assert.Equal(1, S.currentGalaxy);
        // From the system, going back and then stop must lead all the way to 1intro.
        Harness.Do("call backToUniverse", "wait 1", "call stop", "wait 1");
        Assert.Equal("1intro", Engine.CurrentScene);
        Harness.NoExceptions();
    }

    [Fact]
    public void SystemIntroThenPlanetsTapDragZoomAndPlay()
    {
        Harness.Boot();
        Harness.Do("wait 5", "call pickDifficulty", "wait 2");
        // The system scene opens with the ship and an asteroid on show. Ten seconds later the ship
        // is gone and the planets are laid out, at most 40 of them.
        Assert.True(Engine.Find("SpaceShip").activeInHierarchy && Engine.Find("Asteroid").activeInHierarchy);
        Harness.Do("wait 10");
        Assert.False(Engine.Find("SpaceShip").activeInHierarchy);
        Assert.Equal(System.Math.Min(S.getTotalPlanetNumber(0), 40), Engine.Find("Planets").transform.childCount);   // 8 rows of 5
        // With nothing cleared only planet 0's button is active, and tapping the locked planet 1
        // plays the fail effect.
        Assert.True(Engine.Find("button0").activeInHierarchy);
        Assert.False(Engine.Find("button1").activeInHierarchy);

        Assert.Contains("effect: fail", Harness.Do("tap 1", "show"));  // locked
        // A pinch of -200 widens the field of view to 100, and a double tap on the camera brings
        // it back to 70.
        Assert.Contains("fov 100", Harness.Do("pinch -200", "show"));
        Assert.Contains("fov 70", Harness.Do("doubletap Main Camera", "show"));

        Vector3 cam = Camera.main.transform.position, p1 = Engine.Find("1").transform.position;
        // The drag target is p1 reflected through the camera position: a camera x of 0 and a
        // planet x of 3 give -3. Afterwards the play button shows the grey help sprite, as planet
        // 1 is locked.
        Harness.Do("drag Main Camera " + (2 * cam.x - p1.x) + " " + (2 * cam.y - p1.y), "wait 1");
        Assert.Equal("Icon-Grey-Help", Engine.Find("PlayButton(Clone)").GetComponent<UISprite>().spriteName);

        // Tapping button0 must load 3game with currentLevel 0.
        Harness.Do("tap button0", "wait 2");
        Assert.Equal("3game", Engine.CurrentScene);
        Assert.Equal(0, S.currentLevel);
        Harness.NoExceptions();
    }
}
