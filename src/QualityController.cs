/*
 * Switches children 0 and 2 of this object and the main camera's AmplifyColorEffect to match
 * SettingsData.graphicsLevel. It runs once on Awake and again whenever SetQualityLevel is called.
 * Children are found by position, so their order under this object is part of the contract.
 */
using UnityEngine;

public class QualityController : MonoBehaviour
{
    public bool isIntro;
	
    void Awake()
    {
        SetQualityLevel();   
    }

    public void SetQualityLevel()
    {
        // Only children 0 and 2 change; child 1 and any others keep their scene state. Levels 0
        // and 1 turn the camera effect off, and no level turns it back on.
        switch (SettingsData.graphicsLevel)
        {
            case 0: // Machine too slow
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(false);
                AmplifyColorEffect ace = Camera.main.GetComponent<AmplifyColorEffect>();
                if(ace != null)
                    ace.enabled = false;
                break;
            case 1: // Mobile Low
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(true);
                ace = Camera.main.GetComponent<AmplifyColorEffect>();
                if(ace != null)
                    ace.enabled = false;
                break;
            case 2: // Mobile good
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(true);
                break;
            case 3: // PC Desktop
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(true);
                break;
            default:
                transform.GetChild(0).gameObject.SetActive(true);
                transform.GetChild(2).gameObject.SetActive(true);
                break;
        }
    }
}
