/*
 * Mirrors the owner's inventory as a horizontal strip of clickable slots and scrolls it with two
 * arrow buttons. Each frame Update compares the owner's item count with the count last drawn and,
 * on any change, destroys every slot and rebuilds them from the inventory array. It then runs the
 * scroll step and refreshes the "count/maximum" label. The hover state set by HoverLeft,
 * HoverRight and HoverOut drives the scrolling, and UpInventory toggles the strip's slide
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryUI : MonoBehaviour
{
    private GameObject Player;
    private Owner Player_info;
    private DayEventManager dayEventManager;
    private int lastStockNum;
    private GameObject[] Player_inventory;
    private GameObject SlotHead;
    private GameObject Left;
    private GameObject Right;
    private Text ItemNum;

    public GameObject InventoryPrefab;
    public GameObject ItemPrefab;
    public Sprite ArrowL_50;
    public Sprite ArrowL_80;
    public Sprite ArrowR_50;
    public Sprite ArrowR_80;

    private float imageSize;
    private float endPoint;
    private bool inventoryUp;
    public Arrow hover;

    public enum Arrow { none, left, right };

    private void Start()
    {
        Player = GameObject.Find("Player(Owner)");
        Player_info = Player.GetComponent<Owner>();
        dayEventManager = FindObjectOfType<DayEventManager>();

        lastStockNum = 0;
        SlotHead = GameObject.Find("Slot Head");
        Left = GameObject.Find("ArrowL");
        Right = GameObject.Find("ArrowR");
        imageSize = SlotHead.GetComponent<RectTransform>().rect.height;
        endPoint = 0f;
        hover = Arrow.none;
        inventoryUp = false;

        // A one-element array gives ResetInventory something to walk before the first rebuild.
        Player_inventory = new GameObject[1];
        ItemNum = GameObject.Find("Item Num").GetComponent<Text>();
    }

    private void Update()
    {
        // A rebuild happens only when the count differs, so changes that keep the count the same
        // leave the drawn slots as they are.
        if(lastStockNum != Player_info.inventory.itemCount)
        {
            UpdateInventory();
        }

        ScrollInventory();
        ItemNum.text = lastStockNum+"/"+Player_info.abilities.stockMax.level;

        //인벤토리의 팝업창 처리
        if (dayEventManager.process != 2 || Player_info.inventory.itemCount == 0)
            GameObject.Find("PopUp Info").GetComponent<CanvasGroup>().alpha = 0;
    }

    void UpdateInventory()
    {
        ResetInventory();
        lastStockNum = Player_info.inventory.itemCount;
        Player_inventory = new GameObject[lastStockNum];

        //인벤토리에 오브젝트 만들기
        for(int i=0; i<lastStockNum; i++)
        {
           GameObject item_object = Make(Player_info.inventory.items[i]);
            // Slots step by 1.2 slot heights, a slot plus a 0.2 gap. With height 100, slot 3 sits
            // at x 360.
            item_object.GetComponent<RectTransform>().anchoredPosition = new Vector2(imageSize * 1.2f * i, 0);
            Player_inventory[i] = item_object;
        }

        //이동하는 인벤토리의 끝 위치
        endPoint = imageSize * (lastStockNum*1.2f-0.2f) - GameObject.Find("Slot").GetComponentInParent<RectTransform>().rect.width;
        //인벤토리 문구 갱신
        ItemNum.text = lastStockNum+"/"+Player_info.abilities.stockMax.level;
    }

    private GameObject Make(Item item){
        GameObject item_new = Instantiate(InventoryPrefab, SlotHead.transform);
        item_new.GetComponent<Image>().sprite = item.GetComponent<SpriteRenderer>().sprite;
        // Each new slot gets a random hue at saturation 0.2, so slots can change colour on every
        // rebuild.
        item_new.GetComponent<Image>().color = Color.HSVToRGB(Random.Range(0f, 1f), 0.2f, 1f);
        item_new.GetComponent<InventoryItem>().item = item;
        return item_new;
    }

    public void HoverLeft()
    {
        hover = Arrow.left;
    }

    public void HoverRight()
    {
        hover = Arrow.right;
    }

    public void HoverOut()
    {
        hover = Arrow.none;
    }
    public void ResetInventory()
    {
        if (Player_inventory.Length != 0)
        {
            for (int i = 0; i < Player_inventory.Length; i++)
            {
                Destroy(Player_inventory[i]);
            }
        }
    }

        /// <summary>
        /// Hides the info popup when sliding down, and flips inventoryUp only after choosing the
        /// animation.
        /// </summary>
        public void UpInventory()
    {
        if (inventoryUp)
        {
            GetComponent<Animation>().Play("InventoryDown");
            GameObject.Find("PopUp Info").GetComponent<CanvasGroup>().alpha = 0;
        }
        else
        {
            GetComponent<Animation>().Play("InventoryUp");
        }
        inventoryUp = !inventoryUp;
    }

    private void ScrollInventory()
    {
        // Both arrows are shown first, then hidden at an end. If the hidden arrow was hovered, the
        // hover is dropped and the cursor reset so scrolling stops.
        Left.SetActive(true);
        Right.SetActive(true);

        if (SlotHead.GetComponent<RectTransform>().anchoredPosition.x >= 0)
        {
            Left.SetActive(false);
            if(hover == Arrow.left)
            {
                FindObjectOfType<MousePointer>().CursorBasic();
                HoverOut();
            }
        }
        if (-SlotHead.GetComponent<RectTransform>().anchoredPosition.x >= endPoint)
        {
            Right.SetActive(false);
            if (hover == Arrow.right)
            {
                FindObjectOfType<MousePointer>().CursorBasic();
                HoverOut();
            }
        }

        // A hovered arrow shifts the strip 10 units per frame, so scroll speed depends on frame
        // rate, and swaps in that arrow's brighter sprite.
        switch (hover)
        {
            case Arrow.none:
                Left.GetComponent<Image>().sprite = ArrowL_50;
                Right.GetComponent<Image>().sprite = ArrowR_50;
                break;

            case Arrow.left:
                SlotHead.GetComponent<RectTransform>().anchoredPosition += Vector2.right*10;
                Left.GetComponent<Image>().sprite = ArrowL_80;
                break;

            case Arrow.right:
                SlotHead.GetComponent<RectTransform>().anchoredPosition += Vector2.left*10;
                Right.GetComponent<Image>().sprite = ArrowR_80;
                break;
        }
    }

    public void popDown()
    {
        // Reverses the setup from InventoryItem.OnPointerClick: the icon pops down and the panel
        // stops catching clicks.
        GameObject.Find("PopUp Icon").GetComponent<Animation>().Play("InventoryIconPOPDOWN");
        GameObject.Find("Panel").GetComponent<Image>().raycastTarget = false;
    }
}
