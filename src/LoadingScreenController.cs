using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour
{
    Animation anim;
    CanvasGroup group;
    bool animDone;

    void Start()
    {
        anim = GetComponent<Animation>();
        // Update hides the screen on the first frame this animation is not playing.
        anim.Play();
        group = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        // animDone makes the hiding and clip removal run only once.
        if (!animDone && !anim.isPlaying)
        {
            gameObject.SetActive(false);
            // Alpha is reset after hiding, so the screen shows fully if activated again.
            group.alpha = 1;

            // Make it so the animation(s) don't effect the Alpha of the canvas in the future, otherwise when it gets deactivated the animation makes it visible even though it shouldn't be.
            anim.RemoveClip(anim.clip);
            anim.clip = null;

            animDone = true;
        }
    }
}
