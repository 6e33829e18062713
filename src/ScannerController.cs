/*
 * Scanner gate for a level's friend. The player walking in triggers the failure animation and
 * sound. The friend inside with the player outside triggers success, sends the friend off and
 * marks it saved. After that, or if the world's save already records the friend as saved,
 * friendLeft makes every trigger handler do nothing.
 */
using UnityEngine;

public class ScannerController : MonoBehaviour
{
    public AudioClip scanOKSound, scanFailedSound;

    private AudioSource audioSource;
    private Animator anim;
    private bool playerIN, friendIN, friendLeft;
    private FriendController friend;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
        friend = GameObject.FindGameObjectWithTag("Friend").GetComponent<FriendController>();

        if(SaveController.saveController != null && SaveController.saveController.saveData.worlds[SettingsData.worldID].friendSaved)
        {
            friend.gameObject.SetActive(false);
            anim.Play("Scanner - Positive");
            friendLeft = true;
        }
    }

    /// <summary>
    /// Runs every physics step, so the flags stay true while each one remains inside.
    /// </summary>
    void OnTriggerStay(Collider collider)
    {
        if(friendLeft)
            return;

        if(collider.gameObject.tag.Equals("Player"))
        {
            playerIN = true;
        }

        if(collider.gameObject.tag.Equals("Friend"))
        {
            friendIN = true;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if(friendLeft)
            return;

        if(collider.gameObject.tag.Equals("Player"))
        {
            anim.Play("Scanner - Negative");
            audioSource.clip = scanFailedSound;
            audioSource.Play();
        }
        else if(collider.gameObject.tag.Equals("Friend"))
        {
            // Delayed by one second. PlayAnimation then checks that the player is not inside at
            // that moment.
            Invoke("PlayAnimation", 1f);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if(friendLeft)
            return;

        if(collider.gameObject.tag.Equals("Friend"))
        {
            friendIN = false;
        }

        if(collider.gameObject.tag.Equals("Player"))
        {
            playerIN = false;
            // The player leaving while the friend is still inside completes the scan immediately.
            if(friendIN)
                PlayAnimation();
        }
    }

    void PlayAnimation()
    {
        if(playerIN || friendLeft)
            return;

        anim.Play("Scanner - Positive");
        audioSource.clip = scanOKSound;
        audioSource.Play();

        friendLeft = true;

        friend.scanned = true;
        // FriendBye runs after 4 seconds, and the friend object is destroyed after 10 seconds.
        friend.Invoke("FriendBye", 4f);

        Destroy(friend.gameObject, 10f);

        BallController.friendSaved = true;
    }
}
