/*
 * Every frame this fades the desk sprite as the main camera rises. It also lets the "Item on Desk"
 * image take pointer clicks only while the owner character is on business.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeskAnimation : MonoBehaviour
{
    private GameObject m_camera;
    private SpriteRenderer m_sprite;

    private CharacterAgent player;

    // Start is called before the first frame update
    void Start()
    {
        m_camera = GameObject.Find("Main Camera");
        m_sprite = GetComponent<SpriteRenderer>();

        player = GameObject.Find("Player(Owner)").GetComponent<Owner>();
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha is 1 - y/2, clamped to 0..1. A camera y of 1 gives 0.5, and 2 or more gives 0. At
        // y of 0 or below the colour is left as last set.
        if (m_camera.transform.position.y > 0)
            m_sprite.color = new Color(1f, 1f, 1f, Mathf.Clamp(1 - m_camera.transform.position.y/2, 0f, 1f));

        if (player.state.onBusiness)
            GameObject.Find("Item on Desk").GetComponent<Image>().raycastTarget = true;
        else
            GameObject.Find("Item on Desk").GetComponent<Image>().raycastTarget = false;
    }
}
