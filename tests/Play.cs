using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays in a folder of its own with an empty Data/, through the host's scenes, and leaves
/// nothing behind.
/// </summary>
public abstract class Play : IDisposable
{
    readonly string home = Directory.GetCurrentDirectory();
    readonly string folder = Path.Combine(Path.GetTempPath(), "pawnshop-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter stdout = Console.Out, stderr = Console.Error;
    protected readonly StringWriter Log = new StringWriter(), Errors = new StringWriter();

    protected Play()
    {
        Directory.CreateDirectory(Path.Combine(folder, "Data"));
        Directory.SetCurrentDirectory(folder);
        Console.SetOut(Log);
        Console.SetError(Errors);
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        DayEventManager.loadGameFromData = false;
        Scenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(stdout);
        Console.SetError(stderr);
        Directory.SetCurrentDirectory(home);
        Directory.Delete(folder, true);
    }

    /// <summary>Loads a scene and shows its first frame, as the host does with Title.</summary>
    protected static void Load(string scene)
    {
        Engine.Load(scene);
        Engine.Frame();
    }

    protected static void Click(string name) => Engine.Click(name);

    protected static void Hover(string name) => Engine.Hover(name);

    protected static void Wait(float seconds) => Engine.Wait(seconds);

    protected static GameObject Find(string name) => GameObject.Find(name);

    protected static string Text(string name) => Find(name).GetComponent<Text>().text;

    protected static string DataFile(string name) => File.ReadAllText(Path.Combine("Data", name + ".json"));

    protected static void WriteData(string name, string json) => File.WriteAllText(Path.Combine("Data", name + ".json"), json);

    /// <summary>No exception was printed, but the title's own complaint that there is no save yet.</summary>
    protected void NoErrors()
    {
        Assert.DoesNotContain(Errors.ToString().Split('\n'), line => line.Contains("Exception") && !line.Contains("DayData.json"));
    }

    /// <summary>The alarm's text, also while its box is hidden.</summary>
    protected static Text Alarm => PlayerText("AlarmText");

    /// <summary>The dialogue's text, also while its box is hidden.</summary>
    protected static Text Speech => PlayerText("DialogueText");

    static Text PlayerText(string field) => (Text)typeof(Player).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<Player>());

    protected static Owner Player => Find("Player(Owner)").GetComponent<Owner>();

    protected static DayEventManager Days => UnityEngine.Object.FindObjectOfType<DayEventManager>();

    /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
    protected static void WaitUntil(Func<bool> condition, float seconds = 30)
    {
        for (float waited = 0; !condition(); waited += Engine.FrameTime)
        {
            Assert.True(waited < seconds, "waited " + seconds + " s in vain");
            Engine.Frame();
        }
    }

    /// <summary>Title: Start, through the loading screen, to the opening of day 1.</summary>
    protected static void NewGame()
    {
        Load("Title");
        Click("Start");
        WaitUntil(() => Engine.Scene == "MainScene" && Days != null && Days.process == 1);
        Wait(0.5f);
    }

    /// <summary>Opens the day and the door, and waits until a guest has come in and been shown.</summary>
    protected static Guest OpenShopForGuest()
    {
        Click("Day Start Button");
        Click("Door Sign");
        WaitUntil(() => Player.guest != null);
        Wait(1.1f);
        return Player.guest;
    }

    /// <summary>Appraises the guest's item (Action 6) and waits for the owner's offer.</summary>
    protected static void Appraise()
    {
        Click("Action 6");
        WaitUntil(() => Player.state.actAble && Player.transaction.item != null && Player.transaction.item.transaction.ownerPrice != 0, 15);
        // The guest answers the new price first.
        Wait(0.5f);
    }

    /// <summary>Presses Accept until the guest agrees too (it answers in its own time and may turn the
    /// price down); a guest that leaves first is replaced by the next, appraised. Returns the item bought.</summary>
    protected static Item Buy()
    {
        Item item = Player.transaction.item;
        for (int i = 0; item.Holder != Player.gameObject; i++)
        {
            Assert.True(i < 300, "no guest sold");
            if (Player.transaction.item != item)
            {
                WaitUntil(() => Player.guest != null, 120);
                Wait(1.1f);
                item = Player.transaction.item;
                Appraise();
            }
            Wait(0.5f);
            Click("Accept");
        }
        Wait(0.1f);
        return item;
    }

    /// <summary>A saved game of that day, written with the game's own save classes: the player and three
    /// rivals, four guests, no items, 50,000 on each day before.</summary>
    protected static void WriteSave(int day, int playerMoney, int playerLevel = 1)
    {
        WriteData("DayData", JsonUtility.ToJson(new DataManager.BasicData { day = day, time = "2026-12-01 09:30:00" }));
        DataManager.OwnerData[] owners = new[] { "Player(Owner)", "Owner 0", "Owner 1", "Owner 2" }.Select((name, i) => new DataManager.OwnerData
        {
            name = name,
            abilities = new CharacterAgent.Abilities(i == 0 ? playerLevel : 1 + i),
            dealCount = i,
            money = i == 0 ? playerMoney : 5000 + i,
            guestInfo = new CharacterAgent.Status[0],
            ownerInfo = new CharacterAgent.Status[0]
        }).ToArray();
        WriteData("OwnerData", JsonHelper.ToJson(owners));
        DataManager.GuestData[] guests = Enumerable.Range(0, 4).Select(i => new DataManager.GuestData
        {
            name = "Guest " + i,
            abilities = new CharacterAgent.Abilities(2 + i),
            dealCount = 10 + i,
            money = 1000 * i
        }).ToArray();
        WriteData("GuestData", JsonHelper.ToJson(guests));
        WriteData("ItemData", JsonHelper.ToJson(new DataManager.ItemData[0]));
        WriteData("PlayData", JsonUtility.ToJson(new DataManager.EndingData { profit = Enumerable.Repeat(50000, day - 1).ToArray(), day = day - 1 }));
    }

    /// <summary>Title: Continue, to the opening of the saved day.</summary>
    protected static void Continue()
    {
        Load("Title");
        Click("Continue");
        WaitUntil(() => Engine.Scene == "MainScene" && Days != null && Days.process == 1 && Find("Owner 2") != null);
        Wait(0.2f);
    }

    /// <summary>Hands a new item to the player the way a deal does, through the ItemManager.</summary>
    protected static Item GiveItem()
    {
        ItemManager items = UnityEngine.Object.FindObjectOfType<ItemManager>();
        Item item = UnityEngine.Object.Instantiate(items.itemPrefab, Find("Item on Inventory").transform).GetComponent<Item>();
        Engine.Frame();
        items.UpdateHolder(item, Player.gameObject);
        return item;
    }
}
