/*
 * Steps through a tutorial using the counter process. nextProcess hides the object for the
 * finished step and shows the one for the new step. buttonReact applies the side effects of the
 * current step, such as toggling the door collider, raising a Cinemachine camera or charging rent.
 * Until step 20, Update pins the day length, and on every frame it keeps the shop's openState
 * false.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    public int process = 0;

    [SerializeField]
    [Header("Tutorials items")]
    TutorialObjectControl[] items;

    [SerializeField]
    [Header("Tutorial Sub items")]
    GameObject[] items_sub;

    [SerializeField]
    [Header("Test")]
    public TestGuest testGuest;

    [SerializeField]
    public GameObject blockPanel;

    CinemachineVirtualCamera Camera2;
    CinemachineVirtualCamera Camera3;
    CinemachineVirtualCamera Camera4;

    DayEventManager dayEventManager;
    Owner player;

    void Start()
    {
        dayEventManager = FindObjectOfType<DayEventManager>();
        // With no tutorial items, Start returns before finding cameras or the player, and process
        // stays at 0 because nextProcess is never called.
        if (items == null)
            return;
        if (items.Length == 0)
            return;

        for (int i = 0; i < items.Length; i++)
        {
            items[i].gameObject.SetActive(false);
        }

        Camera2 = GameObject.Find("Camera 2 - Blind").GetComponent<CinemachineVirtualCamera>();
        Camera3 = GameObject.Find("Camera 3 - Clock").GetComponent<CinemachineVirtualCamera>();
        Camera4 = GameObject.Find("Camera 4 - Item").GetComponent<CinemachineVirtualCamera>();

        items_sub[0].GetComponent<Button>().interactable = false;

        player = GameObject.Find("Player(Owner)").GetComponent<Owner>();
        nextProcess();
    }

    void Update()
    {
        if(process < 20)
        {
            dayEventManager.dayTime = 360;
            // dayTime is pinned at 360, and whenever dayTime minus playTime drops below 1,
            // startTime is set to the current time.
            if((dayEventManager.dayTime - dayEventManager.playTime) < 1)
            {
                dayEventManager.startTime = Time.time;
            }
        }
        FindObjectOfType<DayEventManager>().openState = false;
    }

    public void nextProcess()
    {
        // Step n shows items[n - 1]. For example, going from 3 to 4 hides items[2] and shows
        // items[3]; once process passes items.Length, nothing is shown.
        if (0 < process && process <= items.Length)
        {
            //previous tutorial object close
            items[process - 1].gameObject.SetActive(false);
        }
        process++;
        if (0 < process && process <= items.Length)
        {
            //current tutorial
            items[process - 1].gameObject.SetActive(true);
        }
    }

    //when clicked
    public void buttonReact()
    {
        switch(process)
        {
            case 1:
                //door BoxCollider close
                GameObject.Find("Door Sign").GetComponent<BoxCollider2D>().enabled = false;

                //setting item button interactable true
                items_sub[0].GetComponent<Button>().interactable = true;
                break;
            // Cinemachine makes the highest-priority virtual camera live, so 13 brings a camera
            // forward and the lower values 3 and 7 hand control back.
            case 4:
                //clock timer camera
                Camera3.Priority = 13;
                break;
            case 5:
                //door BoxCollider open
                GameObject.Find("Door Sign").GetComponent<BoxCollider2D>().enabled = true;
                Camera3.Priority = 3;
                break;
            case 6:
                //door BoxCollider close
                GameObject.Find("Door Sign").GetComponent<BoxCollider2D>().enabled = false;
                break;
            case 7:
                Camera2.Priority = 13;
                break;
            case 9:
                Camera4.Priority = 13;
                break;
            case 10:
                Camera4.Priority = 7;
                testGuest.ObserveItem();
                break;
            case 11:
                FindObjectOfType<BlindUI>().ZoomReverse();
                FindObjectOfType<BlindUI>().ZoomInBlind();
                testGuest.UpdateGraph();
                break;
            case 15:
                GameObject.Find("Talking Guest").GetComponent<Button>().onClick.Invoke();
                break;
            case 19:
                // A time scale of 0 freezes scaled time, so Time.deltaTime reads 0 until it is
                // changed.
                Time.timeScale = 0f;
                break;
            case 20:
                StartCoroutine(items[19].ClickObject(5f));
                Camera3.Priority = 13;
                // From step 20, Update no longer pins dayTime, so the 5 set here stays, with
                // startTime set to now.
                dayEventManager.dayTime = 5f;
                dayEventManager.startTime = Time.time;
                FindObjectOfType<InventoryUI>().popDown();
                FindObjectOfType<InventoryUI>().UpInventory();
                break;
            case 21:
                // Rent grows by 200 per day from 800: day 1 pays 800 and day 3 pays 1200.
                int rentMoney = 800 + (player.dayCount-1)*200;
                player.money -= rentMoney;
                FindObjectOfType<Player>().UpdateAlarm(player.dayCount + "일차 가게 대여료(" + rentMoney + ")가 지불되었습니다", 0);
                break;
            case 22:
                //ending popup icon
                StartCoroutine(testGuest.ShowEndingIcon());
                break;
            case 23:
                // items needs at least 23 entries for this index, and at least 20 for the
                // items[19] used at step 20.
                StartCoroutine(items[22].ClickObject(8f));
                break;
            default:
                break;
        }
    }
}
