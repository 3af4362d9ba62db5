/*
 * Plays the tutorial's scripted guest, driven by tutorial calls and coroutines rather than Update.
 * Start hides the guest and fixes an appraisal of 3000 to 6000 with an offer of 5000. EnterStore
 * shows the guest with its item at the desk, and PriceUp and PriceDown move the offer in 500
 * steps, locking each side at its target. EndDealing takes the offer from the player's money and
 * hands over the item, and EndDealingNext sends the guest away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestGuest : MonoBehaviour
{
    TutorialManager tutorialManager;
    [HideInInspector]
    public Owner player;

    [Header("Test")]
    public Item item;
    [HideInInspector] public int appraisedPrice_min;
    [HideInInspector] public int appraisedPrice_max;
    [HideInInspector] public int offerPrice;
    UI_moneyGraph graph;

    [SerializeField] Image upRay;
    [SerializeField] Image downRay;
    [SerializeField] GameObject[] dealButton;
    bool upDown;

    void Start()
    {
        tutorialManager = FindObjectOfType<TutorialManager>();
        // The player is found by the object name Player(Owner).
        player = GameObject.Find("Player(Owner)").GetComponent<Owner>();
        GetComponent<SpriteRenderer>().enabled = false;

        graph = GameObject.Find("Owner mask").GetComponent<UI_moneyGraph>();
        appraisedPrice_min = 3000;
        appraisedPrice_max = 6000;
        offerPrice = 5000;
        // The agree button stays off until SetUpToAgree turns it back on.
        dealButton[1].GetComponent<HeuristicButton>().enabled = false;
    }

    void Update()
    {
        
    }

    public IEnumerator EnterStore()
    {
        yield return new WaitForSeconds(1f);
        // Registers with the tutorial manager, then marks the player busy with this guest's item.
        tutorialManager.testGuest = this;
        player.state.onBusiness = true;
        player.transaction.item = item;
        Debug.Log("Test Guest In");
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<Animation>().Play();
        player.UpdateSpeak("반갑습니다. " + item.name + "를 팔러 왔어요. 한번 살펴 봐 주시겠어요? ");
        yield return new WaitForSeconds(0.5f);
        item.gameObject.GetComponent<Animation>().Play("ShowItemOnDesk");
        player.UpdateSheet();
        player.UpdateAlarm("방문객 정보 갱신", 0);
    }

    public void ObserveItem()
    {
        // Starts a 5-second player timer and blocks other actions. The click on object 10 uses the
        // same 5 seconds.
        player.timerTime = 5f;
        player.timer = true;
        player.state.actAble = false;
        StartCoroutine(GameObject.Find("10").GetComponent<TutorialObjectControl>().ClickObject(5f));
    }

    public void UpdateGraph()
    {
        graph.appraise_min = appraisedPrice_min;
        graph.appraise_max = appraisedPrice_max;
        graph.offerPrice = offerPrice;
    }

    public void PriceUp()
    {
        offerPrice += 500;
        UpdateGraph();
        // One press from 5000 reaches 5500, which removes the up button and its click targets so
        // the offer cannot go higher.
        if (offerPrice == 5500)
        {
            GameObject.Find("Up (1)").SetActive(false);
            upRay.raycastTarget = false;
            GameObject.Find("13").GetComponentInChildren<Image>().raycastTarget = false;
        }
    }

    public void PriceDown()
    {
        offerPrice -= 500;
        UpdateGraph();
        // Three presses from 5000 reach 3500, and only that value locks the down side.
        if (offerPrice == 3500)
        {
            GameObject.Find("Down (1)").SetActive(false);
            downRay.raycastTarget = false;
            GameObject.Find("12").GetComponentInChildren<Image>().raycastTarget = false;
        }
    }

    public void NextDeal()
    {
        // The first call rejects the low offer and the second accepts; upDown records that the
        // first has run.
        if (!upDown)
        {
            GameObject.Find("12").GetComponent<TutorialObjectControl>().ClickObject();
            upDown = true;
            player.UpdateSpeak("3500이요? 너무 적군요. 그것보다는 더 받아야겠습니다.");
        }
        else
        {
            GameObject.Find("13").GetComponent<TutorialObjectControl>().ClickObject();
            player.UpdateSpeak("좋습니다. 거래하죠.");
        }
    }
    
    public void SetUpToAgree()
    {
        // Disabling first makes the enable always count as a change, so Unity calls OnEnable again
        // if the button defines one.
        dealButton[1].GetComponent<HeuristicButton>().enabled = false;
        dealButton[1].GetComponent<HeuristicButton>().enabled = true;
    }

    public void EndDealing()
    {
        player.UpdateAlarm("거래 완료!" + System.Environment.NewLine + "돈이 " + offerPrice + "만큼 차감됩니다.",2);
        player.MoneySound.Play();
        player.UpdateSpeak("좋은 거래였습니다.");
        // The whole offer comes out of the player's money, for example 5500 after one raise. The
        // item then moves to the player's inventory marked onSaled.
        player.money -= offerPrice;
        item.Holder = player.gameObject;
        item.onSaled = true;
        player.inventory.AddItem(item);
        GameObject.Find("14").GetComponent<TutorialObjectControl>().ClickObject();
    }

    public void EndDealingNext()
    {
        this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        GameObject.Find("Price Thinking").SetActive(false);
        player.UpdateAlarm("손님 퇴장",2);
        // The item is hidden and taken off the desk along with the guest.
        item.GetComponent<SpriteRenderer>().enabled = false;
        item.onDesk = false;
        player.state.onBusiness = false;
    }

    public IEnumerator ShowEndingIcon()
    {
        // Opens three tabs 1.5 seconds apart, then clicks object 22.
        OpeningUI openingUI = FindObjectOfType<OpeningUI>();
        openingUI.TabReceipt();
        yield return new WaitForSeconds(1.5f);
        openingUI.TabBinoculars();
        yield return new WaitForSeconds(1.5f);
        openingUI.TabSkill();
        yield return new WaitForSeconds(1.5f);
        GameObject.Find("22").GetComponent<TutorialObjectControl>().ClickObject();
    }
}
