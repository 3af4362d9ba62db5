/*
 * Represents one tradeable item whose price is recomputed every frame from four stats, plus a
 * nested record of a bargain over it. Holder names the character that owns it. The day manager's
 * process value decides the per-frame work: in process 2 the condition wears down, and in process
 * 3 an item missing from its holder's inventory destroys itself.
 */
using UnityEngine;

[System.Serializable]
public class Item : MonoBehaviour
{
    [System.Serializable]
    public class Transaction_item
    {
        public int guestPrice;
        public int ownerPrice;
        public int finalPrice;
        public int bargainCount;
        public Guest guest;
        public Owner owner;
        public bool isItemGuests;

        public Transaction_item()
        {
            guestPrice = 0;
            ownerPrice = 0;
            finalPrice = 0;
            bargainCount = 0;
            guest = null;
            owner = null;
        }

        /// <summary>
        /// Clears the same fields as the constructor and leaves isItemGuests unchanged.
        /// </summary>
        public void ResetInfo()
        {
            guestPrice = 0;
            ownerPrice = 0;
            finalPrice = 0;
            bargainCount = 0;
            guest = null;
            owner = null;
        }
    }

    [Header("Main Status")]
    public int Price;
    public GameObject Holder;
    public int Price_orig;

    public bool onDesk;

    private DayEventManager m_dayEventManager;

    [Header("Monitoring")]
    public float Popularity;
    public float ModelYear;
    public float Rarity;
    public float Condition;

    public bool broken;

    public bool onSaled;

    public int bargainTime;

    public Transaction_item transaction;

    void Start()
    {
        m_dayEventManager = FindObjectOfType<DayEventManager>();
        if (m_dayEventManager.isTutorial)
        {
            // Tutorial items get fixed stats, priced 4*4*4*5 = 320, and belong to the tutorial
            // guest.
            Popularity = 4;
            ModelYear = 4;
            Rarity = 4;
            Condition = 5;
            Price = 0;
            Holder = FindObjectOfType<TestGuest>().gameObject;
        }
        else
        {
            transaction = new Transaction_item();

            // These ranges give prices from 3*3*1*2 = 18 up to 6*6*6*5 = 1080.
            Popularity = Random.Range(3.0f, 6.0f);
            ModelYear = Random.Range(3.0f, 6.0f);
            Rarity = Random.Range(1.0f, 6.0f);
            Condition = Random.Range(2.0f, 5.0f);
            Price = 0;
        }
        broken = false;

        onDesk = false;

        onSaled = false;
    }

    
    void Update()
    {
        // The cast truncates toward zero, so a product of 320.9 gives 320.
        Price = (int)(Popularity * ModelYear * Rarity * Condition);

        if (!onDesk && !m_dayEventManager.isTutorial)
            gameObject.transform.SetParent(GameObject.Find("Item on Inventory").transform, false);

        if (m_dayEventManager.process == 2)
        {
            // NaturalDamage is a per-second rate. At 0.01, condition falls by 0.6 per minute.
            Condition -= FindObjectOfType<ItemManager>().NaturalDamage * Time.deltaTime;
            return;
        }
        else if(m_dayEventManager.process == 3)
        {
            if (Holder != null)
            {
                Item[] stocks = Holder.GetComponent<CharacterAgent>().inventory.items;
                // 99 means not found, and an item absent from its holder's items is destroyed.
                // Nothing happens here when Holder is null.
                int numPick = 99;
                if (stocks.Length != 0)
                {
                    for (int i = 0; i < stocks.Length; i++)
                    {
                        if (stocks[i] == this) numPick = i;
                    }
                }
                if (numPick == 99) Destroy(this.gameObject);
                return;
            }
        }
    }
}
