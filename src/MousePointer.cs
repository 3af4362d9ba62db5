/*
 * Moves this object to follow the mouse inside the UI canvas and swaps the software cursor image
 * for hover, press and click states. While the player cannot act, it cycles the glass textures as
 * an animated cursor and shows the timer object. During that time the four cursor setters are
 * ignored so they cannot overwrite the animation, which ends by restoring the basic cursor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MousePointer : MonoBehaviour
{
    private GameObject UI;
    private Camera Camera;
    private Vector2 pos;
    private Vector2 hotSpot;

    public Texture2D cursorBasic;
    public Texture2D cursorEnter;
    public Texture2D cursorDown;
    public Texture2D cursorPress;
    public Texture2D[] glass;
    private int glassCount;

    private Owner Player;
    private bool actingBefore;
    private GameObject cursorTimer;

    void Start()
    {
        //cursor basic at start
        hotSpot = new Vector2(7.0f, 42.0f);
        // The hot spot (7, 42) is the texture pixel that marks the click point, and every cursor
        // image here, including the glass frames, uses it.
        Cursor.SetCursor(cursorBasic, hotSpot, CursorMode.ForceSoftware);

        UI = GameObject.Find("UI");
        Camera = FindObjectOfType<UnityEngine.Camera>();
        glassCount = 0;

        this.Player = GameObject.Find("Player(Owner)").GetComponent<Owner>();

        cursorTimer = GameObject.Find("Cursor Timer");
        actingBefore = false;
        cursorTimer.SetActive(false);
    }

    void Update()
    {
        //cursor movement
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UI.transform as RectTransform, Input.mousePosition, Camera, out pos);
        this.transform.position = UI.transform.TransformPoint(pos);
        // Z is pinned at -8 after the conversion, whatever depth the canvas point had.
        this.transform.position = new Vector3(transform.position.x, transform.position.y, -8.0f);

        // check player action state
        // change the cursor image when player doing action
        if (actingBefore != Player.state.actAble)
        {
            // Only the change into the busy state starts the animation, so one coroutine runs per
            // busy period; actingBefore then records the new state for the next comparison.
            if(!Player.state.actAble)
            {
                DoingAction();
                cursorTimer.SetActive(true);
            }
            actingBefore = Player.state.actAble;
        }
        if(Player.state.actAble)
        {
            cursorTimer.SetActive(false);
        }
    }

    public void CursorBasic()
    {
        if(Player.state.actAble)
            Cursor.SetCursor(cursorBasic, hotSpot, CursorMode.ForceSoftware);
    }

    public void CursorEnter()
    {
        if (Player.state.actAble)
            Cursor.SetCursor(cursorEnter, hotSpot, CursorMode.ForceSoftware);
    }

    public void CursorDown()
    {
        if (Player.state.actAble)
            Cursor.SetCursor(cursorDown, hotSpot, CursorMode.ForceSoftware);
    }

    public void CursorPress()
    {
        if (Player.state.actAble)
            Cursor.SetCursor(cursorPress, hotSpot, CursorMode.ForceSoftware);
    }

    public void DoingAction()
    {
        StartCoroutine(DoingActionAnimation());
    }

    private IEnumerator DoingActionAnimation()
    {
        while (!Player.state.actAble)
        {
            Cursor.SetCursor(glass[glassCount], hotSpot, CursorMode.ForceSoftware);
            // glassCount wraps to 0 after the last frame and keeps its value between busy periods.
            // With three frames the order is 0, 1, 2, 0, and the next animation resumes where the
            // last one stopped.
            if (glassCount < glass.Length - 1)
                glassCount++;
            else
                glassCount = 0;
            yield return new WaitForSeconds(0.1f);
        }
        CursorBasic();
        yield break;
    }
}
