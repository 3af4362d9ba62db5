using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A toggle that flips on pointer release; the sprite follows check every frame, so setting check
/// from code also updates the image.
/// </summary>
public class ChangeCheckBox : MonoBehaviour, IPointerUpHandler
{
    public bool check;
    public Sprite Check;
    public Sprite UnCheck;
    Image sprite;

    // Start is called before the first frame update
    void Start()
    {
        sprite = this.gameObject.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // Sprite is assigned from Start, so this needs an Image on the same object.
        if (check == true)
        {
            sprite.sprite = Check;
        }
        else
        {
            sprite.sprite = UnCheck;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        check = !check;
    }
}
