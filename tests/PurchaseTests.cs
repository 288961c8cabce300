// Purchases through the billing stand-in: fulfilment on each scene's manager, saving, the
// thank-you panels, and restore.
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
    /// <summary>
    /// Expression-bodied, so each access reads the current singleton, including the new one after a
    /// restart.
    /// </summary>
    static StateManager S => StateManager.Instance;
    /// <summary>
    /// Keeps only the first line of the "show" output that starts with "panels:", so panel names
    /// are not matched against other screen text; First throws if the line is missing.
    /// </summary>
    static string Panels() => Harness.Do("show").Split('\n').First(l => l.StartsWith("panels:"));

    [Fact]
    public void KitBoughtInTheGameIsAddedSavedAndThanked()
    {
        Harness.Boot();
        Harness.Do("wait 5", "call pickDifficulty", "wait 8", "tap 0", "wait 6");
        Assert.Equal("3game", Engine.CurrentScene);
        // Counts are taken before buying so the grant is checked as a difference: a survival kit
        // adds 3 magnets, 10 statics and 1 spaceship and turns power-ups on.
        int magnets = S.availableMagnets, statics = S.availableStatics, ships = S.availableSpaceship;

        // Makes only the next purchase succeed; without this call a purchase fails, as the word
        // galaxies test shows.
        Unibiller.CompleteNextPurchaseForTest();
        Harness.Manager<PuzzleManager>().buySurvivalKit();   // the demo hides the buy buttons
        // A single frame is enough for the success to be logged, the thanks panel to open and the
        // counts to change.
        Engine.Frame();
        Assert.Contains("Purchase OK: " + MonetizationManager.productid_survivalkit, Engine.Log);
        Assert.Contains("ModalWindowThanksYourPowerUpsAreNowLoaded", Panels());
        // The thanks panel pauses the game at time scale 0, and "resume" brings back 1 and the
        // in-game panel.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal((magnets + 3, statics + 10, ships + 1, true),
                     (S.availableMagnets, S.availableStatics, S.availableSpaceship, S.powerups));

        Harness.Do("call resume");
        string panels = Panels();
        Assert.DoesNotContain("ModalWindowThanksYourPowerUpsAreNowLoaded", panels);
        Assert.Contains("PanelInGame", panels);
        Assert.Equal(1f, Time.timeScale);
        Harness.NoExceptions();

        // Restarting with fresh: false keeps saved data, so equal counts after the reboot prove
        // the grant was written to the save and not only held in memory.
        Harness.Boot(fresh: false);
        Harness.Do("wait 3");
        Assert.Equal((magnets + 3, statics + 10, ships + 1, true),
                     (S.availableMagnets, S.availableStatics, S.availableSpaceship, S.powerups));
    }

    [Fact]
    public void WordGalaxiesUnpaidGrantNothingPaidAreOwnedSavedAndThanked()
    {
        Harness.Boot();
        Harness.Do("wait 5", "call pickDifficulty", "wait 8", "call backToUniverse", "wait 2", "call shop");
        Assert.Equal("2levelselect", Engine.CurrentScene);

        // Nothing has been armed yet, so this call fails: it logs the failure, opens no thanks
        // panel and records no purchase.
        Harness.Manager<PuzzleManagerLevelSelect>().IAPWordActivator();
        Assert.Contains("Purchase failed: " + MonetizationManager.productid_wordsgalaxies, Engine.Log);
        Assert.DoesNotContain("ModalWindowThanksForPurchase", Panels());
        Assert.False(S.hasPurchasedSomething());

        Unibiller.CompleteNextPurchaseForTest();
        Harness.Manager<PuzzleManagerLevelSelect>().IAPWordActivator();
        Assert.Contains("ModalWindowThanksForPurchase", Panels());
        Assert.True(S.wordsgalaxies);

        Harness.Do("call quitModalWindowThankYouPurchase");
        string panels = Panels();
        Assert.DoesNotContain("ModalWindowThanksForPurchase", panels);
        Assert.Contains("PanelUniverse", panels);
        Harness.NoExceptions();

        Harness.Boot(fresh: false);
        Harness.Do("wait 3");
        Assert.True(S.wordsgalaxies);
    }

    [Fact]
    public void RestoreGrantsEachRecordedPurchaseOnce()
    {
        Harness.Boot();
        Harness.Do("wait 5", "call pickDifficulty", "wait 8", "call shopItems");
        Assert.Equal("4system", Engine.CurrentScene);
        Unibiller.CompleteNextPurchaseForTest();
        Harness.Manager<PuzzleManagerSystem>().buyBuilderKit();
        Assert.Contains("ModalWindowThanksForPurchase", Panels());
        Harness.Do("call quitModalWindowThankYouPurchase", "call backToUniverse", "wait 2", "call stop", "wait 3");
        Assert.Equal("1intro", Engine.CurrentScene);
        int magnets = S.availableMagnets, statics = S.availableStatics, ships = S.availableSpaceship;

        // The builder kit grants 15 magnets, 50 statics and 5 spaceships; restore grants it once
        // more, measured from the counts taken after the purchase, and leaves the word galaxies
        // unowned because they were never bought.
        Harness.Do("call options", "call restoreIAP");
        Assert.Contains("ModalWindowThanksForPurchase", Panels());
        Assert.Equal((magnets + 15, statics + 50, ships + 5),
                     (S.availableMagnets, S.availableStatics, S.availableSpaceship));
        Assert.False(S.wordsgalaxies);
        Harness.NoExceptions();
    }
}
