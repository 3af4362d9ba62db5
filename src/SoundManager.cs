/*
 * Mutes or unmutes every audio source tagged BGM or Effect each frame, based on two flags. It also
 * switches tracks by the day's process: process 1 leaves only the third BGM object active, and
 * process 2 plays this object's opening animation.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public GameObject[] BGM;
    public GameObject[] Effect;
    public GameObject[] ALL_BGM;
    public GameObject[] ALL_Effect;
    DayEventManager dayEventManager;
    AudioSource doorbell;

    public bool BGM_active { get; set; }
    public bool Effect_active { get; set; }
    

    // Start is called before the first frame update
    void Start()
    {
        BGM_active = true;
        Effect_active = true;
        dayEventManager = FindObjectOfType<DayEventManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // The tags are searched again every frame because FindGameObjectsWithTag returns only
        // active objects, so a source activated later picks up the current mute state on the next
        // frame.
        ALL_BGM = GameObject.FindGameObjectsWithTag("BGM");
        ALL_Effect = GameObject.FindGameObjectsWithTag("Effect");

        if(dayEventManager.process == 1)
        {
            // The BGM array needs at least three entries for these indices, and this runs on every
            // frame while process is 1.
            BGM[0].SetActive(false);
            BGM[1].SetActive(false);
            BGM[2].SetActive(true);
        }
        else if(dayEventManager.process == 2)
        {
            gameObject.GetComponent<Animation>().Play("opening");
        }

        if (BGM_active)
        {
            for (int i = 0; i < ALL_BGM.Length; i++)
            {
                ALL_BGM[i].GetComponent<AudioSource>().mute = false;
            }
        }
        else
        {
            for (int i = 0; i < ALL_BGM.Length; i++)
            {
                ALL_BGM[i].GetComponent<AudioSource>().mute = true;
            }
        }

        if (Effect_active)
        {
            for (int i = 0; i < ALL_Effect.Length; i++)
            {
                ALL_Effect[i].GetComponent<AudioSource>().mute = false;
            }
        }
        else
        {
            for (int i = 0; i < ALL_Effect.Length; i++)
            {
                ALL_Effect[i].GetComponent<AudioSource>().mute = true;
            }
        }
    }
}
