/*
 * Exercises game scenes end to end: each test boots a scene by name through Harness, drives it
 * with text commands (wait, call, tap, drag, key, show) or single Engine.Frame steps, and asserts
 * on transforms, materials, lights, the log and the text that "show" returns. Unity objects are
 * tested through their bool conversion, so a destroyed object counts as false. Most tests end with
 * Harness.NoExceptions, so it covers every step taken before it. The singleton test defines its
 * own component types and carries one of them across a scene load made with Engine.LoadScene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Empty subclasses give the two singleton base classes a type of their own to test.
    /// </summary>
    class Plain : Singleton<Plain> { }
    class Keeper : SingletonMonoBehaviour<Keeper> { }

    [Fact]
    public void BigShipAssemblesWithSkyboxMusicAndSwitches()
    {
        Harness.Boot("bigship");
        Harness.Do("wait 0.5");
        PuzzleBigShip ship = Harness.Manager<PuzzleBigShip>();
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerate>();
        Vector3 inFrame = gen.getPositionInFrame();
        Assert.NotEmpty(gen.shapes);
        // Shapes destroyed meanwhile convert to false and are skipped; half a second in, each live
        // shape must still be over one unit from its place in the frame.
        Assert.All(gen.shapes.Where(s => s), s => Assert.True(Vector3.Distance(s.transform.position, inFrame) > 1f));
        Harness.Do("wait 6");
        // Six seconds later every live shape must sit within 0.01 of that place, so the assembly
        // has to finish inside that time.
        Assert.All(gen.shapes.Where(s => s), s => Assert.True(Vector3.Distance(s.transform.position, inFrame) < 0.01f));
        Assert.Contains(RenderSettings.skybox, ship.skyboxes);
        Assert.Contains("music: musics[", Harness.Do("show"));
        // switchAudio is called twice: the music line first leaves the "show" text and then comes
        // back, so each call toggles it.
        Assert.DoesNotContain("music:", Harness.Do("call switchAudio", "show"));
        Assert.Contains("music: musics[", Harness.Do("call switchAudio", "show"));
        Harness.Do("call switchEffect");
        Assert.False(StateManager.Instance.effectOn);
        // Checked last so that it covers every step above.
        Harness.NoExceptions();
    }

    [Fact]
    public void IntroBackgroundMovesBlinksAndReplacesShipsAfterALap()
    {
        Harness.Boot("1intro");
        Harness.Do("wait 1");
        Transform light = Engine.Find("Light").transform, sky = Engine.Find("SkyCamera").transform;
        Vector3 light0 = light.position;
        float yaw0 = sky.eulerAngles.y;
        MovingShip mover = Engine.Find("MovingShips").GetComponent<MovingShip>();
        GameObject ship = mover.transform.GetChild(0).gameObject;
        mover.speed = 100f;                         // a lap (angle 360 down to 0) in 3.6 s
        GameObject label = Engine.Find("LabelNew");
        int toggles = 0;
        for (int i = 0; i < 240; i++)               // 4 s
        {
            bool was = label.activeSelf;
            Engine.Frame();
            if (label.activeSelf != was) toggles++;
        }
        // 4 s at one flip per 0.66 s gives about 6 flips; the range allows one either way,
        // depending on where the first flip lands.
        Assert.InRange(toggles, 5, 7);              // every 0.66 s
        Assert.NotEqual(light0, light.position);
        // The light must stay 10 units from (0, 0, -10), to 2 decimals, so it moves on a sphere of
        // radius 10 around that point.
        Assert.Equal(10f, Vector3.Distance(light.position, new Vector3(0, 0, -10)), 2);
        Assert.True(sky.eulerAngles.y > yaw0);
        // The first ship converts to false once destroyed; one child remains, on layer 10, so a
        // new ship has taken its place after the lap.
        Assert.False(ship);
        Assert.Equal(1, mover.transform.childCount);
        Assert.Equal(10, mover.transform.GetChild(0).gameObject.layer);
        Harness.NoExceptions();
    }

    [Fact]
    public void IntroDragTurnsPlanetOrbitShipFliesBackAndLogoTakesAlpha()
    {
        Harness.Boot("1intro");
        Harness.Do("wait 1", "drag PlanetGreen 3 3");
        Rigidbody planet = Engine.Find("PlanetGreen").GetComponent<Rigidbody>();
        Assert.True(planet.angularVelocity.y > 0f && planet.angularVelocity.x < 0f);   // dragged left and down

        Transform orbit = Engine.Find("Orbit").transform, ship = Engine.Find("OrbitShip").transform;
        // The target lies 40 units along z from the orbit; away points from the target to the ship
        // and is taken before the flight starts.
        Vector3 target = orbit.position + new Vector3(0, 0, 40), away = ship.position - target;
        orbit.GetComponent<SimpleOrbit>().flyTo(target);
        // flyTo detaches the ship at once, so it has no parent right after the call.
        Assert.Null(ship.parent);
        Harness.Do("wait 2");
        Assert.True(Vector3.Dot(ship.forward, away.normalized) > 0.9f);              // it turns to face away from the target
        Harness.Do("wait 8");
        // Ten seconds after flyTo, the orbit must be within 3 units of the target, with the ship
        // its child again at about (10, 0, 0) locally.
        Assert.True(Vector3.Distance(orbit.position, target) <= 3f);
        Assert.Same(orbit, ship.parent);
        Assert.True(Vector3.Distance(ship.localPosition, new Vector3(10, 0, 0)) < 0.5f);

        Harness.Do("call credits", "wait 0.5");
        GameObject logo = Engine.Find("Logo");
        logo.GetComponent<AnimatedAlpha>().alpha = 0.25f;                              // as its animation does
        Harness.Do("wait 0.1");
        // Read through sharedMaterial, which in the stub Renderer also returns the per-renderer
        // instance once material has been read, so writing through either passes.
        Assert.Equal(0.25f, logo.GetComponent<MeshRenderer>().sharedMaterial.color.a);
        Harness.NoExceptions();
    }

    [Fact]
    public void EscapeQuitsAndProfilePrintsItsTimers()
    {
        Harness.Boot("1intro");
        Harness.Do("wait 2");
        // Two seconds in, the log must already hold this line and still no profile results.
        Assert.Contains("2 + 2 = 4", Engine.Log);
        Assert.DoesNotContain("Profile results:", Engine.Log);
        Harness.Do("key Escape");
        Assert.True(Engine.QuitRequested);
        // Escape must request quit and print both profile timers; the Game timer must show a
        // nonzero total.
        Assert.Contains(Engine.Log, l => l.StartsWith("Profile Start: "));
        Assert.Contains(Engine.Log, l => l.StartsWith("Profile Game: ") && !l.Contains("total 0.000"));
    }

    [Fact]
    public void SingletonsKeepOneInstance()
    {
        // Plain needs no boot: two reads give the same instance.
        Assert.Same(Plain.Instance, Plain.Instance);
        Harness.Boot("1intro");
        Keeper first = SceneKit.Make("Keeper1", null, typeof(Keeper)).GetComponent<Keeper>();
        // Keeper1 is made in the intro scene and outlives the load; Keeper2, made after it, must
        // be destroyed within 0.1 s, and Instance stays the first.
        Engine.LoadScene("2levelselect");
        Keeper second = SceneKit.Make("Keeper2", null, typeof(Keeper)).GetComponent<Keeper>();
        Harness.Do("wait 0.1");
        Assert.True(first);
        Assert.False(second);
        Assert.Same(first, Keeper.Instance);
    }

    [Fact]
    public void GameGravityWallsShadowsSelectionLightAndPowerUps()
    {
        Harness.Boot("3game");
        Harness.Do("wait 3");
        Transform gravity = Engine.Find("Gravity").transform;
        Vector3 g0 = gravity.position;
        Harness.Do("wait 1");
        Vector3 g = gravity.position;
        Assert.NotEqual(g0, g);
        // Gravity moves on an ellipse centred at (-0.5, 0) with half-axes 0.33 in x and 0.25 in y;
        // for example g = (-0.17, 0) gives ((0.33) / 0.33)^2 + 0 = 1, to three decimals.
        Assert.Equal(1f, Mathf.Pow((g.x + 0.5f) / 0.33f, 2) + Mathf.Pow(g.y / 0.25f, 2), 3);

        GameObject shape = Engine.Find("1");
        // Tapping shape "1" must parent "The Light" to it, with a red channel of 1.
        Harness.Do("tap 1", "wait 0.5");
        GameObject light = Engine.Find("The Light");
        Assert.Same(shape.transform, light.transform.parent);
        Assert.Equal(1f, light.GetComponent<Light>().color.r, 2);

        // One frame after the shape is turned 135 degrees about z, the shadow sim must have
        // recoloured the side materials of its renderer; indices 1 to 3 are checked.
        shape.transform.rotation = Quaternion.Euler(0, 0, 135);
        Engine.Frame();
        Material[] sides = shape.GetComponentsInChildren<TileShadowSim>()[0].GetComponent<Renderer>().materials;
        Assert.Equal(0.5f, sides[2].color.r, 3);   // top
        Assert.Equal(1f, sides[1].color.r, 3);     // left
        Assert.Equal(0f, sides[3].color.r, 3);     // right

        // a body thrown at a wall is halved on contact, once
        GameObject wall = Engine.Find("WallLeft"), body = new GameObject("Body");
        body.AddComponent<BoxCollider>();
        Rigidbody rb = body.AddComponent<Rigidbody>();
        rb.useGravity = false;
        body.transform.position = wall.transform.position + new Vector3(8f, 0f, 0f);
        rb.velocity = new Vector3(-4f, 0f, 0f);
        Harness.Do("wait 3");
        // At 4 units a second from 8 units away, contact comes in about 2 s; one halving gives -2,
        // while a second would give -1.
        Assert.Equal(-2f, rb.velocity.x, 3);

        // showMe must start the showClip effect and leave the magnet button at its TweenPosition
        // from point.
        string screen = Harness.Do("call showMe", "show");
        Assert.Contains("effect: showClip", screen);
        GameObject magnet = Engine.Find("ButtonMagnet");
        Assert.Equal(magnet.GetComponent<TweenPosition>().from, magnet.transform.localPosition);
        Harness.NoExceptions();
    }

    [Fact]
    public void SkinListTurnsTheSky()
    {
        Harness.Boot("2levelselect");
        Harness.Do("wait 1", "call shopItems", "wait 0.5");
        Transform sky = Engine.Find("SkyCamera").transform;
        Vector3 f0 = sky.forward;
        Engine.Find("Skins").GetComponent<UIPanel>().clipOffset = new Vector2(300, 0);   // the list dragged by one skin
        Engine.Frame();
        Vector3 f1 = sky.forward;
        // Forward vectors have unit length, so a dot of 0 to one decimal means about 90 degrees
        // between them.
        Assert.Equal(0f, f0.x * f1.x + f0.y * f1.y + f0.z * f1.z, 1);                   // a quarter turn
        Harness.NoExceptions();
    }

    [Fact]
    public void InventoryEquipsAtStartOnClickAndBySlot()
    {
        Harness.Boot("inventory");
        Harness.Do("wait 0.5");
        GameObject character = Engine.Find("Character");
        // After startup EquipItems must be gone while the weapon and body slots already hold the
        // Sword and the Chain Mail.
        Assert.Null(character.GetComponent<EquipItems>());
        InvEquipment eq = character.GetComponent<InvEquipment>();
        InvGameItem sword = eq.GetItem(InvBaseItem.Slot.Weapon);
        Assert.Equal("Sword", sword.baseItem.name);
        Assert.Equal("Chain Mail", eq.GetItem(InvBaseItem.Slot.Body).baseItem.name);
        Assert.Contains("label Slot Weapon/Label: " + sword.name, Harness.Do("show"));

        InvBaseItem.Slot[] slots = { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield, InvBaseItem.Slot.Body, InvBaseItem.Slot.Shoulders,
                                     InvBaseItem.Slot.Bracers, InvBaseItem.Slot.Boots, InvBaseItem.Slot.Trinket };
        // Snapshots all seven slots; after the tap exactly one slot item must differ, and its base
        // item must come from the first database list.
        InvGameItem[] before = slots.Select(eq.GetItem).ToArray();
        Harness.Do("tap EquipRandomItem");
        InvGameItem added = slots.Select(eq.GetItem).Except(before).Single();
        Assert.Contains(added.baseItem, InvDatabase.list[0].items);

        // The sword is read again because the random equip may have replaced it.
        sword = eq.GetItem(InvBaseItem.Slot.Weapon);
        Assert.DoesNotContain("Slot Weapon/Label", Harness.Do("tap Slot Weapon", "show"));   // taken in hand
        InvGameItem shield = eq.GetItem(InvBaseItem.Slot.Shield);
        Harness.Do("tap Slot Shield");                                                         // not its slot
        Assert.Same(shield, eq.GetItem(InvBaseItem.Slot.Shield));
        // Tapping the weapon slot with the sword in hand must put that same item back.
        Harness.Do("tap Slot Weapon");
        Assert.Same(sword, eq.GetItem(InvBaseItem.Slot.Weapon));
        Harness.NoExceptions();
    }
}
