/*
 * Starts games from the title scene and checks what each button leads to. It covers a new game's
 * agents and items, the loading screen's progress, and a continued save with its agents, items and
 * daily profit. It also covers quitting and the time of the last save. Saves come from
 * Play.WriteSave or from a day played to its end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1, 2, 3, 5 and 6: what starts from the title.</summary>
public class TitleTests : Play
{
    [Fact]
    public void NewGameMakesAgentsHandsOutItemsAndOpensDayOne()
    {
        NewGame();

        Assert.Equal(new[] { "Guest 0", "Guest 1", "Guest 2", "Guest 3" }, GameObject.FindGameObjectsWithTag("Guest").Select(g => g.name));
        Assert.Equal(new[] { "Player(Owner)", "Owner 0", "Owner 1", "Owner 2" }, GameObject.FindGameObjectsWithTag("Owner").Select(g => g.name));
        Wait(0.5f);
        // Two items a guest, made once.
        Item[] items = Object.FindObjectsOfType<Item>();
        // There are eight items, two per guest, each named by a number and one of four kinds.
        Assert.Equal(8, items.Length);
        Assert.All(items, i => Assert.Matches(@"^\d+_(cup|watch|radio|lamp)$", i.name));
        Assert.All(items, i => Assert.NotNull(i.Holder.GetComponent<Guest>()));
        Assert.Equal("Day 1", Text("Day Number"));
        Assert.Equal("50,000", Text("Money"));
    }

    [Fact]
    public void LoadingScreenClimbsThenShowsTheAskedForScene()
    {
        Load("Title");
        Click("Start");
        WaitUntil(() => Engine.Scene == "LoadingScene");
        List<int> shown = new List<int>();
        while (Engine.Scene == "LoadingScene")
        {
            Engine.Frame();
            // Frames without the percent text are skipped. The shown percentages must never fall,
            // must start below 10 and must reach at least 99 before MainScene.
            Match m = Regex.Match(Find("Percent")?.GetComponent<Text>().text ?? "", @"^공사 완료까지 (\d+)%$");
            if (m.Success)
                shown.Add(int.Parse(m.Groups[1].Value));
        }

        Assert.Equal(shown.OrderBy(p => p), shown);
        Assert.True(shown.First() < 10 && shown.Last() >= 99, string.Join(",", shown));
        Assert.Equal("MainScene", Engine.Scene);
    }

    [Fact]
    public void ContinueBringsBackTheSavedDayAgentsAndMoney()
    {
        WriteSave(7, 12345);
        Continue();

        Assert.Equal("Day 7", Text("Day Number"));
        Assert.Equal("12,345", Text("Money"));
        Owner rival = Find("Owner 2").GetComponent<Owner>();
        // Owner 2 is index 3 in WriteSave: abilities 1 + 3 = 4, money 5000 + 3 and deal count 3.
        // Guest 3 likewise gets 2 + 3 = 5, 1000 × 3 and 10 + 3.
        Assert.Equal(4, rival.abilities.appraisal.level);
        Assert.Equal(5003, rival.money);
        Assert.Equal(3, rival.dealCount);
        Guest guest = Find("Guest 3").GetComponent<Guest>();
        Assert.Equal(5, guest.abilities.stockMax.level);
        Assert.Equal(3000, guest.money);
        Assert.Equal(13, guest.dealCount);
    }

    [Fact]
    public void ContinueBringsBackTheBoughtItemAndKeepsEachDaysMoney()
    {
        NewGame();
        OpenShopForGuest();
        Appraise();
        Item bought = Buy();
        // Day 1 is played to its end so that the game saves the bought item and the day's money.
        WaitUntil(() => Days.process == 3, 370);
        Wait(2);
        (string name, float condition, int money) = (bought.name, bought.Condition, Player.money);

        Continue();
        // The item comes back in the player's first slot, held by the player and listed by no
        // guest.
        Item item = Player.inventory.items[0];
        Assert.Equal((name, condition), (item.name, item.Condition));
        Assert.Same(Player.gameObject, item.Holder);
        Assert.DoesNotContain(Object.FindObjectsOfType<Guest>(), guest => guest.inventory.items.Contains(item));
        Assert.Equal("1/1", Text("Item Num"));
        Assert.Same(item, Find("Inventory Item(Clone)").GetComponent<InventoryItem>().item);

        Click("Day Start Button");
        WaitUntil(() => Days.process == 3, 370);
        Wait(0.5f);
        // Profit holds the player's money at the end of each day: day 1's first, then day 2's.
        Assert.Equal(new[] { money, Player.money }, Object.FindObjectOfType<DataManager>().endingData.profit);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Load("Title");
        Click("Exit");

        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void TitleShowsTheTimeOfTheLastSave()
    {
        WriteSave(3, 100);
        Load("Title");

        Assert.Equal("2026-12-01 09:30:00", Text("record"));
    }
}
