/*
 * Drives a wall clock and its ticking sound from DayEventManager's day state. Start records each
 * hand's starting pose. Update then reads process every frame: 1 resets the hands and calms the
 * sound, 2 turns the hands, counts down and speeds up the ticking, and 3 calms the sound again.
 * The mouse handlers share the mouseover flag with Update while they dim the clock and move the
 * dialogue box out of the way.
 */
using UnityEngine;
using UnityEngine.UI;

public class Clock : MonoBehaviour
{
    [SerializeField] Text timer;
    [SerializeField] GameObject hour;
    [SerializeField] GameObject minute;
    Vector3 hourDefaultPosition;
    Quaternion hourDefaultRotation;
    Vector3 minuteDefaultPosition;
    Quaternion minuteDefaultRotation;
    /// <summary>
    /// Fixed world-space pivot that both hands turn around.
    /// </summary>
    Vector3 point;
    DayEventManager m_dayEventManager;

    AudioSource ticktok;

    bool mouseover;

    void Start()
    {
        m_dayEventManager = FindObjectOfType<DayEventManager>();
        point = new Vector3(-9.3096f, 4.698f, 0);
        ticktok = GetComponent<AudioSource>();
        hourDefaultPosition = hour.transform.position;
        hourDefaultRotation = hour.transform.rotation;
        minuteDefaultPosition = minute.transform.position;
        minuteDefaultRotation = minute.transform.rotation;
    }

    void Update()
    {
        if(m_dayEventManager.process == 1)
        {
            ticktok.volume = 0.3f;
            ticktok.pitch = 1;
            hour.transform.position = hourDefaultPosition;
            hour.transform.rotation = hourDefaultRotation;
            minute.transform.position = minuteDefaultPosition;
            minute.transform.rotation = minuteDefaultRotation;
        }
        else if(m_dayEventManager.process == 2)
        {
            GameObject.Find("Pendulum").GetComponent<Animation>().Play();
            if(!ticktok.isPlaying)
            {
                ticktok.Play();
            }
            else
            {
                // Both checks run in turn, so the later one wins. At 8 seconds left, volume ends
                // at 1 and pitch at 3; at 20 seconds left, they stay at 0.8 and 2.
                float remaining = (m_dayEventManager.dayTime - m_dayEventManager.playTime);
                if (remaining < 30)
                {
                    ticktok.volume = 0.8f;
                    ticktok.pitch = 2f;
                }
                if (remaining < 10)
                {
                    ticktok.volume = 1f;
                    ticktok.pitch = 3f;
                }
            }
            // RotateAround takes degrees, so the hour hand turns 1 degree and the minute hand 12
            // degrees per second. Over a 360-second day, that is one full turn of the hour hand.
            hour.transform.RotateAround(point, Vector3.back, Time.deltaTime);
            minute.transform.RotateAround(point, Vector3.back, Time.deltaTime * 12f);
            // Each value is truncated before subtracting, so 360 and 12.7 show 348sec.
            int secondsLeft = (int)m_dayEventManager.dayTime - (int)m_dayEventManager.playTime;
            timer.text = secondsLeft + "sec";
            // While the pointer is away, an idle dialogue box is forced back to full opacity.
            if (GameObject.Find("Dialogue Box") && !GameObject.Find("Dialogue Box").GetComponent<Animation>().isPlaying && !mouseover)
            {
                GameObject.Find("Dialogue Box").GetComponent<CanvasGroup>().alpha = 1;
            }
        }
        else if(m_dayEventManager.process == 3)
        {
            ticktok.volume = 0.3f;
            ticktok.pitch = 1;
        }
    }

    private void OnMouseOver()
    {
        ticktok.volume = 1;
        gameObject.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.6f, 0.6f);
        timer.color = new Color(1, 1, 1, 1);
        mouseover = true;
    }

    private void OnMouseEnter()
    {
        // Fades only a fully opaque, idle box, so entering during a fade does nothing.
        if(GameObject.Find("Dialogue Box") && GameObject.Find("Dialogue Box").GetComponent<Animation>().isPlaying == false && GameObject.Find("Dialogue Box").GetComponent<CanvasGroup>().alpha == 1)
        {
            GameObject.Find("Dialogue Box")?.GetComponent<Animation>().Play("DialogueOpacityDown");
        }
    }

    private void OnMouseExit()
    {
        ticktok.volume = 0.3f;
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
        timer.color = new Color(1, 1, 1, 0);
        // Restores the box only when it is idle at alpha 0.2; any other alpha is left as it is.
        if (GameObject.Find("Dialogue Box") && GameObject.Find("Dialogue Box").GetComponent<Animation>().isPlaying == false && GameObject.Find("Dialogue Box").GetComponent<CanvasGroup>().alpha == 0.2f)
        {
            GameObject.Find("Dialogue Box")?.GetComponent<Animation>().Play("DialogueOpacityUp");
        }
        mouseover = false;
    }
}
