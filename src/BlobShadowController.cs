/*
 * Each frame, after movement, keeps this shadow 0.6 units above its parent, facing straight down
 * and turned with the parent's forward.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour {
    void LateUpdate()
    {
        transform.position = transform.parent.position + Vector3.up * .6f;
        transform.rotation = Quaternion.LookRotation(-Vector3.up, transform.parent.forward);
    }
}
