/*
 * Routes pointer events on a button to the ButtonManager found once in Start. Entering or pressing
 * shows the down cursor and plays the Hover or Click sound; leaving or releasing restores the
 * basic cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OpeningButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    private ButtonManager buttonManager;
    void Start()
    {
        buttonManager = FindObjectOfType<ButtonManager>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        buttonManager.CursorDown();
        buttonManager.Hover.Play();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        buttonManager.CursorBasic();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        buttonManager.CursorDown();
        buttonManager.Click.Play();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonManager.CursorBasic();
    }

}
