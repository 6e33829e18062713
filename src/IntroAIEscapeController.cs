/*
 * When anything collides with this object, it switches the linked tunnel floor on and plays the
 * friend's sound.
 */
using UnityEngine;

public class IntroAIEscapeController : MonoBehaviour
{
    public AITunnelController affectedTunnelFloor;
    public IntroFriendController affectedFriend;

    private void OnCollisionEnter(Collision col)
    {
        affectedTunnelFloor.activated = true;
        affectedFriend.PlaySound();
    }
}
