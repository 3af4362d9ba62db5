/*
 * Models the shop owner as an ML-Agents agent carrying ability levels, an item inventory, the deal
 * being appraised, action-state flags, money and a set of reward amounts. Nested types hold each
 * part: Abilities addresses eight Ability levels by index 0 to 7, Inventory keeps a compacted
 * array of Item references, TransactionInfo tracks one item's appraisal range, and State switches
 * between preset flag combinations. Timer works across repeated calls and sets state.actAble back
 * to true once timerTime seconds pass.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.MLAgents;
using Unity.MLAgents.Policies;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Sensors.Reflection;


[System.Serializable]
public class CharacterAgent : Agent
{
    [HideInInspector]
    public DayEventManager dayEventManager;

    [HideInInspector]
    public ItemManager itemManager;

    public Abilities abilities;

    public Inventory inventory;

    public TransactionInfo transactionInfo;

    [Header("Day Count")]
    public int dayCount;
    public int dealCount;
    // The clear rewards come once a day's end, on its first frame.
    protected bool dayCleared;

    [Header("Monituring")]
    public Item itemPick;

    [SerializeField]
    public State state;

    public int money;
    [HideInInspector]
    public int wealth;

    /// <summary>
    /// Length in seconds of the current timed action, read by Timer.
    /// </summary>
    [HideInInspector]
    public float timerTime;
    /// <summary>
    /// While true, the next Timer call starts a new countdown instead of measuring one.
    /// </summary>
    [HideInInspector]
    public bool timer;
    private float now;

    [HideInInspector]
    public float rate;
    [HideInInspector]
    public int percent;

    /// <summary>
    /// Picks the counted item with the lowest Condition, keeping the earlier one on ties because
    /// the comparison is strict. The scan starts from slot 0, so if that slot is null itemPick
    /// stays null, since later items are compared only against a non-null pick; after SortInventory
    /// the counted slots are non-null.
    /// </summary>
    public void SelectItem_C()
    {
        itemPick = inventory.items[0];

        if (inventory.itemCount > 1)
        {
            for (int i = 1; i < inventory.itemCount; i++)
            {

                if (inventory.items[i] != null)
                {
                    if (itemPick != null)
                    {
                        if (inventory.items[i].Condition < itemPick.Condition)
                        {
                            itemPick = inventory.items[i];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same scan as SelectItem_C, but keeps the item with the lowest Price; prices 300, 120, 120
    /// pick the first 120.
    /// </summary>
    public void SelectItem_P()
    {
        itemPick = inventory.items[0];

        if (inventory.itemCount > 1)
        {
            for (int i = 1; i < inventory.itemCount; i++)
            {

                if (inventory.items[i] != null)
                {
                    if (itemPick != null)
                    {
                        if (inventory.items[i].Price < itemPick.Price)
                        {
                            itemPick = inventory.items[i];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds ability to Condition only for items this agent holds, then caps it at 10; Condition 8.5
    /// with ability 3 gives 11.5, stored as 10.
    /// </summary>
    public void Repair(Item item, int ability)
    {
        if (item.Holder == this.gameObject)
        {
            item.Condition = item.Condition + ability;
            if (item.Condition > 10f)
            {
                item.Condition = 10f;
            }
        }
    }

    /// <summary>
    /// Maps an action value to a price rate; the out parameter shadows the rate field, so the field
    /// is not written. Act 3 gives (3 - 6) / 10 = -0.3, act 7 gives (7 - 4) / 10 = 0.3, and act 5
    /// satisfies the first range, giving -0.1. Zero, negatives and values of 10 or more keep the
    /// initial 0.
    /// </summary>
    public void Bargain(float act, out float rate)
    {
        rate = 0f;

        if (act == 0f)
        {
            rate = 0f;
        }
        else if (act > 0f && act <= 5f)
        {
            rate = (act - 6f) / 10f;
        }
        else if (act >= 5f && act < 10f)
        {
            rate = (act - 4f) / 10f;
        }
    }

    /// <summary>
    /// Works only across repeated calls: a call with timer set records the start, later calls
    /// update percent, and once timerTime seconds pass it re-arms timer and sets state.actAble so
    /// the agent can act again.
    /// </summary>
    public void Timer()
    {
        if (timer == true)
        {
            now = Time.time;
            timer = false;
        }
        else
        {
            if (timerTime > Time.time - now)
            {
                // Elapsed time over duration, truncated; 1.5 seconds of a 4 second action gives
                // 37.
                percent = (int)((Time.time - now) / timerTime * 100);

                // Only the object named Player(Owner) writes the on-screen cursor text, so other
                // agents run the timer without touching the UI.
                if (this.name == "Player(Owner)")
                {
                    GameObject.Find("Cursor Timer").GetComponent<Text>().text = percent + "%";
                }
            }
            else
            {
                timer = true;
                state.actAble = true;
            }
        }
    }

    /// <summary>
    /// Fixed reward amounts named after the event each scores; negative values are penalties, and
    /// the largest magnitudes, 1 and -1, belong to getRich and bankrupt.
    /// </summary>
    [HideInInspector]
    public float reward00_defaultTime = -0.0001f;
    [HideInInspector]
    public float reward01_wrongAct = -0.001f;
    [HideInInspector]
    public float reward02_10dayClear = 0.1f;
    [HideInInspector]
    public float reward03_20dayClear = 0.1f;
    [HideInInspector]
    public float reward04_10dayFail = -0.1f;
    [HideInInspector]
    public float reward05_20dayFail = -0.1f;
    [HideInInspector]
    public float reward06_getRich = 1f;
    [HideInInspector]
    public float reward07_bankrupt = -1f;
    [HideInInspector]
    public float reward08_reputationFailed = -0.1f;
    [HideInInspector]
    public float reward09_goShop = 0.01f;
    [HideInInspector]
    public float reward10_acceptDeal = 0.01f;
    [HideInInspector]
    public float reward11_dealBonus = 0.001f;
    [HideInInspector]
    public float reward12_waitingShop = -0.00001f;
    [HideInInspector]
    public float reward13_repeatAct = -0.0005f;
    [HideInInspector]
    public float reward14_wrongDeal = -0.0005f;
    [HideInInspector]
    public float reward15_noDealDay = -0.0005f;
    [HideInInspector]
    public float reward16_levelUpBonus = 0.005f;
    [HideInInspector]
    public float reward17_ExitStore = -0.00001f;

    /// <summary>
    /// Three scores that default to 1, addressed by index 0, 1 and 2 through GetValue and SetValue.
    /// </summary>
    [System.Serializable]
	public class Status
	{
        public float morality;
        public float service;
        public float reputation;

        public Status()
        {
            morality = 1f;
            service = 1f;
            reputation = 1f;
        }

        public Status(float n)
        {
            morality = n;
            service = n;
            reputation = n;
        }

        public Status(float a, float b, float c)
        {
            morality = a;
            service = b;
            reputation = c;
        }

        public float GetValue(int n)
        {
            switch (n)
            {
                case 0:
                    return morality;
                case 1:
                    return service;
                case 2:
                    return reputation;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// The value parameter is an int, so only whole numbers can be stored this way; an unknown
        /// index changes nothing.
        /// </summary>
        public void SetValue(int num, int value) //0은 정직성, 1은 서비스, 2는 명성
        {
            switch (num)
            {
                case 0:
                    morality = value;
                    return;
                case 1:
                    service = value;
                    return;
                case 2:
                    reputation = value;
                    return;
            }
        }
    }

    [System.Serializable]
    public class Abilities
    {
        /// <summary>
        /// One upgradeable level; the upgrade cost is level times levelUpCostRate, which every
        /// constructor leaves at 10000.
        /// </summary>
        [System.Serializable]
        public class Ability
        {
            public int level;
            int levelUpCostRate = 10000;

            public Ability()
            {
                level = 1;
                levelUpCostRate = 10000;
            }

            public Ability(int n)
            {
                level = n;
            }
            /// <summary>
            /// Reports the cost of the next upgrade and whether one is allowed, refusing levels of
            /// 10 and above: level 3 gives cost 30000 and able true, level 10 gives 100000 and able
            /// false.
            /// </summary>
            public void LevelCheck(out bool able, out int cost)
            {
                cost = level * levelUpCostRate;

                if (level >= 10)
                {
                    able = false;
                }
                else
                {
                    able = true;
                }
            }

            public int UpCost()
            {
                return level * levelUpCostRate;
            }
        }

        /// <summary>
        /// The methods below address abilities by index: 0 stockMax, 1 leadTime, 2 preservation, 3
        /// repair, 4 collectInfoNum, 5 sociability, 6 appraisal, 7 selling.
        /// </summary>
        public Ability stockMax;

        public Ability leadTime;

        public Ability preservation;

        public Ability repair;

        public Ability collectInfoNum;

        public Ability sociability;

        public Ability appraisal;

        public Ability selling;

        public bool able;
        public int cost;

        public Abilities(int n)
        {
            stockMax = new Ability(n);
            leadTime = new Ability(n);
            preservation = new Ability(n);
            repair = new Ability(n);
            collectInfoNum = new Ability(n);
            sociability = new Ability(n);
            appraisal = new Ability(n);
            selling = new Ability(n);
        }

        public Abilities(int a, int b, int c, int d, int e, int f, int g, int h)
        {
            stockMax = new Ability(a);
            leadTime = new Ability(b);
            preservation = new Ability(c);
            repair = new Ability(d);
            collectInfoNum = new Ability(e);
            sociability = new Ability(f);
            appraisal = new Ability(g);
            selling = new Ability(h);
        }

        public int GetLevel(int n)
        {
            switch (n)
            {
                case 0:
                    return stockMax.level;
                case 1:
                    return leadTime.level;
                case 2:
                    return preservation.level;
                case 3:
                    return repair.level;
                case 4:
                    return collectInfoNum.level;
                case 5:
                    return sociability.level;
                case 6:
                    return appraisal.level;
                case 7:
                    return selling.level;
                default:
                    return 0;
            }
        }

        public int GetCost(int n)
        {
            switch (n)
            {
                case 0:
                    return stockMax.UpCost();
                case 1:
                    return leadTime.UpCost();
                case 2:
                    return preservation.UpCost();
                case 3:
                    return repair.UpCost();
                case 4:
                    return collectInfoNum.UpCost();
                case 5:
                    return sociability.UpCost();
                case 6:
                    return appraisal.UpCost();
                case 7:
                    return selling.UpCost();
                default:
                    return 0;
            }
        }

        public string GetName(int n)
        {
            switch (n)
            {
                case 0:
                    return "보관함 크기";
                case 1:
                    return "행동 속도";
                case 2:
                    return "물품 관리 능력";
                case 3:
                    return "수리 능력";
                case 4:
                    return "정보 수집력";
                case 5:
                    return "소통 능력";
                case 6:
                    return "물품 감정 능력";
                case 7:
                    return "물품 처분 능력";
                default:
                    return "-";
            }
        }

        /// <summary>
        /// Raises a level by one with no cap or cost check, so the level 10 limit and the cost hold
        /// only if the caller checks LevelCheck first; an unknown index does nothing.
        /// </summary>
        public void LevelUp(int n)
        {
            switch (n)
            {
                case 0:
                    stockMax.level = stockMax.level + 1;
                    return;
                case 1:
                    leadTime.level = leadTime.level + 1;
                    return;
                case 2:
                    preservation.level = preservation.level + 1;
                    return;
                case 3:
                    repair.level = repair.level + 1;
                    return;
                case 4:
                    collectInfoNum.level = collectInfoNum.level + 1;
                    return;
                case 5:
                    sociability.level = sociability.level + 1;
                    return;
                case 6:
                    appraisal.level = appraisal.level + 1;
                    return;
                case 7:
                    selling.level = selling.level + 1;
                    return;
            }
        }

        /// <summary>
        /// Delegates to the indexed ability; both out values must be assigned on every path, so the
        /// default case sets able false and cost 0.
        /// </summary>
        public void LevelCheck(int n, out bool able, out int cost)
        {
            switch (n)
            {
                case 0:
                    stockMax.LevelCheck(out able, out cost);
                    break;
                case 1:
                    leadTime.LevelCheck(out able, out cost);
                    break;
                case 2:
                    preservation.LevelCheck(out able, out cost);
                    break;
                case 3:
                    repair.LevelCheck(out able, out cost);
                    break;
                case 4:
                    collectInfoNum.LevelCheck(out able, out cost);
                    break;
                case 5:
                    sociability.LevelCheck(out able, out cost);
                    break;
                case 6:
                    appraisal.LevelCheck(out able, out cost);
                    break;
                case 7:
                    selling.LevelCheck(out able, out cost);
                    break;
                default:
                    able = false;
                    cost = 0;
                    return;
            }
        }
    }

    /// <summary>
    /// Five flags switched together by the preset methods below, so they stay in known
    /// combinations.
    /// </summary>
    [System.Serializable]
    public class State
    {
        public bool actAble;
        public bool businessAble;
        public bool onBusiness;
        public bool dealAccept;
        public bool waitResponse;

        public State()
        {
            actAble = true;
            businessAble = true;
            onBusiness = false;
            dealAccept = false;
            waitResponse = false;
        }

        /// <summary>
        /// Idle preset: free to act and to do business, with no guest deal under way.
        /// </summary>
        public void Waiting()
        {
            actAble = true;
            businessAble = true;
            onBusiness = false;
            dealAccept = false;
            waitResponse = false;
        }

        /// <summary>
        /// Guest preset: business in progress, actions blocked, waiting for a response with no deal
        /// accepted yet.
        /// </summary>
        public void ActingGuestIn()
        {
            actAble = false;
            businessAble = false;
            onBusiness = true;
            dealAccept = false;
            waitResponse = true;
        }

        public void DealAgree()
        {
            actAble = false;
            businessAble = false;
            onBusiness = true;
            dealAccept = true;
            waitResponse = true;
        }
    }

    /// <summary>
    /// The item under negotiation with its appraised price range and its appraisal and bargain
    /// counts; Reset_Tran returns all of it to the constructor's values.
    /// </summary>
    [System.Serializable]
    public class TransactionInfo
    {
        public Item item;
        public int appraisedPrice_min;
        public int appraisedPrice_max;
        public int appraisalCount;
        public int bargainCount;

        public TransactionInfo()
        {
            item = null;
            appraisalCount = 0;
            appraisedPrice_min = 0;
            appraisedPrice_max = 0;
            bargainCount = 0;
        }

        /// <summary>
        /// Each appraisal plus higher ability narrows the range: rate is (10 - (count + ability)) /
        /// 10, e.g. count 2 and ability 3 give 0.5, so an estimate within ±25% of Price is given a
        /// range of ±50%. From count + ability 10 on, the range is Price itself.
        /// </summary>
        public void AppraiseItem(int ability)
        {
            if (item != null)
            {
                int CalPrice;
                // Mathf.Max keeps rate at 0 once count plus ability reaches 10, instead of letting
                // it go negative.
                float rate = Mathf.Max(0, (10 - (appraisalCount + ability)) / 10f);

                if (rate > 0)
                {
                    // The estimate lands within plus or minus rate/2 of Price; Price 1000 and rate
                    // 0.4 give an estimate between 800 and 1200.
                    CalPrice = (int)(item.Price * Random.Range((1.0f - (rate / 2)), (1.0f + (rate / 2))));
                }
                else
                {
                    CalPrice = item.Price;
                }

                // With estimate 1100 and rate 0.4 this gives min 660 and max 1540, which contains
                // the true Price of 1000.
                appraisedPrice_min = (int)(CalPrice * (1.0f - rate));
                appraisedPrice_max = (int)(CalPrice * (1.0f + rate));

                // A negative minimum is raised to 0; otherwise, when truncation leaves Price on or
                // beyond a bound, that bound is moved onto Price. With rate 0 both bounds already
                // equal Price and neither assignment runs.
                if (appraisedPrice_min < 0)
                {
                    appraisedPrice_min = 0;
                }
                else if (item.Price <= appraisedPrice_min || item.Price >= appraisedPrice_max)
                {
                    if (item.Price > appraisedPrice_min)
                    {
                        appraisedPrice_max = item.Price;
                    }
                    else if (item.Price < appraisedPrice_max)
                    {
                        appraisedPrice_min = item.Price;
                    }
                }

                // Counting after the range is set makes the next appraisal of the same item
                // narrower.
                appraisalCount++;
            }
        }

        public void Reset_Tran()
        {
            item = null;
            appraisalCount = 0;
            appraisedPrice_min = 0;
            appraisedPrice_max = 0;
            bargainCount = 0;
        }
    }

    /// <summary>
    /// Holds Item references in a fixed-size array whose length is the stock limit; itemCount
    /// counts the filled slots, which SortInventory packs at the front.
    /// </summary>
    [System.Serializable]
    public class Inventory
    {
        public Item[] items;
        public int itemCount;

        public Inventory(int stockMax)
        {
            items = new Item[stockMax];
            itemCount = 0;
        }

        /// <summary>
        /// Compacts first so itemCount points at the first free slot; when the array is full, the
        /// incoming item's GameObject is destroyed instead of stored.
        /// </summary>
        public void AddItem(Item item)
        {
            SortInventory();

            if (itemCount >= items.Length)
            {
                Destroy(item.gameObject);
            }
            else
            {
                items[itemCount] = item;
                itemCount++;
            }
        }

        /// <summary>
        /// Removes an item by reference, destroys its GameObject and shifts later items left: for
        /// [A, B, C] removing B, itemCount drops to 2, C moves into slot 1 and slot 2 is nulled,
        /// giving [A, C, null].
        /// </summary>
        public void DisposeItem(Item item)
        {
            SortInventory();

            if (itemCount > 0)
            {
                int i = 0;

                for (; i < itemCount; i++)
                {
                    if (item == items[i])
                    {
                        break;
                    }
                }

                itemCount--;
                Destroy(items[i].gameObject);

                if (i < itemCount)
                {
                    for (int j = i; j < itemCount; j++)
                    {
                        items[j] = items[j + 1];
                        items[j + 1] = null;
                    }
                    items[itemCount] = null;
                }
            }

            SortInventory();
        }

        /// <summary>
        /// Rebuilds the array at the same length, keeping order, dropping null slots and repeated
        /// references, and recounting itemCount: [A, null, A, B] becomes [A, B, null, null] with
        /// itemCount 2. A new array replaces items, so any other reference to the old array no
        /// longer sees changes.
        /// </summary>
        public void SortInventory()
        {
            Item[] SortItem = new Item[items.Length];
            int SortIndex = 0;
            itemCount = 0;

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    bool overlaped = false;

                    for (int j = 0; j < SortIndex; j++)
                    {
                        if (SortItem[j] == items[i])
                        {
                            overlaped = true;
                        }
                    }

                    if (!overlaped)
                    {
                        SortItem[SortIndex] = items[i];
                        SortIndex++;
                        itemCount++;
                    }
                }
            }

            items = SortItem;
        }

        /// <summary>
        /// Destroys the GameObject of every counted item; the slots and itemCount are not reset
        /// here.
        /// </summary>
        public void EmptyInventory()
        {
            SortInventory();

            for (int i = 0; i < itemCount; i++)
            {
                Destroy(items[i].gameObject);
            }
        }
    }
}
