/*
 * Checks what survives a restart. Booting with fresh: false keeps the saved preferences, so values
 * set and saved in one run are read back in the next. The tests cover audio settings and level
 * progress up to a reset-all, the Facebook activation that happens only on the first run, and
 * PlayerPrefsSerializer round trips, including its optional handling of types that are not
 * serializable.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Serializable]
    public class Saved { public string name; public int[] counts; }

    /// <summary>
    /// Not marked Serializable, so encoding it throws until handleNonSerializable is switched on.
    /// </summary>
    public class WithVector { public Vector3 pos; public string tag; }

    [Fact]
    public void ProgressAndSettingsSurviveARestartUntilResetAll()
    {
        Harness.Boot();
        // Turns music and effects off, clears the first level through "call success", then quits
        // so the state is saved.
        Harness.Do("wait 3", "call options", "call switchAudio", "call switchFX", "call backOptions",
            "call pickDifficulty", "wait 5", "tap 0", "wait 5", "call success", "wait 10", "quit");
        Assert.Equal(1, StateManager.Instance.getTopLevelCleared(0));

        Harness.Boot(fresh: false);
        // With music off, the intro music does not appear in the screen listing after the restart.
        Assert.DoesNotContain("music: introMusic", Harness.Do("wait 3", "show"));
        StateManager s = StateManager.Instance;
        Assert.False(s.musicOn);
        Assert.False(s.effectOn);
        Assert.Equal(1, s.getTopLevelCleared(0));
        Assert.True(s.getStars(0) > 0);
        Assert.True(s.besttimes[0] > 0);
        // Resets everything and quits; the next boot must show the settings back on and the
        // progress at zero.
        Harness.Do("call options", "call resetAllConfirm", "quit");

        Harness.Boot(fresh: false);
        Harness.Do("wait 3");
        s = StateManager.Instance;
        Assert.True(s.musicOn && s.effectOn);
        Assert.Equal(0, s.getTopLevelCleared(0));
        Assert.Equal(0, s.getStars(0));
        Harness.NoExceptions();
    }

    [Fact]
    public void OnlyTheFirstRunActivatesTheFacebookApp()
    {
        Harness.Boot();
        Harness.Do("wait 3", "quit");
        Assert.Contains("Facebook: ActivateApp", Engine.Log);

        Harness.Boot(fresh: false);
        Harness.Do("wait 3");
        // This boot keeps the first run's saved data, so activation is not logged again.
        Assert.DoesNotContain("Facebook: ActivateApp", Engine.Log);
    }

    [Fact]
    public void SerializerRoundTripsAcrossRunsAndThroughTheSurrogateSelector()
    {
        Harness.Boot("1intro");
        PlayerPrefsSerializer.bf = new BinaryFormatter();
        PlayerPrefsSerializer.Save("saved", new Saved { name = "Ix", counts = new[] { 3, 1 } });
        PlayerPrefs.Save();
        WithVector v = new WithVector { pos = new Vector3(1, 2, 3), tag = "ship" };
        Assert.Throws<SerializationException>(() => PlayerPrefsSerializer.Encode(v));

        Harness.Boot("1intro", fresh: false);
        Saved back = PlayerPrefsSerializer.Load<Saved>("saved");
        Assert.Equal("Ix", back.name);
        Assert.Equal(new[] { 3, 1 }, back.counts);
        // A key that was never saved loads as null rather than throwing.
        Assert.Null(PlayerPrefsSerializer.Load<Saved>("missing"));

        // With this switch on, a type that is not serializable round-trips, keeping both the
        // Vector3 and the string.
        PlayerPrefsSerializer.handleNonSerializable = true;
        WithVector v2 = PlayerPrefsSerializer.Decode<WithVector>(PlayerPrefsSerializer.Encode(v));
        Assert.Equal(v.pos, v2.pos);
        Assert.Equal("ship", v2.tag);

        PlayerPrefs.SetString("saved", PlayerPrefsSerializer.Encode(new Version(1, 2)));   // a stored string of a type the game does not save
        Assert.Throws<SerializationException>(() => PlayerPrefsSerializer.Load<object>("saved"));
    }
}
