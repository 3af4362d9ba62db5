using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorFlip : MonoBehaviour
{
    private DayEventManager m_dayEventManager;
    public Sprite open;
    public Sprite close;
    /// <summary>
    /// Tracks the sign's own state right away; the day manager's copy follows two seconds later.
    /// </summary>
    public bool openState;

    private AudioSource Audio_flip;
    private AudioSource Audio_blind;

    private GameObject Blind;

    // Start is called before the first frame update
    void Start()
    {
        m_dayEventManager = FindObjectOfType<DayEventManager>();
        Audio_flip = gameObject.GetComponent<AudioSource>();
        Blind = GameObject.Find("Blind Shade");
        Blind.transform.localScale = new Vector3(1,1,1);
        Audio_blind = Blind.GetComponent<AudioSource>();
        openState = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnMouseUpAsButton()
    {
        Audio_flip.Play();
        // The delay lets the blind animation play before the day manager sees the shop as open or
        // closed.
        StartCoroutine(reverseOpenstate());

        // Tutorial step 5 waits for the sign to be flipped before moving on.
        if ( FindObjectOfType<TutorialManager>() != null && FindObjectOfType<TutorialManager>().process == 5)
        {
            FindObjectOfType<TutorialObjectControl>().Run();
        }

        if (!openState)
            FlipToOpen();
        else
            FlipToClose();
    }

    /// <summary>
    /// The sign shows the "close" sprite once open, so it shows what the next click would do.
    /// </summary>
    private void FlipToOpen()
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = close;
        Blind.GetComponent<Animation>().Play("BlindUIUp");
        // The check keeps a blind sound that is still playing from restarting.
        if (!Audio_blind.isPlaying)
        {
            Audio_blind.Play();
        }
        openState = true;
    }

    public void FlipToClose()
    {
        GetComponent<Animation>().Play("DoorSignAlarm");
        gameObject.GetComponent<SpriteRenderer>().sprite = open;
        openState = false;
        Blind.GetComponent<Animation>().Play("BlindUIDown");
        if (!Audio_blind.isPlaying)
        {
            Audio_blind.Play();
        }
    }

    /// <summary>
    /// Sets the day manager's flag to the sign's state as it is then, so the two always agree.
    /// </summary>
    private IEnumerator reverseOpenstate()
    {
        yield return new WaitForSeconds(2.0f);
        m_dayEventManager.openState = openState;
    }
}
