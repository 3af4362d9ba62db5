/*
 * Keeps the owner's HUD in step with the Owner component on the same object. This covers the money
 * text, the guest panel that swaps between the Guest O and Guest X groups, the dialogue box and
 * the alarm box. Update rebuilds the guest panel when business starts or ends or when a refresh is
 * pending. Other classes push text through UpdateDialogue and UpdateAlarm, and the alarm reappears
 * only once the player can act.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    private Owner myPlayer;

    private Text moneyUI;
    private bool GuestIsHere;
    private bool resetUI;
    private GameObject GuestO;
    private GameObject GuestX;
    private GameObject Dialogue;
    public GameObject AlarmBox;
    private Text DialogueText;
    private Text AlarmText;
    private DayEventManager DayEventManager;

    private bool isTutorial = false;


    // Start is called before the first frame update
    void Start()
    {
        myPlayer = gameObject.GetComponent<Owner>();

        moneyUI = GameObject.Find("Money").GetComponent<Text>();


        Dialogue = GameObject.Find("Dialogue Box");
        AlarmBox = GameObject.Find("Alarm Box");
        DialogueText = GameObject.Find("Dialogue").GetComponent<Text>();
        AlarmText = GameObject.Find("Alarm Text").GetComponent<Text>();

        GuestO = GameObject.Find("Guest O");
        GuestX = GameObject.Find("Guest X");

        GuestIsHere = true;
        resetUI = true;

        Dialogue.SetActive(false);
        AlarmBox.SetActive(false);

        this.DayEventManager = FindObjectOfType<DayEventManager>();

        // Assigning the found object to a bool uses Unity's object conversion, so isTutorial is
        // true exactly when a TutorialManager exists in the scene.
        isTutorial = FindObjectOfType<TutorialManager>();
    }

    // Update is called once per frame
    void Update()
    {


        // The #,##0 pattern shows zero as 0 and 1234567 as 1,234,567.
        moneyUI.text = string.Format("{0:#,##0}", myPlayer.money);

        // The panel is rebuilt on a business change or a pending refresh. A frame in which the
        // player can act only sets resetUI, so while acting is allowed the panel rebuilds every
        // other frame; while the player is busy, both groups stop taking clicks.
        if(GuestIsHere != myPlayer.state.onBusiness || resetUI)
        {
            GuestIsHere = myPlayer.state.onBusiness;
            resetUI = false;
            // The panel opens during business when a guest is present, or in the tutorial without
            // one.
            if((myPlayer.state.onBusiness && myPlayer.guest != null) || (myPlayer.state.onBusiness && isTutorial))
            {
                Dialogue.SetActive(true);

                GuestO.GetComponent<CanvasGroup>().alpha = 1f;
                GuestO.GetComponent<CanvasGroup>().blocksRaycasts = true;

                GuestX.GetComponent<CanvasGroup>().alpha = 0f;
                GuestX.GetComponent<CanvasGroup>().blocksRaycasts = false;

                Sprite[] profileSprites;
                profileSprites = this.DayEventManager.profileSprite;
                int n;
                // Finds the profile sprite whose name matches the guest's sprite name. In the
                // tutorial the test never breaks, and n goes unused because sprite 0 is shown.
                for (n = 0; n < profileSprites.Length; n++)
                    if (!isTutorial && profileSprites[n].name == myPlayer.guest.gameObject.GetComponent<SpriteRenderer>().sprite.name)
                        break;

                if (isTutorial)
                {
                    GameObject.Find("Profile Image").GetComponent<Image>().sprite = profileSprites[0];
                    GameObject.Find("Guest Name").GetComponent<Text>().text = ("당신의 첫 손님");
                    GameObject.Find("Object Image").GetComponent<Image>().sprite = FindObjectOfType<TestGuest>().item.GetComponent<SpriteRenderer>().sprite;
                    GameObject.Find("Object Name").GetComponent<Text>().text = "낡은 아날로그 전화기";
                    GameObject.Find("Official Owner").GetComponent<Text>().text = "당신의 첫 손님";
                }
                else
                {
                    // Item fields are filled only when the transaction has an item; the guest's
                    // profile and name are set either way.
                    if (myPlayer.transaction.item)
                    {
                        GameObject.Find("Object Image").GetComponent<Image>().sprite = myPlayer.transaction.item.gameObject.GetComponent<SpriteRenderer>().sprite;
                        GameObject.Find("Object Name").GetComponent<Text>().text = (myPlayer.transaction.item.name);
                        GameObject.Find("Official Owner").GetComponent<Text>().text = (myPlayer.transaction.item.Holder.name);
                    }
                    GameObject.Find("Profile Image").GetComponent<Image>().sprite = profileSprites[n];
                    GameObject.Find("Guest Name").GetComponent<Text>().text = (myPlayer.guest.name);
                }
            }
            else
            {
                Dialogue.SetActive(false);

                GuestX.GetComponent<CanvasGroup>().alpha = 1f;
                GuestX.GetComponent<CanvasGroup>().blocksRaycasts = true;

                GuestO.GetComponent<CanvasGroup>().alpha = 0f;
                GuestO.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }
        else if (!myPlayer.state.actAble)
        {
            GuestX.GetComponent<CanvasGroup>().blocksRaycasts = false;
            GuestO.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else if (myPlayer.state.actAble)
        {
            resetUI = true;
        }

        //Open State before is not showing AlarmBox
        if (DayEventManager.process == 3)
        {
            AlarmBox.SetActive(false);
        }
    }

    public void UpdateDialogue(string say)
    {
        // Switching the box off and on again re-runs its disable and enable callbacks around the
        // new text.
        Dialogue.SetActive(false);
        DialogueText.text = say;
        Dialogue.SetActive(true);
    }

    //neu_pos_neg 0 : normal text, 1 : positive text, 2 : negative text
    public void UpdateAlarm(string say, int neu_pos_neg)
    {
        AlarmBox.SetActive(false);
        AlarmText.text = say;
        // Codes other than 0, 1 and 2 leave the previous colour in place.
        switch (neu_pos_neg)
        {
            case 0:
                AlarmText.color = Color.black;
                break;
            case 1:
                AlarmText.color = new Color(0f, 0.6f, 0f);
                break;
            case 2:
                AlarmText.color = new Color(0.6f, 0f, 0f);
                break;
        }

        // The box stays hidden here. Outside the tutorial, WaitActing polls every 0.1 seconds and
        // shows it once the player can act again.
        if(!DayEventManager.isTutorial)
            StartCoroutine(WaitActing());
    }

    private IEnumerator WaitActing()
    {
        while(!myPlayer.state.actAble)
        {
            yield return new WaitForSeconds(0.1f);
        }
        AlarmBox.SetActive(true);
        yield break;
    }
    
}
