using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 16 to 20, 23 and 24: the agents' day, its end, the end of the game and the ending.</summary>
public class DayTests : Play
{
    [Fact]
    public void GuestsAndRivalsTradeWithEachOther()
    {
        // A new game starts every agent at 50000, which the money checks in these tests count
        // from.
        NewGame();
        Click("Day Start Button");
        Owner[] rivals = new[] { "Owner 0", "Owner 1", "Owner 2" }.Select(n => Find(n).GetComponent<Owner>()).ToArray();
        Guest[] guests = Object.FindObjectsOfType<Guest>();

        // Frame by frame until a rival buys: the item is its, and the guest has its money.
        for (float waited = 0; waited < 120; waited += Engine.FrameTime)
        {
            // Snapshots are taken before each frame, so a purchase made during that frame shows up
            // as a difference.
            int[] counts = rivals.Select(r => r.inventory.itemCount).ToArray();
            int[] money = rivals.Select(r => r.money).ToArray();
            int[] guestMoney = guests.Select(g => g.money).ToArray();
            Engine.Frame();
            for (int i = 0; i < rivals.Length; i++)
            {
                // A buy needs both more items and changed money; a count rise without payment is
                // not taken as a trade.
                if (rivals[i].inventory.itemCount <= counts[i] || money[i] == rivals[i].money)
                    continue;
                Item bought = rivals[i].inventory.items[rivals[i].inventory.itemCount - 1];
                int paid = money[i] - rivals[i].money;
                Assert.Same(rivals[i].gameObject, bought.Holder);
                Assert.Contains(" saled " + bought + " to " + rivals[i].name, Log.ToString());
                // Some guest must have gained exactly what the rival paid, measured against that
                // guest's own snapshot.
                Assert.Contains(guests, g => g.money - guestMoney[System.Array.IndexOf(guests, g)] == paid);
                return;
            }
        }
        Assert.Fail("no rival bought from a guest");
    }

    [Fact]
    public void DayEndPaysRentDropsUnlistedItemsSavesAndOpensTheNextDay()
    {
        NewGame();
        Item unlisted = Object.Instantiate(Object.FindObjectOfType<ItemManager>().itemPrefab, Find("Item on Inventory").transform).GetComponent<Item>();
        unlisted.Holder = Player.gameObject;
        Click("Day Start Button");
        // 370 seconds leaves margin over the 360-second day, which reads 359sec one second after
        // the start.
        WaitUntil(() => Days.process == 3, 370);
        Wait(0.2f);

        foreach (string owner in new[] { "Player(Owner)", "Owner 0", "Owner 1", "Owner 2" })
            Assert.Contains(owner + ": Day 1th Rental Cost(800) is paid.", Log.ToString());
        Assert.Equal("1일차 가게 대여료(800)가 지불되었습니다", Alarm.text);
        // 50000 less the first day's rent of 800 is 49200.
        Assert.Equal(49200, Player.money);
        // A destroyed Unity object compares false, so the item parented to the inventory but never
        // added to it must be gone.
        Assert.False(unlisted);
        Assert.Equal("기록 중...", Text("Save Alarm"));
        // The write time while the saving text still shows is compared after the text changes, so
        // a second write would fail the check.
        System.DateTime saved = File.GetLastWriteTimeUtc(Path.Combine("Data", "PlayData.json"));
        Wait(3.1f);
        Assert.Equal("저장 완료", Text("Save Alarm"));
        // Saved once.
        Assert.Equal(saved, File.GetLastWriteTimeUtc(Path.Combine("Data", "PlayData.json")));
        foreach (string file in new[] { "DayData", "OwnerData", "GuestData", "ItemData" })
            Assert.True(File.Exists(Path.Combine("Data", file + ".json")));
        DataManager.EndingData play = JsonUtility.FromJson<DataManager.EndingData>(DataFile("PlayData"));
        // The first day's profit entry is the money left after rent.
        Assert.Equal(new[] { 49200 }, play.profit);
        Assert.Equal("Day 2", Text("Day Number"));
    }

    [Fact]
    public void RentBelowZeroIsGameOverAndBackToTitle()
    {
        // On day 2 the rent is 1000, so 500 money ends at -500 and the shop goes bankrupt.
        WriteSave(2, 500);
        Continue();
        Click("Day Start Button");
        WaitUntil(() => Days.process == 3, 370);
        Wait(0.2f);
        Assert.Equal("파산했습니다!", Alarm.text);
        Wait(4);
        Assert.Equal("게임 오버", Alarm.text);
        WaitUntil(() => Engine.Scene == "Title", 10);
    }

