/*
 * Saves and restores game state as JSON files under ./Data. Save gathers the Owner-, Guest- and
 * Item-tagged objects, copies their fields into the nested serializable classes and writes one
 * file per class. Load only raises DayEventManager.loadGameFromData and loads MainScene, where
 * DayEventManager reads the files back through LoadJsonFile. While a "record" text exists, Update
 * shows the time stored in DayData.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DataManager : MonoBehaviour
{
    GameObject[] owners;
    GameObject[] guests;
    GameObject[] items;
    GameObject saveAlarm;

    /// <summary>
    /// Holds the turn number and the wall-clock time of the save.
    /// </summary>
    [System.Serializable]
    public class BasicData
    {
        public int day;
        public string time;

        public void UpdateData()
        {
            day = FindObjectOfType<DayEventManager>().playTurn;
            time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
    public BasicData basicData;

    [System.Serializable]
    public class OwnerData
    {
        public string name;
        public CharacterAgent.Abilities abilities;
        public int dealCount;
        public int money;
        public CharacterAgent.Status[] guestInfo;
        public CharacterAgent.Status[] ownerInfo;
    }
    public OwnerData[] ownerData;

    [System.Serializable]
    public class GuestData
    {
        public string name;
        public CharacterAgent.Abilities abilities;
        public int dealCount;
        public int money;
    }
    public GuestData[] guestData;

    [System.Serializable]
    public class ItemData
    {
        public string name;
        public int Price_orig;
        /// <summary>
        /// The holder is saved by object name and found again by name on load, so holder names need
        /// to be unique.
        /// </summary>
        public string holderName;
        public float Popularity;
        public float ModelYear;
        public float Rarity;
        public float Condition;
        public bool onSaled;
    }
    public ItemData[] itemData;

    [System.Serializable]
    public class EndingData
    {
        /// <summary>
        /// One profit entry per finished day, with index 0 for day 1.
        /// </summary>
        public int[] profit = new int[1];
        public int day;
        /// <summary>
        /// Index 7 holds the sign of world morality at the last save.
        /// </summary>
        public int[] infoNum = new int[8];
        public string[] infoStr = new string[5];

        /// <summary>
        /// Repeating the same day changes nothing. Otherwise the array grows by one with value
        /// last, which assumes profit holds exactly day - 1 entries. With entries for days 1 and 2,
        /// day 3 copies both into a length-3 array and puts value at index 2. Day 1 or lower
        /// overwrites the first slot.
        /// </summary>
        public void UpdateData(int day, int value)
        {
            if(this.day != day)
            {
                if(day > 1)
                {
                    int[] newProfit = new int[day];
                    int a;
                    for (a = 0; a < profit.Length; a++)
                    {
                        newProfit[a] = profit[a];
                    }
                    newProfit[a] = value;
                    profit = newProfit;
                }
                else
                {
                    profit[0] = value;
                }
                this.day = day;
            }
        }
    }
    public EndingData endingData;

    void Start()
    {
        // Looked up here once because GameObject.Find skips inactive objects, and the alarm is
        // deactivated right after.
        if(GameObject.Find("Save Alarm") != null)
        {
            saveAlarm = GameObject.Find("Save Alarm");
            if(saveAlarm != null)
            {
                saveAlarm.SetActive(false);
            }
        }
    }

    void Update()
    {
        if(GameObject.Find("record") != null)
        {
            // Reads and parses DayData from disk every frame, so DayData.json must exist while the
            // record text is in the scene.
            GameObject.Find("record").GetComponent<Text>().text = JsonUtility.FromJson<BasicData>(LoadJsonFile("./Data", "DayData")).time;
        }
    }

    public void Load()
    {
        // The static flag survives the scene load and tells DayEventManager.Start to rebuild from
        // the files.
        DayEventManager.loadGameFromData = true;
        LoadingSceneManager.LoadScene("MainScene");
    }

    public void Save()
    {
        // These arrays are read by SaveOwner, SaveGuest and SaveItem, so those methods depend on
        // Save having filled them first.
        owners = GameObject.FindGameObjectsWithTag("Owner");
        guests = GameObject.FindGameObjectsWithTag("Guest");
        items = GameObject.FindGameObjectsWithTag("Item");
        // A morality of exactly 0 counts as -1.
        if(FindObjectOfType<DayEventManager>().worldMorality > 0)
        {
            endingData.infoNum[7] = 1;
        }
        else
        {
            endingData.infoNum[7] = -1;
        }
        SaveOwner();
        SaveGuest();
        SaveItem();
        SaveBasic();
        SavePlayData();
        StartCoroutine(ActiveSaveAlarm());
    }

    public void SaveBasic()
    {
        basicData = new BasicData();
        basicData.UpdateData();
        CreateJsonFile("./Data", "DayData", JsonUtility.ToJson(basicData, true));
    }

    public void SaveOwner()
    {
        // Entries follow the order FindGameObjectsWithTag returned, and LoadData maps them back by
        // that same index.
        ownerData = new OwnerData[owners.Length];
        for(int i = 0; i < owners.Length; i++)
        {
            ownerData[i] = new OwnerData();
            ownerData[i].name = owners[i].name;
            ownerData[i].abilities = owners[i].GetComponent<Owner>().abilities;
            ownerData[i].dealCount = owners[i].GetComponent<Owner>().dealCount;
            ownerData[i].money = owners[i].GetComponent<Owner>().money;
            ownerData[i].guestInfo = owners[i].GetComponent<Owner>().guestInfo;
            ownerData[i].ownerInfo = owners[i].GetComponent<Owner>().ownerInfo;
        }
        CreateJsonFile("./Data", "OwnerData", JsonHelper.ToJson(ownerData, true));
    }

    public void SaveGuest()
    {
        guestData = new GuestData[guests.Length];
        for (int i = 0; i < guests.Length; i++)
        {
            guestData[i] = new GuestData();
            guestData[i].name = guests[i].name;
            guestData[i].abilities = guests[i].GetComponent<Guest>().abilities;
            guestData[i].dealCount = guests[i].GetComponent<Guest>().dealCount;
            guestData[i].money = guests[i].GetComponent<Guest>().money;
        }
        CreateJsonFile("./Data", "GuestData", JsonHelper.ToJson(guestData, true));
    }

    public void SaveItem()
    {
        itemData = new ItemData[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            itemData[i] = new ItemData();
            itemData[i].name = items[i].name;
            itemData[i].holderName = items[i].GetComponent<Item>().Holder.name;
            itemData[i].Price_orig = items[i].GetComponent<Item>().Price_orig;
            itemData[i].Popularity = items[i].GetComponent<Item>().Popularity;
            itemData[i].ModelYear = items[i].GetComponent<Item>().ModelYear;
            itemData[i].Rarity = items[i].GetComponent<Item>().Rarity;
            itemData[i].Condition = items[i].GetComponent<Item>().Condition;
            itemData[i].onSaled = items[i].GetComponent<Item>().onSaled;
        }
        CreateJsonFile("./Data", "ItemData", JsonHelper.ToJson(itemData, true));
    }

    public void SavePlayData()
    {
        CreateJsonFile("./Data", "PlayData", JsonUtility.ToJson(endingData, true));
    }

    private void CreateJsonFile(string createPath, string fileName, string jsonData)
    {
        // FileMode.Create replaces an existing file. The path is relative to the working
        // directory, and FileStream does not create a missing Data folder.
        FileStream fileStream = new FileStream(string.Format("{0}/{1}.json", createPath, fileName), FileMode.Create);
        byte[] data = Encoding.UTF8.GetBytes(jsonData);
        fileStream.Write(data, 0, data.Length);
        fileStream.Close();
    }

    public string LoadJsonFile(string loadPath, string fileName)
    {
        // FileMode.Open throws if the file does not exist.
        FileStream fileStream = new FileStream(string.Format("{0}/{1}.json", loadPath, fileName), FileMode.Open);
        byte[] data = new byte[fileStream.Length];
        fileStream.Read(data, 0, data.Length);
        fileStream.Close();
        return Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// Shows the saving text for 3 seconds, then the done text for 1.5 seconds, then hides the
    /// alarm. It relies on the alarm found in Start.
    /// </summary>
    IEnumerator ActiveSaveAlarm()
    {
        saveAlarm.SetActive(true);
        saveAlarm.GetComponent<Text>().text = "기록 중...";
        yield return new WaitForSeconds(3f);
        saveAlarm.GetComponent<Animation>().Stop();
        saveAlarm.GetComponent<Text>().text = "저장 완료";
        yield return new WaitForSeconds(1.5f);
        saveAlarm.SetActive(false);
    }
}
