using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 7 and 8: the opening of a day, and opening the shop.</summary>
public class OpeningTests : Play
{
    [Fact]
    public void UpgradesFromDayTwoPayLevelTimesTenThousand()
    {
        WriteSave(2, 25000);
        Continue();
        // The cost is level × 10000, so level 1 costs 10000.
        Assert.Equal(new[] { "1", "→2", "$10,000" }, new[] { Text("Level 1 Lv"), Text("Level 1 Next"), Text("Level 1 Cost") });

        Hover("Level 1");
        Assert.Equal("보관함 크기", Text("Information Title"));
        Assert.StartsWith("보관함 크기는 가지고 있을 수 있는 물품의 갯수와 같습니다.", Text("Information Level UP"));
        Click("Level 1");
        Wait(0.1f);

        // 25000 - 10000 leaves 15000, and level 2 then costs 20000.
        Assert.Equal("15,000", Text("Money"));
        Assert.Equal(new[] { "2", "→3", "$20,000" }, new[] { Text("Level 1 Lv"), Text("Level 1 Next"), Text("Level 1 Cost") });
        Assert.Equal("0/2", Text("Item Num"));
        Assert.Equal(2, Player.inventory.items.Length);
        Assert.Equal("보관함 크기 업그레이드", Text("Alarm Text"));
    }

    [Fact]
    public void DayStartRunsTheClockAndTheDoorSignLetsAGuestIn()
    {
        NewGame();
        Click("Day Start Button");
        Wait(1);
        Assert.Equal(2, Days.process);
        Assert.Equal("359sec", Text("Clock Timer"));

        Click("Door Sign");
        // The door opens between 1.9 and 2.1 seconds after the sign is clicked.
        Wait(1.9f);
        Assert.False(Days.openState);
        Wait(0.2f);
        Assert.True(Days.openState);
        WaitUntil(() => Player.guest != null);
        Wait(1.1f);

        Guest guest = Player.guest;
        Item item = Player.transaction.item;
        Assert.Equal("반갑습니다. " + item.name + "를 팔러 왔어요. 한번 살펴 봐 주시겠어요? ", Text("Dialogue"));
        // The bell must ring once per guest.
        Assert.Equal(1, Find("Door Bell").GetComponent<AudioSource>().plays);
        Assert.Equal(guest.name, Text("Guest Name"));
        Assert.Equal(guest.GetComponent<SpriteRenderer>().sprite.name, Find("Profile Image").GetComponent<Image>().sprite.name);
        Assert.Equal(item.name, Text("Object Name"));
        Assert.Equal(1f, Find("Guest O").GetComponent<CanvasGroup>().alpha);

        Click("Door Sign");
        Wait(2.1f);
        Assert.False(Days.openState);
        // Closed stays closed when the last guest is sent out.
        Click("Action 12");
        WaitUntil(() => Player.guest == null);
        Wait(1.1f);
        Assert.False(Days.openState);
    }

    [Fact]
    public void DoorFollowsTheSignThroughRivalsSendOutsARepeatedExitAndTheNextDay()
    {
        NewGame();
        DoorFlip sign = Object.FindObjectOfType<DoorFlip>();
        Guest guest = OpenShopForGuest();
        // The player's guest stays unappraised, so only rivals send guests out.
        for (float waited = 0; waited < 100; waited += Engine.FrameTime)
        {
            Engine.Frame();
            Assert.True(Days.openState && sign.openState, "shut at " + Days.playTime);
        }
        Assert.Contains("exits the Owner ", Log.ToString());

        // Action 12 again during the goodbye sends nobody out twice.
        Click("Action 12");
        Wait(0.5f);
        Click("Action 12");
        // Only one send-out's reputation change must land.
        Assert.Equal(1.7f, Player.status.reputation, 3);
        WaitUntil(() => guest.owner == null);
        // The door shuts while the guest leaves, reopens about a second later, and stays open.
        Assert.False(Days.openState);
        Wait(1.1f);
        Assert.True(Days.openState);
        Wait(2);
        Assert.True(Days.openState);

        WaitUntil(() => Days.process == 3, 370);
        // The day's end turns the sign to closed, and the next day opens it again.
        Assert.False(sign.openState);
        WaitUntil(() => Days.process == 1);
        Click("Day Start Button");
        Click("Door Sign");
        Wait(2.1f);
        Assert.True(Days.openState && sign.openState);
    }

    [Fact]
    public void AGuestSentOutInItsFirstSecondLeavesAndItsVisitCounts()
    {
        NewGame();
        Click("Day Start Button");
        Click("Door Sign");
        WaitUntil(() => Player.guest != null);
        Click("Action 12");
        // Even a send-out in the guest's first second counts the visit.
        Wait(3);

        Assert.Null(Player.guest);
        Assert.Equal("1", Text("Visited time"));
        NoErrors();
    }
}
