/*
 * Lets a UI Text act as a test toggle for the player ball: in Control mode it cycles the input
 * scheme stored in SettingsData.control, and in BallType mode it cycles the ball type and shows
 * its name. Awake caches the player's BallController and its starting speed and break strength.
 * SetBallFeatures uses those as the fixed base for every type, so repeated switching never
 * compounds the multipliers. Both type changes run SetBallFeatures then JumpUICheck, so the stats,
 * materials and the on-screen Jump button follow the type. The Jump button is found as children
 * named "Jump" under each scheme's object in BallController.controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempControllerChanger : MonoBehaviour {
    /// <summary>
    /// Selects whether Awake and the type handlers write the control scheme name or the ball type
    /// name into the Text.
    /// </summary>
    public enum TempControlType { Control, BallType }
    public TempControlType tempControlType;
    BallController ballController;
    Text testControlText;

    /// <summary>
    /// These field values are only fallbacks; Awake overwrites both with the ball's own values,
    /// e.g. a ballSpeed of 8 makes Speedy 8 × 1.25 = 10.
    /// </summary>
    float initialSpeed = 6f;
    float initialStrength = 10f;

    /// <summary>
    /// Requires a GameObject tagged Player carrying a BallController; if none is found the chained
    /// GetComponent call throws.
    /// </summary>
    void Awake() {
        ballController = GameObject.FindGameObjectWithTag("Player").GetComponent<BallController>();
        // Capture the ball's stats before any type is applied, so every type can be derived from
        // these base values.
        initialSpeed = ballController.ballSpeed;
        initialStrength = ballController.minDamageToBreak;
        testControlText = GetComponent<Text>();
        switch (tempControlType) {
            case TempControlType.Control:
                SetControlName();
                break;
            case TempControlType.BallType:
                testControlText.text = SettingsData.ballType.ToString();
                break;
        }
    }

    /// <summary>
    /// Applies the type stored in SettingsData to the ball; the null check lets it run even when
    /// this object has no Text.
    /// </summary>
    public void SetTestBall() {
        ballController.ballType = SettingsData.ballType;
        SetBallFeatures();
        JumpUICheck();
        if (tempControlType == TempControlType.BallType && (testControlText != null)) {
            testControlText.text = ballController.ballType.ToString();
        }
    }

    public void ChangeControlScheme() {
        // First pass switches off the current scheme. Its Jump children may have been hidden for a
        // non-Jumpy ball, so they are searched including inactive objects and turned back on
        // before the scheme itself is hidden, leaving it in its default state.
        for(int i = 0; i < ballController.controls.Length; i++) {
            if(i == SettingsData.control) {
                if(ballController.ballType != BallController.BallType.Jumpy) {
                    foreach(Transform c in ballController.controls[i].GetComponentsInChildren<Transform>(true)) {
                        if(c.gameObject.name == "Jump") {
                            c.gameObject.SetActive(true);
                        }
                    }
                }
                ballController.controls[i].SetActive(false);
            }
        }
        // Six schemes, 0 to 5, wrap around so that 5 becomes 0; the new value is saved before the
        // new scheme is shown.
        SettingsData.control++;
        if(SettingsData.control > 5) {
            SettingsData.control = 0;
        }
        SettingsData.SaveSettingsData();
        // Second pass shows the new scheme and hides its Jump children unless the ball is Jumpy;
        // only active children need to be searched here.
        for(int i = 0; i < ballController.controls.Length; i++) {
            if(i == SettingsData.control) {
                ballController.controls[i].SetActive(true);
                if(ballController.ballType != BallController.BallType.Jumpy) {
                    foreach(Transform c in ballController.controls[i].GetComponentsInChildren<Transform>()) {
                        if(c.gameObject.name == "Jump") {
                            c.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        SetControlName();
    }
    /// <summary>
    /// Maps the scheme index to its label; any value outside 0 to 5 leaves the text as it was.
    /// </summary>
    void SetControlName() {
        switch(SettingsData.control) {
            case 0:
                testControlText.text = "Touch";
                break;
            case 1:
                testControlText.text = "Touch 2";
                break;
            case 2:
                testControlText.text = "Virtual Pad";
                break;
            case 3:
                testControlText.text = "Virtual Pad 2";
                break;
            case 4:
                testControlText.text = "Tilt";
                break;
            case 5:
                testControlText.text = "Controller";
                break;
        }
    }

    /// <summary>
    /// Steps through the four types in a fixed cycle: Normal, Armored, Jumpy, Speedy, then back to
    /// Normal.
    /// </summary>
    public void ChangeBallType() {
        switch(ballController.ballType) {
            case BallController.BallType.Normal:
                ballController.ballType = BallController.BallType.Armored;
                break;
            case BallController.BallType.Armored:
                ballController.ballType = BallController.BallType.Jumpy;
                break;
            case BallController.BallType.Jumpy:
                ballController.ballType = BallController.BallType.Speedy;
                break;
            case BallController.BallType.Speedy:
                ballController.ballType = BallController.BallType.Normal;
                break;
        }
         if(tempControlType == TempControlType.BallType) {
           testControlText.text = ballController.ballType.ToString();
        }
        // Only the static SettingsData value changes here; unlike ChangeControlScheme,
        // SaveSettingsData is not called.
        SettingsData.ballType = ballController.ballType;
        SetBallFeatures();
        JumpUICheck();
    }

    /// <summary>
    /// Sets each type's stats from the base values captured in Awake. With a base speed of 6 and a
    /// base strength of 10: Normal gets 6 and 10, Armored 4.8 and 10000, Jumpy 6 and 12 with
    /// jumping, and Speedy 7.5 and 12.
    /// </summary>
    void SetBallFeatures() {
        switch(ballController.ballType) {
            case BallController.BallType.Normal:
                ballController.jumpEnabled = false;
                ballController.minDamageToBreak = initialStrength;
                ballController.ballSpeed = initialSpeed;
                // Normal uses the skin chosen in the save data, indexing ballMaterials by
                // ballSelected; with no SaveController, the Default material is loaded from
                // Resources instead.
                if(SaveController.saveController != null) {
                    ballController.GetComponent<Renderer>().material = SaveController.saveController.ballMaterials[SaveController.saveController.saveData.ballSelected];
                } else {
                    ballController.GetComponent<Renderer>().material = Resources.Load("Default", typeof(Material)) as Material;
                }
                break;
            case BallController.BallType.Armored:
                ballController.jumpEnabled = false;
                ballController.minDamageToBreak = initialStrength * 1000f;
                ballController.ballSpeed = initialSpeed / 1.25f;
                ballController.GetComponent<Renderer>().material = Resources.Load("Armored", typeof(Material)) as Material;
                break;
            case BallController.BallType.Jumpy:
                ballController.jumpEnabled = true;
                ballController.minDamageToBreak = initialStrength * 1.2f;
                ballController.ballSpeed = initialSpeed;
                // Records the sphere collider's half height in world units as distToGround.
                ballController.distToGround = ballController.GetComponent<SphereCollider>().bounds.extents.y;
                ballController.GetComponent<Renderer>().material = Resources.Load("Jumpy", typeof(Material)) as Material;
                break;
            case BallController.BallType.Speedy:
                ballController.jumpEnabled = false;
                ballController.minDamageToBreak = initialStrength * 1.2f;
                ballController.ballSpeed = initialSpeed * 1.25f;
                ballController.GetComponent<Renderer>().material = Resources.Load("Speedy", typeof(Material)) as Material;
                break;
        }
        // Called after ballSpeed is set, so SetMaxVelocity sees the new speed.
        ballController.SetMaxVelocity();
        SetBallSkin();
    }
    
    /// <summary>
    /// Chooses the material by type with the same rules as SetBallFeatures, then calls
    /// SetFracturedBallMaterial on the ball once the main material is in place.
    /// </summary>
    void SetBallSkin() {
        switch(ballController.ballType) {
            case BallController.BallType.Normal:
                if(SaveController.saveController != null) {
                    ballController.GetComponent<Renderer>().material = SaveController.saveController.ballMaterials[SaveController.saveController.saveData.ballSelected];
                } else {
                    ballController.GetComponent<Renderer>().material = Resources.Load("Default", typeof(Material)) as Material;
                }
                break;
            case BallController.BallType.Armored:
                ballController.GetComponent<Renderer>().material = Resources.Load("Armored", typeof(Material)) as Material;
                break;
            case BallController.BallType.Jumpy:
                ballController.GetComponent<Renderer>().material = Resources.Load("Jumpy", typeof(Material)) as Material;
                break;
            case BallController.BallType.Speedy:
                ballController.GetComponent<Renderer>().material = Resources.Load("Speedy", typeof(Material)) as Material;
                break;
        }
        ballController.SetFracturedBallMaterial();
    }

    /// <summary>
    /// Shows the current scheme and sets its Jump children to match the ball: hidden for any type
    /// but Jumpy, shown for Jumpy. Showing searches inactive children too, since hidden Jump
    /// buttons are inactive and would otherwise be missed.
    /// </summary>
    void JumpUICheck() {
        for(int i = 0; i < ballController.controls.Length; i++) {
            if(i == SettingsData.control) {
                ballController.controls[i].SetActive(true);
                if(ballController.ballType != BallController.BallType.Jumpy) {
                    foreach (Transform c in ballController.controls[i].GetComponentsInChildren<Transform>()) {
                        if (c.gameObject.name == "Jump") {
                            c.gameObject.SetActive(false);
                        }
                    }
                } else {
                    foreach (Transform c in ballController.controls[i].GetComponentsInChildren<Transform>(true)) {
                        if (c.gameObject.name == "Jump") {
                            c.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }
}
