using UnityEngine;

public class DoorBell : MonoBehaviour
{
    private CharacterAgent player;
    private AudioSource doorbell;
    /// <summary>
    /// Armed flag, so the bell rings once per change to open, not every frame.
    /// </summary>
    private bool alarm;
    
    // Start is called before the first frame update
    void Start()
    {
        doorbell = GetComponent<AudioSource>();
        player = GameObject.Find("Player(Owner)").GetComponent<Owner>();
        alarm = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (player.state.onBusiness)
        {
            if (alarm)
            {
                doorbell.Play();
                alarm = false;
            }
        }
        else
            alarm = true;
    }

    private void OnMouseUpAsButton()
    {
        doorbell.Play();
    }
}
