/*
 * Follows the ball with a smoothed offset and widens the field of view as the ball moves faster.
 * It stops following once the ball has finished. On wake it applies the saved sound level to two
 * exposed mixer parameters. CameraAccelerate lets other code briefly speed up the follow.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CameraController : MonoBehaviour
{
    public GameObject ball;
    public AudioMixer audioMixer;
	public float zoomSpeed = 5f;
	public float zoomMin = 45f;
	public float zoomMax = 60f;

 
    BallController ballController;
    Rigidbody ballR;

    Vector3 initialPosition;
    float cameraMoveFactor = 2f;
    float initialCameraMoveFactor = 2f;

    void Awake()
    {
        audioMixer.SetFloat("SFXVol", SettingsData.sound);
        audioMixer.SetFloat("WorldVol", SettingsData.sound);

        // Keeps the starting follow factor so CameraSpeedReset can restore it after any number of
        // doublings.
        initialCameraMoveFactor = cameraMoveFactor;
    }

    // Use this for initialization
    void Start () {
		initialPosition = transform.position;

        ballController = ball.GetComponent<BallController>();
        ballR = ball.GetComponent<Rigidbody>();
    }
	
    // move camera after ball, it's not really necessary in Update to be as fast as possible so FixedUpdate is used
    void FixedUpdate () {

        if (ball != null && !ballController.finished)
        {
            // The camera's starting position serves as an offset from the ball. A larger
            // cameraMoveFactor closes the gap faster each step.
            transform.position = Vector3.Lerp(transform.position, ball.transform.position + initialPosition, Time.deltaTime * cameraMoveFactor);

			// With zoomMin 45 and zoomMax 60, a speed of 8 gives 53 degrees, and any speed of 15
			// or more gives 60.
			float zoom = Mathf.Clamp(zoomMin + ballR.velocity.magnitude, zoomMin, zoomMax);
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, zoom, Time.deltaTime * zoomSpeed);
        }
    }

    public void CameraAccelerate()
    {
        CancelInvoke("CameraSpeedReset");
        // Calls inside the one-second window double the factor again, so two quick calls give four
        // times the speed. Cancelling the pending reset means the reset happens one second after
        // the last call.
        cameraMoveFactor *= 2;
        Invoke("CameraSpeedReset", 1f);
    }

    void CameraSpeedReset()
    {
        cameraMoveFactor = initialCameraMoveFactor;
    }
}