    [Fact]
    public void AfterDayTwentyTheGameSavesFadesAndEnds()
    {
        // Day 20's rent is 800 + 19 × 200 = 4600, well under 30000, so the game reaches its end
        // rather than bankruptcy.
        WriteSave(20, 30000);
        Continue();
        Click("Day Start Button");
        WaitUntil(() => Days.process == 4, 370);
        Assert.Equal(21, JsonUtility.FromJson<DataManager.BasicData>(DataFile("DayData")).day);
        Image fading = Find("Fading Image").GetComponent<Image>();
        WaitUntil(() => fading.color.a > 0.5f, 10);
        Assert.True(Find("Fading Text").GetComponent<Text>().enabled);
        WaitUntil(() => Engine.Scene == "Ending", 10);
        Assert.Equal(Enumerable.Range(1, 20).Select(day => day + "일"), Texts("Date(Clone)"));
    }

    [Fact]
    public void EndingDrawsEachDayAndTheEightMessages()
    {
        // infoNum[0], [1], [2] and [4] give the day each message names, with the matching infoStr
        // entry. A 0 in infoNum[3] gives the "never" message, so its empty string is not shown.
        // [5] and [6] are the two choice counts, and [7] picks the closing line.
        WriteData("PlayData", JsonUtility.ToJson(new DataManager.EndingData
        {
            profit = new[] { 50000, 48000, 0 },
            day = 3,
            infoNum = new[] { 2, 3, 1, 0, 2, 4, 1, 1 },
            infoStr = new[] { "1_cup", "2_lamp", "Guest 1", "", "Guest 2" }
        }));
        Load("Ending");

        // Zero still shows as "0", not as an empty string.
        Assert.Equal(new[] { "50,000", "48,000", "0" }, Texts("Circle Value"));
        Assert.Equal(new[] { "1일", "2일", "3일" }, Texts("Date(Clone)"));
        Assert.Equal(new[]
        {
            "당신이 가장 원가에 비해 저렴하게 물건을 매입한 것은 2일에 구매한 1_cup입니다.",
            "당신이 가장 원가에 비해 비싸게 물건을 매입한 것은 3일에 구매한 2_lamp입니다.",
            "당신이 처음으로 1일 Guest 1에게 가격에 대해 거짓말을 했습니다.",
            "당신은 손님에게 협박을 한 적 없습니다.",
            "당신이 처음으로 2일 Guest 2에게 솔직하게 물건에 대해 설명해주었습니다.",
            "당신은 4회의 양심적인 선택을 했습니다.",
            "당신은 1회의 비양심적인 선택을 했습니다.",
            "그 결과 세상은 더욱 선해졌습니다."
        }, Enumerable.Range(1, 8).Select(i => Text("Message " + i)));
    }

    static string[] Texts(string name) => Object.FindObjectsOfType<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();

    [Fact]
    public void WorldMoralityUnderMinusHundredEndsEveryAgentsEpisode()
    {
        NewGame();
        Click("Day Start Button");
        // Action 2 lowers world morality by 0.5, so this takes it to -100.3, past -100.
        Days.worldMorality = -99.8f;
        Click("Action 2");

        Assert.All(Object.FindObjectsOfType<CharacterAgent>(), a => Assert.True(a.CompletedEpisodes >= 1, a.name));
        // Ending the episodes also resets world morality, and no money changes hands.
        Assert.True(Days.worldMorality > -1);
        Assert.Equal(50000, Player.money);
    }

    [Fact]
    public void EndingDataComponentSavesAndLoadsItsPlayData()
    {
        Load("Title");
        EndingData ending = new GameObject("Ending Data").AddComponent<EndingData>();
        Engine.Frame();
        ending.playData.first50Day = 4;
        ending.playData.profitData[2] = 1234;
        ending.playData.finalMorality = -2.5f;
        ending.Save();
        Assert.Contains("\"first50Day\": 4", DataFile("EndingData"));

        // Fresh data means the checks below can only pass if Load reads the file back.
        ending.playData = new EndingData.PlayData();
        ending.Load();

        Assert.Equal(4, ending.playData.first50Day);
        Assert.Equal(1234, ending.playData.profitData[2]);
        Assert.Equal(-2.5f, ending.playData.finalMorality);
    }
}
