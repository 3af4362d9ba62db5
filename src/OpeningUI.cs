/*
 * Drives the opening screen from DayEventManager.process. Process 0 arms a one-shot flag; on
 * process 1 the flag fires the budget pop and the sign animation once, and from turn 2 the
 * level-up buttons refresh every frame. ChangeToClose lowers the blind, while ChangeToOpen raises
 * it, freezes every guest and moves process to 2. The Tab methods switch among the receipt,
 * binoculars and skill panels by playing an animation and fading the other panels to zero alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpeningUI : MonoBehaviour
{
    Text day;
    private DayEventManager m_dayEventManager;
    private CharacterAgent player;

    public AbilityUpButton[] LevelButton;
    private GameObject LevelUpUI;
    private GameObject LevelUpPlus;
    private GameObject Receipt;
    private GameObject Binoculars;
    private GameObject IconText;
    private GameObject OpeningCamera;
    private GameObject DayStartButton;
    private GameObject IconGroup;
    private bool setting = false;

    // Start is called before the first frame update
    void Start()
    {
        day = GameObject.Find("Day Number").GetComponent<Text>();

        m_dayEventManager = FindObjectOfType<DayEventManager>();
        player = GameObject.Find("Player(Owner)").GetComponent<CharacterAgent>();

        // The panels are found before being deactivated because GameObject.Find does not return
        // inactive objects, so the references must be captured first.
        LevelUpUI = GameObject.Find("Level UP UI");
        LevelUpPlus = GameObject.Find("Level UP+");
        Receipt = GameObject.Find("Receipt");
        Binoculars = GameObject.Find("Binoculars");

        OpeningCamera = GameObject.Find("Camera 0 - Opening Effect");
        DayStartButton = GameObject.Find("Day Start Button");
        IconText = GameObject.Find("Icon context");
        IconGroup = GameObject.Find("Tab Icon");
        setting = false;

        LevelUpUI.SetActive(false);
        LevelUpPlus.SetActive(false);
        Receipt.SetActive(false);
        Binoculars.SetActive(false);
        IconGroup.SetActive(false);

        IconText.GetComponent<Text>().text = " ";
    }

    // Update is called once per frame
    void Update()
    {
        if(m_dayEventManager.process == 0)
        {
            setting = true;
        }

        if (m_dayEventManager.process == 1)
        {
            if (m_dayEventManager.playTurn > 1)
                UpdateLevelUI();

            if (setting)
            {
                // Clearing the flag keeps the pop and the opening animation from restarting every
                // frame while process stays at 1; only a return to 0 re-arms it.
                setting = false;
                GameObject.Find("Budget UI").GetComponent<Animation>().Play("BudgetPOP");
                StartCoroutine(OpeningAnimation());
            }
        }

        // The day start button ignores clicks while this object's animation plays, and accepts
        // them again once it stops.
        if (this.GetComponent<Animation>().isPlaying)
            DayStartButton.GetComponent<Image>().raycastTarget = false;
        else
            DayStartButton.GetComponent<Image>().raycastTarget = true;

        // Turns 1 to 20 are shown as Day N; any later turn shows END.
        if (m_dayEventManager.playTurn <= 20)
            day.text = "Day " + m_dayEventManager.playTurn;
        else
            day.text = "END";
    }

    private void UpdateLevelUI()
    {
        // Reads eight abilities, so LevelButton needs at least eight entries. For example, level 3
        // shows 3 and →4, while level 10 or more disables the next-level text.
        for(int i = 0; i<8; i++)
        {
            LevelButton[i].Level.text = player.abilities.GetLevel(i).ToString();
            if (player.abilities.GetLevel(i) >= 10)
            {
                LevelButton[i].LevelUp.enabled = false;
            }
            else
            {
                LevelButton[i].LevelUp.text = "→" + (player.abilities.GetLevel(i) + 1).ToString();
            }
            LevelButton[i].LevelCost.text = "$" + string.Format("{0:#,###}", player.abilities.GetCost(i));
        }
    }

    public void ChangeToClose()
    {
        GameObject.Find("OpenBlind Shade").GetComponent<AudioSource>().Play();
        GameObject.Find("Opening").GetComponent<Animation>().Play("OpeningBlindDown");
        OpeningCamera.SetActive(true);
    }

    public IEnumerator OpeningAnimation()
    {
        gameObject.GetComponent<Animation>().Play("OpeningSign");
        // The start button appears 1.2 seconds after the sign animation starts. The icon intro
        // plays only from turn 2, and only if the icon group is not already shown.
        yield return new WaitForSeconds(1.2f);
        DayStartButton.SetActive(true);
        if(m_dayEventManager.playTurn > 1 && !IconGroup.activeSelf)
            gameObject.GetComponent<Animation>().Play("OpeningIconIn");

        yield break;
    }

    public void ChangeToOpen()
    {
        GameObject.Find("OpenBlind Shade").GetComponent<AudioSource>().Play();
        // The panels are faded to zero alpha rather than deactivated, and only when the level-up
        // panel is active.
        if(LevelUpUI.activeSelf)
        {
            LevelUpUI.GetComponent<CanvasGroup>().alpha = 0f;
            LevelUpPlus.GetComponent<CanvasGroup>().alpha = 0f;
            Binoculars.GetComponent<CanvasGroup>().alpha = 0f;
            Receipt.GetComponent<CanvasGroup>().alpha = 0f;
            IconGroup.SetActive(false);
        }
        GameObject.Find("Opening").GetComponent<Animation>().Play("OpeningBlindTop");
        OpeningCamera.SetActive(false);
        // Each guest gets a 2 second timer and is marked unable to act before process moves to 2,
        // which SoundManager reacts to by playing its opening animation.
        Guest[] guest = FindObjectsOfType<Guest>();
        for(int i = 0; i < guest.Length; i++)
        {
            guest[i].timerTime = 2f;
            guest[i].timer = true;
            guest[i].state.actAble = false;
        }
        m_dayEventManager.process = 2;        
    }

    public void TabReceipt()
    {
        IconText.GetComponent<Text>().text = "얼마나 벌었는지 확인해볼까?";
        gameObject.GetComponent<Animation>().Play("OpeningReceipt");
        LevelUpUI.GetComponent<CanvasGroup>().alpha = 0f;
        LevelUpPlus.GetComponent<CanvasGroup>().alpha = 0f;
        Binoculars.GetComponent<CanvasGroup>().alpha = 0f;
    }

    public void TabBinoculars()
    {
        IconText.GetComponent<Text>().text = "오늘 하루동안 모든 가게를 염탐한 결과...";
        gameObject.GetComponent<Animation>().Play("OpeningBinoculars");
        LevelUpUI.GetComponent<CanvasGroup>().alpha = 0f;
        LevelUpPlus.GetComponent<CanvasGroup>().alpha = 0f;
        Receipt.GetComponent<CanvasGroup>().alpha = 0f;
    }

    public void TabSkill()
    {
        IconText.GetComponent<Text>().text = "이렇게 하면 더 개선할 수 있을거야.";
        gameObject.GetComponent<Animation>().Play("OpeningSignTransition");
        Receipt.GetComponent<CanvasGroup>().alpha = 0f;
        Binoculars.GetComponent<CanvasGroup>().alpha = 0f;
    }
}
