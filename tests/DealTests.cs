using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cinemachine;
using Unity.MLAgents.Sensors;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 9, 11, 12, 14 and 15: a deal with a guest in the player's shop.</summary>
public class DealTests : Play
{
    [Fact]
    public void AppraisingAskingAndAcceptingBuysTheItem()
    {
        NewGame();
        Guest guest = OpenShopForGuest();
        Item item = Player.transaction.item;
        Appraise();
        // The owner's first offer is the midpoint of its estimate range.
        Assert.Equal((Player.transaction.appraisedPrice_min + Player.transaction.appraisedPrice_max) / 2, item.transaction.ownerPrice);
        // Both sides observe the price's margin over their lowest estimate, scaled.
        foreach (CharacterAgent agent in new CharacterAgent[] { guest, Player })
        {
            VectorSensor seen = new VectorSensor();
            agent.CollectObservations(seen);
            int min = agent == guest ? guest.transaction.appraisedPrice_min : Player.transaction.appraisedPrice_min;
            // Observation 17 is (price - that side's minimum) / 100000; for example, price 12000
            // with minimum 10000 gives 0.02.
            Assert.Equal((item.transaction.finalPrice - min) / 100000f, seen.observations[17], 5);
        }

        Click("Action 10");
        // Action 10 makes the guest ask for the top of its own estimate.
        Assert.Equal(guest.transaction.appraisedPrice_max, item.transaction.guestPrice);
        item = Buy();

        // The amount charged is read from the alarm, so the check holds for any price.
        int paid = int.Parse(Regex.Match(Alarm.text, @"(\d+)원이 차감됩니다").Groups[1].Value);
        Assert.Equal(50000 - paid, Player.money);
        Assert.Equal(string.Format("{0:#,###}", 50000 - paid), Text("Money"));
        Assert.Contains(item, Player.inventory.items);
        NoErrors();
    }

    [Fact]
    public void AnUpgradeKeepsTheItemsHeldAndAClosedDealIsPaidOnce()
    {
        NewGame();
        OpenShopForGuest();
        Appraise();
        Item first = Buy();
        // This runs through the day's end to the next opening, the only phase where upgrades are
        // taken.
        WaitUntil(() => Days.process == 3, 370);
        WaitUntil(() => Days.process == 1);
        Wait(0.5f);
        foreach (string level in new[] { "Level 1", "Level 1", "Level 4" })
        {
            Click(level);
            Wait(0.1f);
            // Growing the inventory must keep the held item in slot 0.
            Assert.Same(first, Player.inventory.items[0]);
        }
        // Two Level 1 upgrades take the capacity from 1 to 3.
        Assert.Equal("1/3", Text("Item Num"));

        // A worthless item can be bought, and Accept during the guest's goodbye after a deal does
        // nothing.
        OpenShopForGuest();
        Appraise();
        // Zero damage and zero condition make an item priced at 0.
        Object.FindObjectOfType<ItemManager>().NaturalDamage = 0;
        Player.transaction.item.Condition = 0;
        Item second = Buy();
        Assert.Equal(0, second.Price);
        int money = Player.money;
        // Both Accept clicks fall in the goodbye after the deal, so the money must not move.
        Click("Accept");
        Wait(1);
        Click("Accept");
        Wait(2);
        Assert.Equal(money, Player.money);
        Assert.Equal(new[] { first, second, null }, Player.inventory.items);
        NoErrors();
    }

    [Fact]
    public void BargainGaugePreviewsInTenPercentStepsAndOffersUpToTheSociabilityLevel()
    {
        NewGame();
        // No deal yet: nothing to preview.
        Hover("Rate 10");
        Assert.Equal("", Text("Final Price"));
        NoErrors();
        // The rate goes back to 0 so the later prices are not scaled by it.
        Hover("Rate 0");
        OpenShopForGuest();
        Appraise();
        Item item = Player.transaction.item;
        int price = item.transaction.finalPrice;

        Click("Bargain Up");
        Click("Bargain Up");
        // Each step is 10 percent and only previews: for example, 10000 becomes 12000 while the
        // deal's price stays put.
        Assert.Equal((int)(price * 1.2f), Find("Owner mask").GetComponent<UI_moneyGraph>().offerPrice);
        Assert.Equal(price, item.transaction.finalPrice);
        Click("Bargain Offer");
        Assert.Equal((int)(price * 1.2f), item.transaction.ownerPrice);
        Assert.Equal("흠, " + item.transaction.ownerPrice + "요?", Text("Dialogue"));
        // One round is the limit on a new game, so the second offer is turned away.
        Click("Bargain Offer");
        Assert.Equal("이제 떠보는건 그만하시죠.", Text("Dialogue"));

        Hover("Rate 10");
        // The preview is the owner's price times 1.1, cut to an int.
        Assert.Equal(string.Format("{0:#,###}", (int)(item.transaction.ownerPrice * 1.1)), Text("Final Price"));
        Click("Action 10");
        Assert.NotEqual(item.transaction.ownerPrice, item.transaction.finalPrice);
        Wait(0.5f);
        // Switching back to the 0 rate puts the final price back at the owner's offer.
        Click("Rate 0 Toggle");
        Assert.Equal(item.transaction.ownerPrice, item.transaction.finalPrice);
    }

