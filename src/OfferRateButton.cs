/*
 * Previews a marked-up price on hover for the current deal's item, raising the owner's price by
 * rate percent. The result is shown in red in the offer text, and also in the final-price text
 * once a final price exists. Leaving the button restores the sheet through Player.UpdateSheet and
 * resets both colours to black.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OfferRateButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public float rate;
    private Owner Player;
    private Item item;
    Text myOffer;
    Text finalPrice;

    void Start()
    {
        myOffer = GameObject.Find("My Offer").GetComponent<Text>();
        finalPrice = GameObject.Find("Final Price").GetComponent<Text>();
        this.Player = GameObject.Find("Player(Owner)").GetComponent<Owner>();
    }

    void Update()
    {
        // The item is refreshed only during business; outside it every child toggle is switched
        // off each frame.
        if (Player.state.onBusiness)
            item = this.Player.transaction.item;
        else
        {
            Toggle[] toggles;
            toggles = GetComponentsInChildren<Toggle>();
            for(int i = 0; i < toggles.Length; i++)
            {
                toggles[i].isOn = false;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // No preview before a deal or before the owner has priced the item; once a final price
        // exists it is previewed too.
        if (item && item.transaction.finalPrice == 0 && item.transaction.ownerPrice != 0)
        {
            // Example: ownerPrice 10000 and rate 20 give 10000 × 1.2 = 12000, which is cast to int
            // and shown as 12,000.
            myOffer.text = string.Format("{0:#,###}", (int)(item.transaction.ownerPrice * (1 + rate * 0.01)));
            myOffer.color = new Color(1f, 0.2f, 0.2f);
        }
        else if(item && item.transaction.finalPrice != 0)
        {
            myOffer.text = string.Format("{0:#,###}", (int)(item.transaction.ownerPrice * (1 + rate * 0.01)));
            finalPrice.text = string.Format("{0:#,###}", (int)(item.transaction.ownerPrice * (1 + rate * 0.01)));
            myOffer.color = new Color(1f, 0.2f, 0.2f);
            finalPrice.color = new Color(1f, 0.2f, 0.2f);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.Player.UpdateSheet();
        myOffer.color = new Color(0f, 0f, 0f);
        finalPrice.color = new Color(0f, 0f, 0f);
    }

    //when toggle changes, if circled rate is 0
    public void rateZero()
    {
        if (rate == 0)
        {
            // A zero rate means no markup, so the owner's price becomes the final price directly.
            if(item && item.transaction.ownerPrice != 0)
                item.transaction.finalPrice = item.transaction.ownerPrice;
            this.Player.UpdateSheet();
        }
    }
}
