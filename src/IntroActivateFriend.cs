/*
 * Shows the friend characters whose worlds the save data marks as saved, and hides the single
 * friend body. When the player first enters the trigger, it works out a world ID and releases that
 * friend with a spin, unless the save data says that world's friend was not saved. The world ID is
 * written to the shared SettingsData.worldID.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroActivateFriend : MonoBehaviour
{
    public Rigidbody friend;
    public GameObject[] friends;
    bool activated;
    public bool isOutro;

    private void Start()
    {
        FriendsEnabler();
        friend.gameObject.SetActive(false);
    }

    void FriendsEnabler()
    {
        //Enable friends
        if (SaveController.saveController == null)
        {
            return;
        }

        // friends[i] pairs with save world i, so the save's worlds list must have at least as many
        // entries as friends.
        for (int i = 0; i < friends.Length; i++)
        {
            if (SaveController.saveController.saveData.worlds[i].friendSaved)
            {
                friends[i].gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (activated)
        {
            return;
        }

        if (col.gameObject.CompareTag("Player"))
        {
            FriendJumpIn();
            // This is set even when FriendJumpIn returned early, so the trigger gets only one
            // attempt.
            activated = true;
        }
    }

    void FriendJumpIn()
    {
        if (isOutro)
        {
            SettingsData.worldID = 4;

            if (SaveController.saveController != null && !SaveController.saveController.saveData.worlds[SettingsData.worldID].friendSaved)
            {
                return;
            }
        }
        else
        {
            // Takes the second space-separated word of the scene name. If that word is "3", for
            // example, worldID becomes 3, then 2 after the decrement, and the check below reads
            // worlds[1].
            int.TryParse(SceneManager.GetActiveScene().name.Split(' ')[1], out SettingsData.worldID);
            SettingsData.worldID--;

            // Without a save controller there is nothing to check, so the friend is released
            // anyway.
            if (SaveController.saveController != null && !SaveController.saveController.saveData.worlds[SettingsData.worldID - 1].friendSaved)
            {
                return;
            }
        }

        friend.gameObject.SetActive(true);
        friend.isKinematic = false;
        // An impulse of 5 on each axis starts it tumbling as it drops in.
        friend.AddTorque(Vector3.one * 5f, ForceMode.Impulse);
        friend.GetComponent<FriendController>().FriendBye();
    }
}
