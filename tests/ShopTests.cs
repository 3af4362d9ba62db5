/*
 * Drives the owner's own acts, the inventory panel, sound and cursor feedback, and item ageing
 * through a new or continued game. The tests assert on standing, money, UI state and the animation
 * clips played. Durations are measured by Play's waits in game seconds, so an act that lasts about
 * ten seconds shows up as a wait of that length.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 10, 13, 21 and 22: the owner's own acts, the inventory, feedback and ageing items.</summary>
public class ShopTests : Play
{
    [Fact]
    public void OwnActsChangeStandingGatherFactsRepairAndSellOffWhileBusy()
    {
        NewGame();
        Click("Day Start Button");
        // Action 1 adds 0.2 reputation to the starting 2 and 0.2 morality, then keeps the player
        // busy. After 5 s it still cannot act and the cursor shows a percent timer; after about
        // ten seconds in all it can act again.
        Click("Action 1");
        Assert.Equal(2.2f, Player.status.reputation, 3);
        Wait(0.1f);
        Assert.Equal("명성 +0.2" + System.Environment.NewLine + "도덕 +0.2", Alarm.text);
        Wait(5);
        Assert.False(Player.state.actAble);
        Assert.Matches(@"^\d+%$", Text("Cursor Timer"));
        Assert.StartsWith("glass", Cursor.current.name);
        Wait(5.1f);
        Assert.True(Player.state.actAble);

        // Action 2 trades 0.5 morality for 0.5 reputation, raising reputation to 2.7.
        Click("Action 2");
        Assert.Equal(2.7f, Player.status.reputation, 3);
        Wait(0.1f);
        Assert.Equal("명성 +0.5" + System.Environment.NewLine + "도덕 -0.5", Alarm.text);
        Wait(10.1f);

        // Action 3 gathers facts: at least one known status of a guest or owner differs from 1.
        Click("Action 3");
        Assert.Contains(Player.ownerInfo.Concat(Player.guestInfo), s => s.morality != 1 || s.service != 1 || s.reputation != 1);
        Wait(10.1f);

        Item item = GiveItem();
        float condition = item.Condition;
        // Action 4 raises the given item's condition by 1.
        Click("Action 4");
        Assert.Equal(condition + 1, item.Condition, 2);
        Wait(10.1f);

        int price = item.Price;
        // Action 5 pays price × 1.1 at once; by the end of the act the item is gone and the player
        // can act again.
        Click("Action 5");
        Assert.Equal(50000 + (int)(price * 1.1f), Player.money);
        Wait(5.1f);
        Assert.False(item);
        Assert.Equal(0, Player.inventory.itemCount);
        Assert.True(Player.state.actAble);
    }

    [Fact]
    public void InventoryShowsSlotsDetailsPicksScrollsAndSlides()
    {
        WriteSave(2, 20000);
        Continue();
        // Level 1 buys a second inventory slot, hence 2/2 once two items are given.
        Click("Level 1");
        Click("Day Start Button");
        Item first = GiveItem();
        Item second = GiveItem();
        Wait(0.1f);
        Assert.Equal("2/2", Text("Item Num"));
        Assert.Equal(2, Object.FindObjectsOfType<InventoryItem>().Length);

        // Hovering the first slot shows a pop-up with the item's name and four value lines. A
        // click picks the item, and a click on the panel plays the pop-up's up and down clips.
        Hover("Inventory Item(Clone)");
        Assert.Equal(first.name, Text("Item Name"));
        Assert.Equal(4, Text("Item Value").Split(System.Environment.NewLine).Length);
        Assert.Equal(1f, Find("PopUp Info").GetComponent<CanvasGroup>().alpha);
        Click("Inventory Item(Clone)");
        Assert.Same(first, Player.itemPick);
        Click("Panel");
        Assert.Equal(new[] { "InventoryIconPOPUP", "InventoryIconPOPDOWN" }, Find("PopUp Icon").GetComponent<Animation>().played);

        // At first only the right arrow shows. Hovering it slides the slots left, after which only
        // the left arrow shows.
        Assert.Null(Find("ArrowL"));
        Hover("ArrowR");
        Wait(0.5f);
        Assert.True(((RectTransform)Find("Slot Head").transform).anchoredPosition.x < 0);
        Assert.Null(Find("ArrowR"));
        Assert.NotNull(Find("ArrowL"));

        Click("Inventory");
        Click("Inventory");
        Assert.Equal(new[] { "InventoryUp", "InventoryDown" }, Find("Inventory").GetComponent<Animation>().played);
        Assert.Equal(0f, Find("PopUp Info").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void SoundsMuteCursorsChangeClockSpeedsUpAndDeskTakesClicksOnlyInADeal()
    {
        NewGame();
        AudioSource bgm = Find("BGM 3").GetComponent<AudioSource>(), effect = Find("Click Effect").GetComponent<AudioSource>();
        Click("BGM Check");
        Click("Effect Check");
        Assert.True(bgm.mute && effect.mute);
        Click("BGM Check");
        Click("Effect Check");
        Assert.False(bgm.mute || effect.mute);

        // Hover and click each play their sound once, and the hover changes the cursor; Leave ends
        // the hover.
        Hover("Action 1");
        Assert.Equal(1, Find("Hover Effect").GetComponent<AudioSource>().plays);
        Assert.Equal("cursor down", Cursor.current.name);
        Click("Action 1");
        Assert.Equal(1, effect.plays);
        Engine.Leave();

        Click("Day Start Button");
        AudioSource tick = Find("Clock").GetComponent<AudioSource>();
        // Hovering the clock greys it and shows its timer at full volume; leaving hides the timer.
        Hover("Clock");
        Assert.Equal(new Color(0.6f, 0.6f, 0.6f), Find("Clock").GetComponent<SpriteRenderer>().color);
        Assert.Equal(1f, Find("Clock Timer").GetComponent<Text>().color.a);
        Assert.Equal(1f, tick.volume);
        Engine.Leave();
        Assert.Equal(0f, Find("Clock Timer").GetComponent<Text>().color.a);

        Assert.False(Find("Item on Desk").GetComponent<Image>().raycastTarget);
        Click("Door Sign");
        WaitUntil(() => Player.state.onBusiness);
        Wait(0.1f);
        Assert.True(Find("Item on Desk").GetComponent<Image>().raycastTarget);

        // Past 331 s of play the clock ticks at double pitch, and 20 s later at triple pitch.
        WaitUntil(() => Days.playTime > 331, 340);
        Assert.Equal(2f, tick.pitch);
        Wait(20);
        Assert.Equal(3f, tick.pitch);
    }

    [Fact]
    public void ItemPriceIsItsStatsMultipliedAndItsConditionFallsDuringBusiness()
    {
        NewGame();
        Item[] items = Object.FindObjectsOfType<Item>();
        float[] conditions = items.Select(item => item.Condition).ToArray();
        // Conditions hold before the day starts and fall by 0.1 over ten seconds of business. The
        // price is the truncated product of popularity, model year, rarity and condition.
        Wait(5);
        Assert.Equal(conditions, items.Select(item => item.Condition));

        Click("Day Start Button");
        Wait(10);
        // Each item falls 0.1, but one that its holder repaired meanwhile.
        int[] fallen = Enumerable.Range(0, items.Length).Where(i => items[i].Condition < conditions[i]).ToArray();
        Assert.NotEmpty(fallen);
        foreach (int i in fallen)
            Assert.Equal(conditions[i] - 0.1f, items[i].Condition, 2);
        Assert.Equal((int)(items[0].Popularity * items[0].ModelYear * items[0].Rarity * items[0].Condition), items[0].Price);
    }
}
