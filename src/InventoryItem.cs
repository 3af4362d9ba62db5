/*
 * Turns one inventory slot into a hover and click target for the Item it shows. Hovering reveals
 * the shared "PopUp Info" popup with the item's name and four rounded stats, and Update keeps that
 * popup beside the mouse. Clicking pops an icon up over the slot, makes the panel catch clicks,
 * and hands the item to the owner as its pick when acting is allowed. InventoryUI.popDown undoes
 * the icon and the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

    [HideInInspector]
    public Item item;
    private GameObject popup;
    private GameObject panel;
    private bool popup_up;
    private Text PointerEnterName;
    private Text PointerEnterValue;

    private void Start()
    {
        popup_up = false;
        popup = GameObject.Find("PopUp Info");
        PointerEnterName = GameObject.Find("Item Name").GetComponent<Text>();
        PointerEnterValue = GameObject.Find("Item Value").GetComponent<Text>();
        panel = GameObject.Find("Panel");
        // The panel starts click-through, and only a slot click makes it block the pointer.
        panel.GetComponent<Image>().raycastTarget = false;
    }

    private void Update()
    {
        if(popup_up)
        {
            // Offsets the popup 10 pixels right and up from the cursor so it does not sit under
            // it.
            popup.GetComponent<RectTransform>().position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) + Vector2.one * 10;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        FindObjectOfType<MousePointer>().CursorDown();
        popup_up = true;
        popup.GetComponent<CanvasGroup>().alpha = 1;
        PointerEnterName.text = item.gameObject.name;
        // Stats print one per line in the order popularity, model year, rarity, condition.
        // Math.Round rounds halves to even, so 4.5 shows 4 and 5.5 shows 6.
        PointerEnterValue.text = System.Math.Round(item.Popularity) + System.Environment.NewLine + System.Math.Round(item.ModelYear) + System.Environment.NewLine + System.Math.Round(item.Rarity) + System.Environment.NewLine + System.Math.Round(item.Condition);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        FindObjectOfType<MousePointer>().CursorBasic();
        popup_up = false;
        popup.GetComponent<CanvasGroup>().alpha = 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        
        //팝업 띄우기
        GameObject.Find("PopUp Icon").GetComponent<RectTransform>().position = new Vector2(GetComponent<RectTransform>().position.x,GetComponent<RectTransform>().position.y);
        GameObject.Find("PopUp Icon").GetComponent<Animation>().Play("InventoryIconPOPUP");
        panel.GetComponent<Image>().raycastTarget = true;

        // The icon still pops up when acting is not allowed, but the owner's pick is left
        // unchanged.
        if (GameObject.Find("Player(Owner)").GetComponent<Owner>().state.actAble)
        {
            GameObject.Find("Player(Owner)").GetComponent<Owner>().itemPick = item;
        }

        if( FindObjectOfType<TutorialManager>() != null && FindObjectOfType<TutorialManager>().process == 18)
        {
            GameObject.Find("18").GetComponent<TutorialObjectControl>().ClickObject();
        }
    }
}
