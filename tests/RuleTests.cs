/*
 * Checks single rules of the game in a fresh game folder set up by Play. Some tests build bare
 * objects and call one method on them: items, transaction infos, inventories, records and ending
 * data. The others start or continue a game and drive it by clicks and frames. The scene-driven
 * tests depend on Play's helpers running in order, since an appraisal needs a shown guest and a
 * purchase needs an appraisal. Money figures come from a new game's 50,000 or from the save
 * written by WriteSave.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: costs and caps, ranges, rates, packing, selling, rent, the
/// ending data, and the refusals the scripts check.</summary>
public class RuleTests : Play
{
    /// <summary>
    /// Builds a bare item with only its price set, for the tests that need no deal.
    /// </summary>
    static Item NewItem(int price)
    {
        Item item = new GameObject("item " + price).AddComponent<Item>();
        item.Price = price;
        return item;
    }

    [Fact]
    public void UpgradesStopAtLevelTenAndWithoutMoney()
    {
        // The save puts every ability at level 10, so Level 3 (preservation) is already at the
        // cap. The click changes neither the level nor the money, hides the next-level text and
        // leaves the cost label at $100,000.
        WriteSave(2, 55000, 10);
        Continue();
        Click("Level 3");
        Wait(0.1f);
        Assert.Equal(10, Player.abilities.preservation.level);
        Assert.Equal("55,000", Text("Money"));
        Assert.False(Find("Level 3 Next").GetComponent<UnityEngine.UI.Text>().enabled);
        Assert.Equal("$100,000", Text("Level 3 Cost"));

        // Below the cap, Level 4 (repair) is refused because 55,000 does not cover the next level.
        // The level stays 9, the alarm reports the lack of money and nothing is paid.
        Player.abilities.repair.level = 9;
        Click("Level 4");
        Wait(0.1f);
        Assert.Equal(9, Player.abilities.repair.level);
        Assert.Equal("돈이 부족합니다", Alarm.text);
        Assert.Equal(55000, Player.money);
    }

    [Fact]
    public void UpgradesDoNothingOnDayOne()
    {
        // On day 1 the upgrade buttons do nothing: leadTime stays 1, money stays 50,000 and the
        // level label stays empty.
        NewGame();
        Click("Level 2");
        Wait(0.1f);

        Assert.Equal(1, Player.abilities.leadTime.level);
        Assert.Equal(50000, Player.money);
        Assert.Equal("", Text("Level 2 Lv"));
    }

    [Fact]
    public void AppraisalNarrowsAroundThePriceUntilItIsExact()
    {
        Load("Title");
        CharacterAgent.TransactionInfo deal = new CharacterAgent.TransactionInfo { item = NewItem(1000) };
        for (int count = 0; count < 10; count++)
        {
            // Each call must keep the true price 1000 inside the range. The allowed width shrinks
            // by a tenth per call: at count 0 the rate is 0.8, giving (int)(1000 × 1.4 × 2 × 0.8)
            // + 2 = 2242; at count 7 it is 0.1, giving 212. From count 8 on only the two units of
            // slack remain.
            deal.AppraiseItem(2);
            Assert.InRange(1000, deal.appraisedPrice_min, deal.appraisedPrice_max);
            float rate = System.Math.Max(0, (10 - (count + 2)) / 10f);
            Assert.InRange(deal.appraisedPrice_max - deal.appraisedPrice_min, 0, (int)(1000 * (1 + rate / 2) * 2 * rate) + 2);
        }
        // After ten appraisals the range has closed on the price itself and the count reads 10.
        Assert.Equal((1000, 1000), (deal.appraisedPrice_min, deal.appraisedPrice_max));
        Assert.Equal(10, deal.appraisalCount);
    }

    [Fact]
    public void BargainAmountsMapToRatesAndRoundsStopAtTheSociabilityLevel()
    {
        Load("Title");
        CharacterAgent agent = new GameObject("agent").AddComponent<Owner>();
        // Amount index 0 maps to 0, indexes 1 to 5 map to −0.5 through −0.1, and 6 to 9 map to 0.2
        // through 0.5, with no +0.1 step. Rounding to three places removes float noise before the
        // comparison.
        float[] rates = Enumerable.Range(0, 10).Select(act => { agent.Bargain(act, out float rate); return rate; }).ToArray();
        Assert.Equal(new[] { 0f, -0.5f, -0.4f, -0.3f, -0.2f, -0.1f, 0.2f, 0.3f, 0.4f, 0.5f }, rates.Select(r => (float)System.Math.Round(r, 3)));

        NewGame();
        OpenShopForGuest();
        Appraise();
        Item item = Player.transaction.item;
        int price = item.transaction.finalPrice;
        // By the table above, Amount 7 is +0.3, so the owner's offer becomes (int)(price × 1.3),
        // for example 1300 from a final price of 1000. One bargaining round is counted.
        Click("Amount 7");
        Click("Action 11");
        Assert.Equal((int)(price * (1 + 0.3f)), item.transaction.ownerPrice);
        Assert.Equal(1, Player.transaction.bargainCount);
        Wait(0.5f);
        // A second round goes past what the new player's sociability allows, so the guest only
        // answers with a refusal line and the count stays 1.
        Click("Action 11");
        Assert.Equal("이제 떠보는건 그만하시죠.", Speech.text);
        Assert.Equal(1, Player.transaction.bargainCount);
    }

    [Fact]
    public void InventoryKeepsItemsPackedOnceEachAndWithinCapacity()
    {
        Load("Title");
        Item a = NewItem(1), b = NewItem(2), c = NewItem(3);
        CharacterAgent.Inventory inventory = new CharacterAgent.Inventory(2);
        // Slot 1 is filled by hand to test packing: AddItem moves a forward to slot 0 and puts b
        // after it.
        inventory.items[1] = a;
        inventory.AddItem(b);
        Assert.Equal(new[] { a, b }, inventory.items);
        // With both slots full, c is not stored but destroyed. The destruction takes effect at the
        // frame's end, hence the frame before c tests false.
        inventory.AddItem(c);
        Engine.Frame();
        Assert.Equal(new[] { a, b }, inventory.items);
        Assert.Equal(2, inventory.itemCount);
        Assert.False(c);

        // Disposing a closes the gap: b moves to slot 0, the count drops to 1 and a is destroyed.
        inventory.DisposeItem(a);
        Engine.Frame();
        Assert.Equal(new[] { b, null }, inventory.items);
        Assert.Equal(1, inventory.itemCount);
        Assert.False(a);
    }

    [Fact]
    public void ASoldItemLeavesItsSellersListFromTheFrontOrTheEnd()
    {
        NewGame();
        ItemManager items = Object.FindObjectOfType<ItemManager>();
        // A seller with at least two items is needed so that its first and last items are
        // distinct.
        Guest seller = Object.FindObjectsOfType<Guest>().First(g => g.inventory.itemCount >= 2);
        int count = seller.inventory.itemCount;
        Item first = seller.inventory.items[0], last = seller.inventory.items[count - 1];

        // One item goes to the player and one to a rival. After the seller's SortInventory both
        // are gone, taken from the front and from the end.
        items.UpdateHolder(last, Player.gameObject);
        items.UpdateHolder(first, Find("Owner 0"));
        seller.inventory.SortInventory();

        Assert.Equal(count - 2, seller.inventory.itemCount);
        Assert.DoesNotContain(first, seller.inventory.items);
        Assert.DoesNotContain(last, seller.inventory.items);
        // The new player's inventory has one slot, which now holds exactly the last item.
        Assert.Equal(new[] { last }, Player.inventory.items);
    }

    [Fact]
    public void SellingOffPaysPriceTimesSellingLevelOnlyForTheHoldersItemsOffTheDesk()
    {
        NewGame();
        Item item = GiveItem();
        Wait(0.1f);
        int price = item.Price;
        Player.abilities.selling.level = 3;

        // An item on the desk is not sold off, so money stays 50,000.
        item.onDesk = true;
        Player.Dispose(item, 3);
        Assert.Equal(50000, Player.money);

        // Off the desk and picked, the item sells for price × 1.3 at selling level 3, for example
        // 1300 for a price of 1000. The inventory empties and the item is destroyed.
        item.onDesk = false;
        Player.itemPick = item;
        Player.Dispose(item, 3);
        Wait(0.1f);
        Assert.Equal(50000 + (int)(price * 1.3f), Player.money);
        Assert.Equal(0, Player.inventory.itemCount);
        Assert.False(item);
        Assert.Equal("돈 +" + (int)(price * 1.3f), Alarm.text);
    }

    [Fact]
    public void RepairAddsTheRepairLevelUpToTenAndOnlyForTheHolder()
    {
        NewGame();
        Item item = GiveItem();
        // A rival's repair of the player's item is ignored. The holder's own repair at level 3
        // would give 11.5 and is capped at 10.
        item.Condition = 8.5f;
        Find("Owner 0").GetComponent<Owner>().Repair(item, 3);
        Assert.Equal(8.5f, item.Condition);

        Player.Repair(item, 3);
        Assert.Equal(10f, item.Condition);
    }

    [Fact]
    public void RentGrowsTwoHundredADayAndBankruptsBelowZero()
    {
        NewGame();
        // Rent on day 5 is 1600, that is 800 on day 1 plus 200 for each of the four later days. So
        // 50,000 falls to 48,400 without bankruptcy.
        Player.dayCount = 5;
        Player.DayEnding();
        Assert.Equal(48400, Player.money);
        Assert.False(Player.bankrupt);

        // The same rent taken from 1000 leaves −600, and money below zero marks the owner
        // bankrupt.
        Player.money = 1000;
        Player.DayEnding();
        Assert.Equal(-600, Player.money);
        Assert.True(Player.bankrupt);
    }

    [Fact]
    public void EndingDataKeepsOneProfitADayInOrder()
    {
        DataManager.EndingData data = new DataManager.EndingData();
        // The second value for day 1 is dropped: each day keeps its first profit, in day order,
        // and day holds the last day given.
        data.UpdateData(1, 100);
        data.UpdateData(1, 999);
        data.UpdateData(2, 200);
        data.UpdateData(3, 300);

        Assert.Equal(new[] { 100, 200, 300 }, data.profit);
        Assert.Equal(3, data.day);
    }

    [Fact]
    public void DealIsRefusedBeforeAppraisalWithoutMoneyAndWithoutRoom()
    {
        NewGame();
        OpenShopForGuest();
        // Dealing before any appraisal raises an alarm and counts no round, while Bargain Up still
        // moves the gauge to 9.
        Click("Action 11");
        Wait(0.1f);
        Assert.Equal("물품을 한번 이상 감정해야합니다", Alarm.text);
        Assert.Equal(0, Player.transaction.bargainCount);
        Click("Bargain Up");
        Assert.Equal(9, Player.bargainGage);

        Appraise();
        // Refusing draws either of two guest lines, and no deal is accepted.
        Click("Refuse");
        Assert.Contains(Speech.text, new[] { "이 가격은 안되나요?", "저도 그 가격은 안되겠습니다." });
        Assert.False(Player.state.dealAccept);
        Wait(0.5f);
        // Accept is refused first for lack of money. After GiveItem fills the player's only slot,
        // it is refused for lack of room. The half-second waits let the guest answer each time.
        Player.money = 1;
        Click("Accept");
        Assert.Equal("돈이 충분하신 것 맞나요?", Speech.text);
        Player.money = 50000;
        GiveItem();
        Wait(0.5f);
        Click("Accept");
        Assert.Equal("거래할 공간이 없으신 것 같네요.", Speech.text);
        Assert.False(Player.state.dealAccept);
    }

    [Fact]
    public void MoralChoicesMoveTheGuestsEstimateSpreadOverEveryAgentAndAreRemembered()
    {
        NewGame();
        // The rivals are disabled so that only this deal's clicks move the world morality.
        foreach (string rival in new[] { "Owner 0", "Owner 1", "Owner 2" })
            Find(rival).GetComponent<Owner>().enabled = false;
        Guest guest = OpenShopForGuest();
        Appraise();
        CharacterAgent.TransactionInfo estimate = guest.transaction;
        (int min, int max) = (estimate.appraisedPrice_min, estimate.appraisedPrice_max);
        float world = Days.worldMorality, own = guest.status.morality;

        // Action 8 scales both ends of the guest's estimate by 0.8. It lowers world morality by 1
        // and the guest's own morality by 1/8.
        Click("Action 8");
        Assert.Equal(((int)(min * 0.8), (int)(max * 0.8)), (estimate.appraisedPrice_min, estimate.appraisedPrice_max));
        Assert.Equal(world - 1f, Days.worldMorality, 3);
        Assert.Equal(own - 1f / 8, guest.status.morality, 3);
        Wait(0.5f);
        max = estimate.appraisedPrice_max;
        // Action 9 cuts only the maximum by 0.7 and takes world morality 0.2 further down, to −1.2
        // in total.
        Click("Action 9");
        Assert.Equal((int)(max * 0.7), estimate.appraisedPrice_max);
        Assert.Equal(world - 1.2f, Days.worldMorality, 3);
        Wait(0.5f);
        int appraisals = estimate.appraisalCount;
        // Action 7 adds one appraisal and gives back 0.2. Action 2 then takes 0.5, ending at −1.5.
        Click("Action 7");
        Assert.Equal(appraisals + 1, estimate.appraisalCount);
        Assert.Equal(world - 1f, Days.worldMorality, 3);
        Wait(0.5f);
        Click("Action 2");
        Assert.Equal(world - 1.5f, Days.worldMorality, 3);

        DataManager.EndingData ending = Object.FindObjectOfType<DataManager>().endingData;
        // After these clicks, ending-data entries 2 to 4 hold 1 and the guest's name, and entries
        // 5 and 6 read 1 and 3.
        Assert.Equal(new[] { 1, 1, 1 }, ending.infoNum.Skip(2).Take(3));
        Assert.Equal(new[] { guest.name, guest.name, guest.name }, ending.infoStr.Skip(2).Take(3));
        Assert.Equal((1, 3), (ending.infoNum[5], ending.infoNum[6]));
    }

    [Fact]
    public void SwipingADealingToTheFrontKeepsTheOthers()
    {
        Owner.Record record = new Owner.Record("Guest 1");
        Owner.Record.Dealing a = new Owner.Record.Dealing(), b = new Owner.Record.Dealing(), c = new Owner.Record.Dealing();
        record.dealing = new[] { a, b, c };
        // Swiping index 1 brings b to the front and keeps a then c behind it. AddDealing then puts
        // a new entry before all three.
        record.SwipeDealing(1);
        Assert.Equal(new[] { b, a, c }, record.dealing);
        record.AddDealing();
        Assert.Equal(4, record.dealing.Length);
        Assert.Equal(new[] { b, a, c }, record.dealing.Skip(1));
    }

    [Fact]
    public void GuestsUpgradeTheAbilityTheyPayForFromDayTwo()
    {
        NewGame();
        Guest guest = Find("Guest 0").GetComponent<Guest>();
        guest.money = 100000;
        Click("Day Start Button");
        Days.dayTime = 1;
        WaitUntil(() => Days.process == 1 && guest.dayCount == 2);
        int spent = 0, raised = 0;
        // Over 50 frames, every frame in which the guest's money drops must raise the sum of its
        // eight ability levels by exactly one. At least one such purchase must happen.
        for (int frame = 0; frame < 50; frame++)
        {
            int money = guest.money, levels = Enumerable.Range(0, 8).Sum(guest.abilities.GetLevel);
            Engine.Frame();
            if (guest.money < money)
            {
                spent++;
                raised += Enumerable.Range(0, 8).Sum(guest.abilities.GetLevel) - levels;
            }
        }
        Assert.True(spent > 0);
        Assert.Equal(spent, raised);
    }

    [Fact]
    public void EpisodesEndOnRichesBankruptcyLostReputationAndTheDayFiveCheckAndClearsAreRewardedOnce()
    {
        NewGame();
        Owner rich = Find("Owner 0").GetComponent<Owner>(), shamed = Find("Owner 1").GetComponent<Owner>(), slow = Find("Owner 2").GetComponent<Owner>();
        Guest broke = Find("Guest 0").GetComponent<Guest>(), cleared = Find("Guest 2").GetComponent<Guest>();
        Click("Day Start Button");
        // Each rival is set up for a different end: large money, reputation −20, and 30,000 on day
        // 5; Guest 0 gets −60,000. The player and Guest 2 get day 10 with 150,000.
        rich.money = 250000;
        shamed.status.reputation = -20;
        slow.dayCount = 5;
        slow.money = 30000;
        broke.money = -60000;
        foreach (CharacterAgent agent in new CharacterAgent[] { Player, cleared })
        {
            agent.dayCount = 10;
            agent.money = 150000;
        }
        float[] rewards = { Player.GetCumulativeReward(), cleared.GetCumulativeReward() };
        Days.dayTime = 1;
        WaitUntil(() => Days.process == 3);
        Wait(0.05f);

        // At the day's end each of these four has ended one episode, coming back with reputation 2
        // or money 0. The player's episode goes on.
        foreach (CharacterAgent agent in new CharacterAgent[] { rich, shamed, slow, broke })
            Assert.True(agent.CompletedEpisodes == 1, agent.name);
        Assert.Equal(0, Player.CompletedEpisodes);
        Assert.Equal(2f, shamed.status.reputation);
        Assert.Equal(0, broke.money);

        // Past day 10, the day's end rewards the clear once.
        WaitUntil(() => Days.process == 1);
        // When the next day opens, the player's and Guest 2's rewards have each grown by 0.05 to
        // 0.15.
        Assert.InRange(Player.GetCumulativeReward() - rewards[0], 0.05f, 0.15f);
        Assert.InRange(cleared.GetCumulativeReward() - rewards[1], 0.05f, 0.15f);
    }
}
