using UnityEngine;

public class IntroAIPlayerRelease : MonoBehaviour
{
    public ButtonController hatchButton;
    int passCounter;

    private void OnTriggerEnter(Collider other)
    {
        // Counts only objects named exactly "Hedrie"; the hatch opens on the third pass, since the
        // first two only raise the counter. Once disabled, later passes are ignored.
        if (enabled && other.gameObject.name == "Hedrie")
        {
            if (passCounter > 1)
            {
                hatchButton.activated = true;
                hatchButton.Activated();
                this.enabled = false;
            }
            else
            {
                passCounter++;
            }
        }
    }
}
