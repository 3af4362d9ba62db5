/*
 * Creates items and moves them between characters' inventories. Generate instantiates an item with
 * a random sprite and a running number in its name, then gives it to a random guest with room. The
 * two-argument UpdateHolder transfers an item to a given holder, removing it from the previous
 * holder's array and keeping that array packed. Update refreshes the list of objects tagged Item
 * every frame.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    public GameObject[] item;

    public GameObject itemPrefab;

    public Sprite[] itemSprite;

    private DayEventManager dayEventManager;

    [HideInInspector]
    public float NaturalDamage;

    private int itemCount;

    //Start is called before the first frame update
    void Start()
    {
        dayEventManager = FindObjectOfType<DayEventManager>();
        // This is the per-second condition loss that Item.Update applies during process 2.
        NaturalDamage = .01f;
        GameReset();
    }

    public void GameReset(){
        // Numbering restarts, so the next generated item's name starts with "1_" followed by its
        // sprite name.
        itemCount = 1;
    }

    // Update is called once per frame
    void Update()
    {
        item = GameObject.FindGameObjectsWithTag("Item");
    }

    public Item Generate(){
        GameObject item_temp = Instantiate(itemPrefab, GameObject.Find("Item on Inventory").transform);

        // The integer Random.Range excludes its upper bound, so every index is valid and any
        // sprite can be picked.
        item_temp.GetComponent<SpriteRenderer>().sprite = itemSprite[Random.Range(0, itemSprite.Length)];

        item_temp.name = (itemCount++) +"_"+ item_temp.GetComponent<SpriteRenderer>().sprite.name;
        UpdateHolder(item_temp.GetComponent<Item>());

        return item_temp.GetComponent<Item>();
    }

    /// <summary>
    /// A num of 0 returns an empty array.
    /// </summary>
    public Item[] Generate(int num){
        Item[] item_new = new Item[num];

        for(int i = 0; i < num; i++){
            item_new[i] = Generate();
        }

        return item_new;
    }

    public void UpdateHolder(Item item, GameObject holder){
        // The move happens only when the new holder is below its stockMax level; otherwise only a
        // log line is written.
        CharacterAgent new_owner = holder.GetComponent<CharacterAgent>();
        //추가하고자 하는 인물의 보유량을 초과하지 않았을 경우
        if (new_owner.inventory.itemCount < new_owner.abilities.stockMax.level) {
            //기존 주인이 있을 경우
            if(item.Holder) {
                CharacterAgent old_owner = item.Holder.GetComponent<CharacterAgent>();

                int k = 0;
                //기존 주인의 보유량에서 삭제하고자 하는 물건이 몇번인지 찾는다.
                for(; k < old_owner.inventory.itemCount; k++) {
                    if(item == old_owner.inventory.items[k])
                        break;
                }
                //보유량 줄이기, 하나씩 땡기기
                old_owner.inventory.itemCount--;
                // Example: items A, B, C with count 3, moving B. k is 1, the count drops to 2, C
                // moves into slot 1 and slot 2 is cleared, leaving A, C.
                if(k <= old_owner.inventory.itemCount) {
                    // Shifts the later items left by one to close the gap; the last slot is then
                    // cleared, also when the item itself was the last one.
                    for(int j = k; j < old_owner.inventory.itemCount; j++) {
                        old_owner.inventory.items[j] = old_owner.inventory.items[j + 1];
                        old_owner.inventory.items[j + 1] = null;
                    }
                    old_owner.inventory.items[old_owner.inventory.itemCount] = null;
                }
                Debug.Log(old_owner.name + " saled " + item + " to " + new_owner.name);
            }
            item.Holder = holder;
            new_owner.inventory.AddItem(item);

        }else{
            Debug.Log("Stock is full. <"+holder.name);
        }
    }

    /// <summary>
    /// Items are moved in order. Once the holder is full, the remaining items stay with their
    /// current holders.
    /// </summary>
    public void UpdateHolder(Item[] item, GameObject holder){
        int length = item.Length;

        for(int i = 0; i < length; i++){
            UpdateHolder(item[i], holder);        
        }
    }

/// <summary>
/// Does nothing if the item already has a holder. Otherwise it tries up to 50 random guests, with
/// repeats allowed, and gives the item to the first one with room. After 50 misses the item's
/// object is destroyed.
/// </summary>
public void UpdateHolder(Item item){
    int k = 0;
    while(item.Holder == null){
        if(k++ >= 50){
            Destroy(item.gameObject);
            return;
        }

        // The integer Random.Range excludes the array length, so n is always a valid guest index.
        int n = Random.Range(0, dayEventManager.guest.Length);
        if (dayEventManager.guest[n].GetComponent<Guest>().inventory.itemCount < dayEventManager.guest[n].GetComponent<Guest>().abilities.stockMax.level)
        {
            item.Holder = dayEventManager.guest[n];
            dayEventManager.guest[n].GetComponent<Guest>().inventory.AddItem(item);
            return;
        }
    }
}
}
