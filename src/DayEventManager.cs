/*
 * Runs the day cycle and sets up the main scene's agents. Start spawns guests and owners from the
 * saved files, from a default set, or none when a tutorial is present. Update then drives process:
 * 0 queues Opening, which makes items and sets 1. This class never sets 2, so the day waits in 1
 * until another script changes it. 2 runs Progress, which times the 360-second day and sets 3. 3
 * records profit and saves, or after turn 20 fades to the ending scene with process 4. Clock and
 * DataManager read process, the timers, playTurn and worldMorality from here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DayEventManager : MonoBehaviour
{
    /// <summary>
    /// Static so it survives the scene load started by DataManager.Load; Start clears it after use.
    /// </summary>
    public static bool loadGameFromData;
    ItemManager m_itemManager;
    DataManager dataManager;

    public bool isTutorial;

    public GameObject[] owner;
    public GameObject[] guest;

    public GameObject guestPrefab;
    public GameObject ownerPrefab;
    public Sprite[] guestSprite;
    public Sprite[] profileSprite;

    int ownerNumbering;
    int guestNumbering;

    public float[] playerAct;
    [HideInInspector]
    public bool playerSelection;
    public float playTime;
    [HideInInspector]
    public float startTime;
    [HideInInspector]
    public float dayTime;
    bool playStart;
    bool ending;
    /// <summary>
    /// Day state: 0 opening, 1 waiting, 2 running, 3 day end, 4 leaving for the ending scene.
    /// </summary>
    public int process;
    public int playTurn;
    public bool openState;
    GameObject dayStartButton;

    [HideInInspector]
    public int ownerNum;
    [HideInInspector]
    public int guestNum;

    /// <summary>
    /// Sum of every value passed to Morality, reset to 0 once it drops below -100.
    /// </summary>
    public float worldMorality;

    /// <summary>
    /// One slot per owner, so at most four owners fit; each slot starts at 50000.
    /// </summary>
    int[] caculationBudget;
    int[] caculationSelling;

    void Start()
    {
        Time.timeScale = 1f;
        dayStartButton = GameObject.Find("Day Start Button");
        m_itemManager = FindObjectOfType<ItemManager>();
        dataManager = FindObjectOfType<DataManager>();
        // A Unity object converts to true when it exists, so any TutorialManager in the scene
        // makes this a tutorial.
        isTutorial = FindObjectOfType<TutorialManager>();
        playerAct = new float[4];
        playerSelection = false;
        if(loadGameFromData)
        {
            dataManager.basicData = JsonUtility.FromJson<DataManager.BasicData>(dataManager.LoadJsonFile("./Data", "DayData"));
            dataManager.ownerData = JsonHelper.FromJson<DataManager.OwnerData>(dataManager.LoadJsonFile("./Data", "OwnerData"));
            dataManager.guestData = JsonHelper.FromJson<DataManager.GuestData>(dataManager.LoadJsonFile("./Data", "GuestData"));
            dataManager.itemData = JsonHelper.FromJson<DataManager.ItemData>(dataManager.LoadJsonFile("./Data", "ItemData"));
            dataManager.endingData = JsonUtility.FromJson<DataManager.EndingData>(dataManager.LoadJsonFile("./Data", "PlayData"));
            // One fewer owner than saved is spawned. LoadData then fills every Owner-tagged object
            // by index from the saved list.
            for(int i = 0; i < dataManager.ownerData.Length - 1; i++)
            {
                Generate("Owner");
            }
            for(int i = 0; i < dataManager.guestData.Length; i++)
            {
                Generate("Guest");
            }
        }
        else if(isTutorial == false)
        {
            Generate("Guest");
            Generate("Guest");
            Generate("Guest");
            Generate("Guest");
            Generate("Owner");
            Generate("Owner");
            Generate("Owner");
        }
        else
        {
            // Generate only handles "Guest" and "Owner", so this call creates no agent.
            Generate("Test");
        }
        // Collected after spawning so the arrays include the new instances.
        owner = GameObject.FindGameObjectsWithTag("Owner");
        guest = GameObject.FindGameObjectsWithTag("Guest");
        ownerNum = owner.Length;
        guestNum = guest.Length;
        playStart = false;
        // Length of a day in seconds of playTime.
        dayTime = 360;
        openState = false;
        worldMorality = 0;
        caculationBudget = new int[4];
        caculationSelling = new int[4];
        for (int i = 0; i < 4; i++)
        {
            caculationBudget[i] = 50000;
        }
        process = 0;
        // Set before the delayed LoadData, which replaces it with the saved day.
        playTurn = 1;
        if(loadGameFromData)
        {
            // The items wait, held by nobody, for LoadData to hand them to their saved holders.
            for (int i = 0; i < dataManager.itemData.Length; i++)
            {
                Instantiate(m_itemManager.itemPrefab, GameObject.Find("Item on Inventory").transform);
            }
            Invoke("LoadData", 0.1f);
            // Cleared now so a later scene load starts a new game.
            loadGameFromData = false;
        }
    }

    void Update()
    {
        if(playStart)
        {
            // Seconds since Progress first ran this day.
            playTime = Time.time - startTime;
        }
        
        // Update keeps running this switch every frame. Case 0 queues Opening once, and it sets
        // process to 1. Case 3 starts one Ending coroutine, and it sets process back to 0.
        switch (process)
        {
            case 0:
                if(!IsInvoking("Opening"))
                    Invoke("Opening", 0.1f);
                break;
            case 2:
                Progress();
                break;
            case 3:
                // playTurn is raised before process 3, so turn 21 means 20 days have finished.
                // Saving and fading to the ending scene start once; process 4 then leaves the day
                // cycle while the fade runs.
                if(playTurn > 20)
                {
                    dataManager.endingData.UpdateData(playTurn - 1, owner[0].GetComponent<Owner>().money);
                    dataManager.Save();
                    StopAllCoroutines();
                    StartCoroutine(ToEndingScene());
                    process = 4;
                }
                else if(!isTutorial && !ending)
                {
                    ending = true;
                    StartCoroutine(Ending());
                }
                break;
        }

        if(openState == false)
        {
            // While the store is closed, the start button animation is replayed every frame.
            dayStartButton.GetComponent<Animation>().Play();
        }
    }

    void Opening()
    {
        playStart = false;
        playTime = 0;
        owner = GameObject.FindGameObjectsWithTag("Owner");
        guest = GameObject.FindGameObjectsWithTag("Guest");
        ownerNum = owner.Length;
        guestNum = guest.Length;

        if(!isTutorial)
        {
            // Two items per guest, so four guests give eight items.
            for (int i = 0; i < guest.Length; i++)
            {
                m_itemManager.Generate();
                m_itemManager.Generate();
            }
        }

        process = 1;
    }

    void Progress()
    {
        // Only the first call of a day stamps startTime, so playTime restarts from zero each day;
        // Opening clears playStart for the next day.
        if(playStart == false)
        {
            startTime = Time.time;
            playStart = true;
        }
        // With dayTime 360, the day ends on the first frame at least 360 seconds after startTime,
        // and process 3 stops further calls.
        if(dayTime <= playTime)
        {
            process = 3;
            playTurn++;
            // Runs after the turn is raised, so the agents' day counts advance with playTurn.
            Invoke("DayCountAgent", 0.1f);
            openState = false;
            FindObjectOfType<DoorFlip>().FlipToClose();
            if(FindObjectOfType<BlindUI>().State)
            {
                FindObjectOfType<BlindUI>().ZoomReverse();
            }
            FindObjectOfType<OpeningUI>().ChangeToClose();
            if (isTutorial)
            {
                Invoke("TutorialAni", 1f);
            }
        }
    }

    void TutorialAni()
    {
        StartCoroutine(FindObjectOfType<OpeningUI>().OpeningAnimation());
    }

    IEnumerator Ending()
    {
        yield return new WaitForSeconds(0.1f);
        if(!isTutorial)
        {
            CaculateProfit();
            DealCountReset();
            // playTurn was already raised, so playTurn - 1 is the day that just ended. owner[0] is
            // read as the player's money. It is recorded before the save writes PlayData.
            dataManager.endingData.UpdateData(playTurn - 1, owner[0].GetComponent<Owner>().money);
            dataManager.Save();
            yield return new WaitForSeconds(1f);
        }
        process = 0;
        ending = false;
    }

    public IEnumerator ToEndingScene()
    {
        yield return new WaitForSeconds(3f);
        Color color = GameObject.Find("Fading Image").GetComponent<Image>().color;
        GameObject.Find("Fading Image").GetComponentInChildren<Text>().enabled = true;
        // Adds 0.01 alpha every 0.05 seconds, so a fade from 0 takes about 100 steps, roughly 5
        // seconds, after the 3-second wait.
        while(color.a < 1)
        {
            color.a += 0.01f;
            GameObject.Find("Fading Image").GetComponent<Image>().color = color;
            yield return new WaitForSeconds(0.05f);
        }
        LoadingSceneManager.LoadScene("Ending");
    }

    void DayCountAgent()
    {
        if(!isTutorial)
        {
            // guestNum and the owner array were both taken in Opening for this day.
            for (int i = 0; i < guestNum; i++)
            {
                guest[i].GetComponent<Guest>().dayCount++;
            }
            for (int i = 0; i < owner.Length; i++)
            {
                owner[i].GetComponent<Owner>().DayEnding();
                owner[i].GetComponent<Owner>().dayCount++;
            }
        }
    }

    void DealCountReset()
    {
        for (int i = 0; i < guest.Length; i++)
        {
            guest[i].GetComponent<Guest>().dealCount = 0;
        }
        for (int i = 0; i < owner.Length; i++)
        {
            owner[i].GetComponent<Owner>().dealCount = 0;
        }
    }

    void CaculateProfit()
    {
        for(int i = 0; i < owner.Length; i++)
        {
            // The slot first holds the starting money, then becomes the difference: 62000 money
            // against 50000 gives 12000.
            caculationBudget[i] = owner[i].GetComponent<Owner>().money - caculationBudget[i];
            caculationSelling[i] = owner[i].GetComponent<Owner>().dealCount;
        }
    }

    public void Generate(string type)
    {
        if(type == "Guest")
        {
            // These locals shadow the guest and owner arrays, which change only when refreshed by
            // tag.
            GameObject guest = Instantiate(guestPrefab, GameObject.Find("Guest Agents").transform);
            guest.GetComponent<SpriteRenderer>().sprite = guestSprite[Random.Range(0, guestSprite.Length)];
            // The counter increments after use, so names run Guest 0, Guest 1 and so on.
            guest.name = "Guest " + guestNumbering++;
        }
        else if(type == "Owner")
        {
            GameObject owner = Instantiate(ownerPrefab, GameObject.Find("Owner Agents").transform);
            owner.name = "Owner " + ownerNumbering++;
        }
    }

    public void Morality(float value)
    {
        worldMorality += value;
        // Each agent gets an equal share over all guests and owners: 10 with four guests and three
        // owners adds about 1.43 to each.
        for(int i = 0; i < guestNum; i++)
        {
            guest[i].GetComponent<Guest>().status.morality += value / (guest.Length + owner.Length);
        }
        for (int i = 0; i < ownerNum; i++)
        {
            owner[i].GetComponent<Owner>().status.morality += value / (guest.Length + owner.Length);
        }
        // Below -100, every agent gets a reward of -1 and its episode ends, and the world total
        // restarts at 0.
        if(worldMorality < -100)
        {
            for(int i = 0; i < guestNum; i++)
            {
                guest[i].GetComponent<CharacterAgent>().AddReward(-1);
                guest[i].GetComponent<CharacterAgent>().EndEpisode();
            }
            for (int i = 0; i < ownerNum; i++)
            {
                owner[i].GetComponent<CharacterAgent>().AddReward(-1);
                owner[i].GetComponent<CharacterAgent>().EndEpisode();
            }
            worldMorality = 0;
        }
    }

    void LoadData()
    {
        // Saved entries are matched by index to the objects FindGameObjectsWithTag returned, and
        // each object takes the saved name.
        for (int i = 0; i < owner.Length; i++)
        {
            owner[i].name = dataManager.ownerData[i].name;
            owner[i].GetComponent<Owner>().abilities = dataManager.ownerData[i].abilities;
            // A new inventory sized by the saved stockMax level. Items are added back below
            // through their holders.
            owner[i].GetComponent<Owner>().inventory = new CharacterAgent.Inventory(dataManager.ownerData[i].abilities.stockMax.level);
            owner[i].GetComponent<Owner>().dealCount = dataManager.ownerData[i].dealCount;
            owner[i].GetComponent<Owner>().money = dataManager.ownerData[i].money;
            owner[i].GetComponent<Owner>().guestInfo = dataManager.ownerData[i].guestInfo;
            owner[i].GetComponent<Owner>().ownerInfo = dataManager.ownerData[i].ownerInfo;
        }
        
        for(int i = 0; i < guest.Length; i++)
        {
            guest[i].name = dataManager.guestData[i].name;
            guest[i].GetComponent<Guest>().abilities = dataManager.guestData[i].abilities;
            guest[i].GetComponent<Guest>().inventory = new CharacterAgent.Inventory(dataManager.guestData[i].abilities.stockMax.level);
            guest[i].GetComponent<Guest>().dealCount = dataManager.guestData[i].dealCount;
            guest[i].GetComponent<Guest>().money = dataManager.guestData[i].money;
        }

        GameObject[] item = GameObject.FindGameObjectsWithTag("Item");
        for (int i = 0; i < item.Length; i++)
        {
            item[i].name = dataManager.itemData[i].name;
            // The sprite is the one the name ends with, e.g. "3_cup".
            item[i].GetComponent<SpriteRenderer>().sprite = System.Array.Find(m_itemManager.itemSprite, sprite => item[i].name.EndsWith("_" + sprite.name));
            item[i].GetComponent<Item>().Price_orig = dataManager.itemData[i].Price_orig;
            item[i].GetComponent<Item>().Popularity = dataManager.itemData[i].Popularity;
            item[i].GetComponent<Item>().ModelYear = dataManager.itemData[i].ModelYear;
            item[i].GetComponent<Item>().Rarity = dataManager.itemData[i].Rarity;
            item[i].GetComponent<Item>().Condition = dataManager.itemData[i].Condition;
            item[i].GetComponent<Item>().onSaled = dataManager.itemData[i].onSaled;
            // Every saved holder name must match an object in the scene. A holder that is neither
            // Guest nor Owner leaves the item unheld.
            if(GameObject.Find(dataManager.itemData[i].holderName).TryGetComponent(out Guest guest))
            {
                item[i].GetComponent<Item>().Holder = guest.gameObject;
                guest.inventory.AddItem(item[i].GetComponent<Item>());
            }
            else if(GameObject.Find(dataManager.itemData[i].holderName).TryGetComponent(out Owner owner))
            {
                item[i].GetComponent<Item>().Holder = owner.gameObject;
                owner.inventory.AddItem(item[i].GetComponent<Item>());
            }
        }
        // Restores the saved turn, and process 0 starts that day's opening.
        playTurn = dataManager.basicData.day;
        process = 0;
    }
}