    [Fact]
    public void SheetShowsEstimatesAndCountsAndKeepsThemForAReturningGuest()
    {
        NewGame();
        OpenShopForGuest();
        Assert.Equal("1", Text("Visited time"));
        UI_moneyGraph owner = Find("Owner mask").GetComponent<UI_moneyGraph>(), guestMask = Find("Guest mask").GetComponent<UI_moneyGraph>();
        // The key is guest and item, so a guest returning with a different item is not counted as
        // a return.
        var sheets = new Dictionary<(Guest, Item), (int, int, int, int, int)>();
        var visits = new Dictionary<Guest, int>();

        // Each guest is appraised and sent out, until one comes back with the same item: its counts
        // and estimates come back.
        while (!sheets.ContainsKey((Player.guest, Player.transaction.item)))
        {
            visits[Player.guest] = visits.GetValueOrDefault(Player.guest) + 1;
            Assert.Equal(visits[Player.guest].ToString(), Text("Visited time"));
            Appraise();
            // One appraisal in this visit makes the preserve count 1, and no bargain has been made
            // yet.
            Assert.Equal("1", Text("Preserve time"));
            Assert.Equal("0", Text("Bargain time"));
            sheets[(Player.guest, Player.transaction.item)] = (owner.appraise_min, owner.appraise_max, owner.offerPrice, guestMask.appraise_min, guestMask.appraise_max);
            Assert.Equal(string.Format("{0:#,###}", owner.appraise_min) + System.Environment.NewLine + "최소", Text("Owner mask Min Text"));
            Assert.Equal(owner.offerPrice.ToString(), Text("Owner mask Offer"));

            Click("Action 12");
            WaitUntil(() => Player.guest == null);
            // The 1.1 seconds after arrival give the sheet time to fill before it is read.
            WaitUntil(() => Player.guest != null, 120);
            Wait(1.1f);
        }

        // The returning guest's count is one more than the visits recorded for it.
        Assert.Equal((visits[Player.guest] + 1).ToString(), Text("Visited time"));
        // The preserve count and every estimate carry over from the earlier visit, before any new
        // appraisal.
        Assert.Equal("1", Text("Preserve time"));
        Assert.Equal(sheets[(Player.guest, Player.transaction.item)], (owner.appraise_min, owner.appraise_max, owner.offerPrice, guestMask.appraise_min, guestMask.appraise_max));
    }

    [Fact]
    public void DialogueAlarmsInTheirColoursOnceTheOwnerIsFreeAndMoney()
    {
        NewGame();
        Click("Day Start Button");
        Click("Action 1");
        Wait(0.1f);
        // Action 1 adds 0.2 to both reputation and morality, and a gain is shown in green.
        Assert.Equal("명성 +0.2" + System.Environment.NewLine + "도덕 +0.2", Alarm.text);
        Assert.Equal(new Color(0f, 0.6f, 0f), Alarm.color);
        Assert.Null(Find("Alarm Text"));
        Wait(10);
        Assert.NotNull(Find("Alarm Text"));

        Click("Action 2");
        Wait(0.1f);
        Assert.Equal(new Color(0.6f, 0f, 0f), Alarm.color);
        Wait(10);
        // An alarm with 0 is shown in black, and money is unchanged.
        Player.UpdateAlarm("거래 정보 갱신", 0);
        Player.UpdateSpeak("안녕하세요");
        Wait(0.1f);
        Assert.Equal(Color.black, Alarm.color);
        Assert.Equal("안녕하세요", Speech.text);
        Assert.Equal("50,000", Text("Money"));
    }

    [Fact]
    public void BlindPanelZoomsInAndClosingTheShopZoomsOut()
    {
        NewGame();
        OpenShopForGuest();
        CinemachineVirtualCamera camera = Find("Camera 2 - Blind").GetComponent<CinemachineVirtualCamera>();

        Click("BlindPanel");
        Wait(0.1f);
        // Cinemachine makes the highest-priority camera live, so 12 over 5 switches the view to
        // the blind camera.
        Assert.Equal(12, camera.Priority);
        Assert.NotNull(Find("Price Thinking"));
        Assert.Contains("SheetZoomIn", Find("Guest O").GetComponent<Animation>().played);

        Click("BlindPanelOut");
        Wait(0.1f);
        Assert.Equal(5, camera.Priority);
        Assert.Null(Find("Price Thinking"));

        Click("Talking Guest");
        Wait(0.1f);
        Assert.Equal(12, camera.Priority);
        Click("Door Sign");
        // Closing the shop takes about two seconds, after which the camera drops back.
        Wait(2.1f);
        Assert.Equal(5, camera.Priority);
    }
}
