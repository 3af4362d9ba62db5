/*
 * Switches the view between a blind close-up and the normal scene according to the State flag,
 * checked every frame. Update first flips State off through ZoomReverse when DayEventManager
 * reports the shop closed. It then applies ZoomInBlind or ZoomOutBlind, but while a
 * TutorialManager exists only at its process 0. The zoom flag, raised by ZoomReverse and cleared
 * by the animation helpers, makes the sheet animation play once per toggle during business.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class BlindUI : MonoBehaviour
{
    GameObject BlindPanel;
    GameObject BlindPanelOut;
    GameObject Thinking;
    Owner Player;
    Animation Sheet;
    CinemachineVirtualCamera Camera;
    public bool State;
    public bool zoom;

    void Start()
    {
        BlindPanel = GameObject.Find("BlindPanel");
        BlindPanelOut = GameObject.Find("BlindPanelOut");
        Thinking = GameObject.Find("Price Thinking");
        Player = GameObject.Find("Player(Owner)").GetComponent<Owner>();
        Camera = GameObject.Find("Camera 2 - Blind").GetComponent<CinemachineVirtualCamera>();
        Sheet = GameObject.Find("Guest O").GetComponent<Animation>();
        Thinking.SetActive(false);
        State = false;
        zoom = false;
    }

    void Update()
    {
        if (FindObjectOfType<DayEventManager>().openState == false && State == true)
        {
            ZoomReverse();
        }

        if (FindObjectOfType<TutorialManager>() != null)
        {
            if (FindObjectOfType<TutorialManager>().process == 0)
            {
                if (State == true)
                {
                    ZoomInBlind();
                }
                else
                {
                    ZoomOutBlind();
                }
                Debug.Log("냥");
            }
        }
        else
        {
            if (State == true)
            {
                ZoomInBlind();
            }
            else
            {
                ZoomOutBlind();
            }
        }
    }

    public void ZoomInBlind()
    {
        BlindPanel.GetComponent<Image>().raycastTarget = false;
        BlindPanelOut.GetComponent<Image>().enabled = true;
        // Cinemachine shows the virtual camera with the highest priority, so raising this camera
        // from 5 to 12 switches to it unless another camera ranks higher.
        Camera.Priority = 12;
        if (Player.state.onBusiness == true)
        {
            Thinking.SetActive(true);
            if (zoom == true)
            {
                ZoomInAnima();
            }
        }
    }

    public void ZoomOutBlind()
    {
        BlindPanel.GetComponent<Image>().raycastTarget = true;
        BlindPanelOut.GetComponent<Image>().enabled = false;
        Camera.Priority = 5;
        Thinking.SetActive(false);
        if (Player.state.onBusiness == true)
        {
            if (zoom == true)
            {
                ZoomOutAnima();
            }
        }
    }

    void ZoomInAnima()
    {
        Sheet.Play("SheetZoomIn");
        zoom = false;
    }

    void ZoomOutAnima()
    {
        Sheet.Play("SheetZoomOut");
        zoom = false;
    }

    public void ZoomReverse()
    {
        // Flipping State takes effect on the next Update; setting zoom lets that pass play the
        // matching sheet animation once.
        State = !State;
        zoom = true;
    }
}
