/*
 * Runs one tutorial step. Enabling it blocks input behind the manager's block panel and runs extra
 * camera and guest actions for process 8 or 16. After timeToInput it shows the prompt object and
 * lifts the panel. Update then raycasts the UI under each left click, and a hit on
 * gameObjectToClick goes through ClickObject to a delayed Run, which hides the prompt and advances
 * the manager. isReadyToInput and timer together gate which clicks count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TutorialObjectControl : MonoBehaviour
{
    [SerializeField] [Header("대기 시간")]
    private float timeToInput;

    [SerializeField] [Header("사용자 입력 대기시 표시할 게임오브젝트")]
    GameObject gameObjectToShow;

    [SerializeField] [Header("클릭해야할 게임오브젝트")]
    public GameObject gameObjectToClick;

    TutorialManager tutorialManager;

    bool isReadyToInput = false;
    float timer;

    GraphicRaycaster raycaster;
    PointerEventData pointerEventData;
    EventSystem eventSystem;

    private void Start()
    {
        raycaster = GameObject.Find("Tutorial").GetComponent<GraphicRaycaster>();
        eventSystem = GetComponent<EventSystem>();
    }

    private void OnEnable()
    {
        // The manager is looked up on every enable, so the later calls here use whichever
        // TutorialManager is found at that moment.
        tutorialManager = FindObjectOfType<TutorialManager>();
        Invoke("ShowGameObject", timeToInput);
        // Only process values 8 and 16 get extra actions: both raise the blind camera's priority
        // to 3, then either start the guest's EnterStore coroutine or call EndDealingNext.
        switch (tutorialManager.process)
        {
            case 8:
                GameObject.Find("Camera 2 - Blind").GetComponent<CinemachineVirtualCamera>().Priority = 3;
                StartCoroutine(tutorialManager.testGuest.EnterStore());
                break;
            case 16:
                GameObject.Find("Camera 2 - Blind").GetComponent<CinemachineVirtualCamera>().Priority = 3;
                FindObjectOfType<TestGuest>().EndDealingNext();
                break;
            default:
                break;
        }
        gameObjectToShow.SetActive(false);
        tutorialManager.blockPanel.SetActive(true);
        // Unscaled time keeps the one-second guard in Update counting even while Time.timeScale is
        // 0.
        timer = Time.unscaledTime;
    }

    private void Update()
    {
        // A click counts only once the prompt is shown, more than one second after enable, and on
        // the frame the left button goes down.
        if (isReadyToInput && Time.unscaledTime - timer > 1.0f && Input.GetMouseButtonDown(0))
        {
            pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = Input.mousePosition;

            List<RaycastResult> list = new List<RaycastResult>();
            raycaster.Raycast(pointerEventData, list);

            // Several matching hits can call ClickObject more than once, but its IsInvoking check
            // lets only one Run be pending.
            foreach (RaycastResult result in list)
            {
                if (result.gameObject == gameObjectToClick)
                {
                    ClickObject();
                }
            }
        }
    }

    public virtual void Run()
    {
        // With no prompt object, Run returns early and the manager is never advanced.
        if (gameObjectToShow == null)
        {
            return;
        }

        gameObjectToShow.SetActive(false);
        tutorialManager.nextProcess();
    }

    private void ShowGameObject()
    {
        // With no prompt object, the block panel stays up and isReadyToInput never turns true, so
        // clicks are never accepted.
        if (gameObjectToShow == null)
        {
            return;
        }

        gameObjectToShow.SetActive(true);
        tutorialManager.blockPanel.SetActive(false);
        tutorialManager.buttonReact();
        isReadyToInput = true;
    }

    public void ClickObject()
    {
        // timeScale is restored before Invoke, since Invoke runs on scaled time and would never
        // fire at zero. A second click before Run is not heard.
        Time.timeScale = 1;
        if (!IsInvoking("Run"))
            Invoke("Run", 0.3f);
    }

    public IEnumerator ClickObject(float n)
    {
        // WaitForSeconds counts scaled time.
        yield return new WaitForSeconds(n);
        ClickObject();
    }

    public void BackToMenu()
    {
        SceneManager.LoadScene("Title");
    }
}
