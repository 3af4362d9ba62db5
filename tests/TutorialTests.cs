/*
 * Plays the prologue from the title, clicking each hint once the tutorial's process counter
 * reaches its step. It checks the money, item and texts at the deal and at the day's end. Menu
 * then returns to the title, and no exception may have been logged.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 4: the prologue's 23 steps, played as the hints ask.</summary>
public class TutorialTests : Play
{
    static TutorialManager Tutorial => Object.FindObjectOfType<TutorialManager>();

    /// <summary>
    /// Waits for the step, then 1.2 s more before the next click.
    /// </summary>
    static void Step(int n)
    {
        WaitUntil(() => Tutorial.process == n);
        Wait(1.2f);
    }

    [Fact]
    public void TheStepsRunToTheEndAndMenuGoesBackToTitle()
    {
        Load("Title");
        Click("Prologue");
        WaitUntil(() => Engine.Scene == "TutorialScene");
        Wait(0.5f);
        Click("Day Start Button");
        Step(1);
        // A second click before the step runs is not heard.
        Click("Hint 1");
        Wait(0.1f);
        Click("Hint 1");
        Wait(1);
        // The two clicks advance the tutorial only once, so the process is 2, not 3.
        Assert.Equal(2, Tutorial.process);
        foreach (int n in new[] { 2, 3, 4 })
        {
            Step(n);
            Click("Hint " + n);
        }
        Step(5);
        Click("Door Sign");
        foreach (int n in new[] { 6, 7, 8, 9 })
        {
            Step(n);
            Click("Hint " + n);
        }
        Step(11);
        Assert.Equal("반갑습니다. Old Phone를 팔러 왔어요. 한번 살펴 봐 주시겠어요? ", Text("Dialogue"));
        Click("Hint 11");
        Step(12);
        // The offer goes down three times until its down button disappears, then up four times
        // until the up button disappears at 5500.
        for (int i = 0; i < 3; i++)
            Click("Down (1)");
        Assert.Null(Find("Down (1)"));
        Click("Offer");
        Step(13);
        for (int i = 0; i < 4; i++)
            Click("Up (1)");
        Assert.Null(Find("Up (1)"));
        Assert.Equal("5500", Text("Owner mask Offer"));
        Click("Offer");
        Step(14);
        Click("Tutorial Accept");
        Step(15);
        // Buying at 5500 leaves 50,000 − 5500 = 44,500 and puts the phone in the player's first
        // slot.
        Assert.Equal(44500, Player.money);
        Assert.Same(Find("Old Phone").GetComponent<Item>(), Player.inventory.items[0]);
        foreach (int n in new[] { 15, 16, 17 })
        {
            Step(n);
            Click("Hint " + n);
        }
        Step(18);
        Click("Inventory Item(Clone)");
        Wait(0.1f);
        Click("Inventory Item(Clone)");
        Wait(1);
        Assert.Equal(19, Tutorial.process);
        Step(19);
        Click("Hint 19");
        Step(21);
        Assert.Equal(3, Days.process);
        // Day 1's rent of 800 takes money from 44,500 to 43,700 at the day's end.
        Assert.Equal(43700, Player.money);
        Assert.Equal("1일차 가게 대여료(800)가 지불되었습니다", Alarm.text);
        Click("Hint 21");
        Step(23);
        Assert.Equal(new[] { "OpeningReceipt", "OpeningBinoculars", "OpeningSignTransition" }, Find("Opening UI").GetComponent<Animation>().played.FindAll(c => c.StartsWith("OpeningR") || c.StartsWith("OpeningB") || c.StartsWith("OpeningSignT")));
        WaitUntil(() => Tutorial.process == 24);
        Click("Menu");
        Wait(0.1f);

        Assert.Equal("Title", Engine.Scene);
        NoErrors();
    }
}
