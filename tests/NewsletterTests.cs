// The newsletter form of the start screen (MailChimpUI) and the in-game address box
// (PuzzleManager.postEmailAddress), both answered by the in-memory MailChimpCore list.
using UnityEngine;
using Xunit;

public class NewsletterTests
{
    const string Incomplete = "did you fill out the whole form?";
    const string Registered = "you're already registered";

    [Fact]
    public void FormValidatesSignsUpAndKnowsARegisteredAddress()
    {
        Harness.Boot();
        Harness.Do("wait 5", "type First Name Ann", "click Sign Up!", "wait 1");
        string screen = Harness.Do("show");
        Assert.Contains(Incomplete, screen);
        Assert.DoesNotContain("Sign Up!", screen);                       // the alert hides the form
        Harness.Do("wait 2.5", "type Last Name Lee", "type Email @example.org", "click Sign Up!", "wait 1");
        Assert.Contains(Incomplete, Harness.Do("show"));                 // '@' must follow a first character
        Harness.Do("wait 2.5", "type Email ann@example.org", "click Sign Up!");
        Assert.Contains("gui Label: Sit Tight", Harness.Do("show"));
        Assert.Contains("We'll be in touch", Harness.Do("wait 0.5", "show"));
        Assert.DoesNotContain("Sign Up!", Harness.Do("wait 3", "show")); // no level to load: the form stays hidden

        // back on the start screen (a new form) the same address is already on the list
        Harness.Do("call pickDifficulty", "wait 10", "call backToUniverse", "wait 5", "call stop", "wait 5");
        Harness.Do("type First Name Ann", "type Last Name Lee", "type Email ann@example.org", "click Sign Up!");
        int shown = 0;
        for (int i = 0; i < 210; i++, Engine.Frame())                    // 3.5 s
            if (Harness.Do("show").Contains(Registered)) shown++;
        Assert.True(shown >= 180, "shown " + shown);                    // the answer keeps its three seconds (180 frames)
        Assert.Contains("Sign Up!", Harness.Do("show"));
        Harness.NoExceptions();
    }

    [Fact]
    public void SuccessLoadsTheLevelAfterThreeSeconds()
    {
        Harness.Boot();
        Harness.Do("wait 5");
        Engine.Find("MailChimp").GetComponent<MailChimpUI>().loadLevelOnSuccess = "2levelselect";
        Harness.Do("type First Name Ann", "type Last Name Lee", "type Email ann@example.org", "click Sign Up!", "wait 2.9");
        Assert.Equal("1intro", Engine.CurrentScene);
        Harness.Do("wait 0.2");
        Assert.Equal("2levelselect", Engine.CurrentScene);
    }

    [Fact]
    public void GameBoxShowsEachAnswerForFiveSecondsThenItsOldText()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5", "call pause", "type LabelEmail bo@example.org", "call postEmailAddress");
        UILabel status = Harness.Manager<PuzzleManager>().labelEmailStatus;
        Assert.Contains("We'll be in touch", status.text);
        Harness.Do("call resume", "wait 4.9");                            // the alert waits in game time
        Assert.Contains("We'll be in touch", status.text);
        Harness.Do("wait 0.2");
        Assert.Equal("", status.text);
        Harness.Do("call pause", "call postEmailAddress", "call resume", "wait 4.9");
        Assert.Contains(Registered, status.text);
        Harness.Do("wait 0.2");
        Assert.Equal("", status.text);
        Harness.Do("call pause", "type LabelEmail", "call postEmailAddress");   // the list refuses an empty address
        Assert.Contains("There was a problem with your submission", status.text);
        Harness.NoExceptions();
    }
}
