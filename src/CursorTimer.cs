/*
 * Keeps this object under the mouse by turning the screen position into a point on the parent
 * canvas rectangle, then back into world space, each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorTimer : MonoBehaviour
{
    public Canvas parentCanvas;

    public void Start()
    {
        Vector2 result;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, Input.mousePosition, parentCanvas.worldCamera, out result);
    }

    public void Update()
    {
        Vector2 result;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, Input.mousePosition, parentCanvas.worldCamera, out result);
        transform.position = parentCanvas.transform.TransformPoint(result);
    }
}
