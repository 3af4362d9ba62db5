/*
 * Lets a UI button store one choice in the day manager's shared playerAct array by writing
 * StateNum into slot ActNum and raising playerSelection. It also swaps the cursor and plays hover
 * and click sounds. While playerSelection is false, every button clears the first three slots each
 * frame, so a stored value only lasts while the selection flag stays raised.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeuristicButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public int ActNum;
    public float StateNum;
    private DayEventManager m_dayEventManager;

    private AudioSource Click;
    private AudioSource Hover;

    // Start is called before the first frame update
    void Start()
    {
        m_dayEventManager = FindObjectOfType<DayEventManager>();
        // The shared array is made once, so a button starting later keeps the choices recorded.
        if (m_dayEventManager.playerAct == null)
            m_dayEventManager.playerAct = new float[4];
        Click = FindObjectOfType<SoundManager>().Effect[0].GetComponent<AudioSource>();
        Hover = FindObjectOfType<SoundManager>().Effect[1].GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_dayEventManager.playerSelection)
        {
            // Slot 3 is not cleared here, so a value written there stays until something
            // overwrites it.
            m_dayEventManager.playerAct[0] = 0;
            m_dayEventManager.playerAct[1] = 0;
            m_dayEventManager.playerAct[2] = 0;
        }
    }

    /// <summary>
    /// Ignored unless the owner's state allows acting. ActNum must be 0 to 3 to fit the four-slot
    /// array.
    /// </summary>
    public void sendSignal()
    {
        if (GameObject.Find("Player(Owner)").GetComponent<Owner>().state.actAble) // 행동할 수 있는 상태일 때에만 클릭이 작동한다)
        {
            m_dayEventManager.playerAct[ActNum] = StateNum;
            Debug.Log("Send Signal:" + ActNum + "-" + StateNum);
            m_dayEventManager.playerSelection = true;
        }
    }

        /// <summary>
        /// Works the same as sendSignal but skips the actAble check.
        /// </summary>
        public void sendLevelSignal()
    {
        m_dayEventManager.playerAct[ActNum] = StateNum;
        Debug.Log("Send Signal:" + ActNum + "-" + StateNum);
        m_dayEventManager.playerSelection = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Entering and pressing both use the pressed cursor. Exiting and releasing restore the
        // basic one.
        FindObjectOfType<MousePointer>().CursorDown();
        Hover.Play();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        FindObjectOfType<MousePointer>().CursorBasic();
        Hover.Stop();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        FindObjectOfType<MousePointer>().CursorDown();
        Click.Play();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        FindObjectOfType<MousePointer>().CursorBasic();
    }

    
}
