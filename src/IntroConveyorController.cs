/*
 * Scrolls a conveyor's texture, plays its loop sound while active, and moves objects in its
 * trigger along one of six local axis directions. Non-main conveyors are always active. The main
 * conveyor either hides the intro balls when the sequence is skipped, or runs a timed coroutine.
 * That coroutine switches it on and off and releases its balls one group at a time. The player and
 * Hedrie are pushed by force; other bodies have their velocity overwritten, except those whose
 * name contains Bot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroConveyorController : MonoBehaviour
{
    public enum Direction { Direction1, Direction2, Direction3, Direction4, Direction5, Direction6 }
    public Direction direction;

    MeshRenderer mRenderer;    
    AudioSource conveyor;

    public bool mainConveyor;
    public bool active;
    public Rigidbody tubie;
    public Rigidbody pyramidie;
    public Rigidbody lastBall;

    float introDelay;
    public GameObject[] introAIBalls;

    public float conveyorForce = 0.1f;
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public string textureName = "_MainTex";
    public int materialIndex;

    Vector2 uvOffset = Vector2.zero;

    void Start()
    {
        mRenderer = GetComponent<MeshRenderer>();
        conveyor = GetComponent<AudioSource>();
        // This reads the camera's current field. Once that camera's Start has run, the field holds
        // an absolute time rather than a delay.
        introDelay = Camera.main.GetComponent<IntroCameraController>().introDelay;

        if (!mainConveyor)
        {
            active = true;
        }
        else
        {
            if (SettingsData.skipSequence)
            {
                tubie.gameObject.SetActive(false);
                pyramidie.gameObject.SetActive(false);
                lastBall.gameObject.SetActive(false);

                foreach (GameObject ball in introAIBalls)
                {
                    ball.SetActive(false);
                }
            }
            else
            {
                StartCoroutine(MainConveyorController());
            }
        }
    }

    void LateUpdate()
    {
        if (active)
        {
            if (!conveyor.isPlaying)
            {
                conveyor.Play();
            }

            // The offset grows by the rate each second; with (1, 0) the texture shifts one full
            // width per second in x.
            uvOffset += (uvAnimationRate * Time.deltaTime);

            if (mRenderer.enabled)
            {
                mRenderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
            }
        }
        else
        {
            if (conveyor.isPlaying)
            {
                conveyor.Stop();
            }
        }
    }

    IEnumerator MainConveyorController()
    {
        foreach (GameObject ball in introAIBalls)
        {
            AIBallsController aiBallsController = ball.GetComponent<AIBallsController>();
            if (aiBallsController)
            {
                // Each intro ball with an AIBallsController gets a reference back to this
                // conveyor.
                aiBallsController.introConveyor = this;
            }
        }

        // After introDelay the schedule runs for 38 s in all: on for 2, off for 5, then on for 4
        // and off for 5 three times, and on for a final 4.
        yield return new WaitForSeconds(introDelay);

        active = true;

        yield return new WaitForSeconds(2f);

        active = false;

        yield return new WaitForSeconds(5f);

        active = true;

        // The last ball is freed first, on the second run. The two named bodies are freed on the
        // third.
        lastBall.isKinematic = false;

        AIBallsController aiBallLast = lastBall.GetComponent<AIBallsController>();
        if (aiBallLast)
        {
            aiBallLast.introConveyor = this;
        }

        yield return new WaitForSeconds(4f);

        active = false;

        yield return new WaitForSeconds(5f);

        active = true;

        tubie.isKinematic = false;
        pyramidie.isKinematic = false;

        yield return new WaitForSeconds(4f);

        active = false;

        yield return new WaitForSeconds(5f);

        active = true;

        yield return new WaitForSeconds(4f);

        active = false;

        yield return new WaitForSeconds(5f);

        active = true;

        yield return new WaitForSeconds(4f);

        // The last ball is hidden when the conveyor stops for good.
        lastBall.gameObject.SetActive(false);
        active = false;
    }

    private void OnTriggerStay(Collider other)
    {
        if (!active)
        {
            return;
        }

        float localForce = conveyorForce;
        bool player = (other.tag == "Player");

        if (player || other.gameObject.name == "Hedrie")
        {
            if (player)
            {
                // The player gets 100 times the force, 10 with the default 0.1.
                localForce = localForce * 100;
            }            

            Rigidbody otherRB = other.attachedRigidbody;
            if (otherRB)
            {
                // Direction1 and 2 push along local right, 3 and 4 along forward, 5 and 6 along
                // up; even numbers push the negative way.
                switch (direction)
                {
                    case Direction.Direction1:
                        otherRB.AddForce(transform.right * localForce);
                        break;
                    case Direction.Direction2:
                        otherRB.AddForce(transform.right * -localForce);
                        break;
                    case Direction.Direction3:
                        otherRB.AddForce(transform.forward * localForce);
                        break;
                    case Direction.Direction4:
                        otherRB.AddForce(transform.forward * -localForce);
                        break;
                    case Direction.Direction5:
                        otherRB.AddForce(transform.up * localForce);
                        break;
                    case Direction.Direction6:
                        otherRB.AddForce(transform.up * -localForce);
                        break;
                }
            }
        }
        else
        {
            // Other bodies get a set speed rather than a force. With the default 0.1 and a 0.02 s
            // step, the speed is 4.
            float localSpeed = conveyorForce * 2000 * Time.deltaTime;
            Rigidbody otherRB = other.attachedRigidbody;

            if (otherRB)
            {
                // Bodies whose name contains Bot are left to move on their own.
                if (!otherRB.name.Contains("Bot"))
                {
                    switch (direction)
                    {
                        case Direction.Direction1:
                            other.attachedRigidbody.velocity = localSpeed * transform.right;
                            break;
                        case Direction.Direction2:
                            other.attachedRigidbody.velocity = -localSpeed * transform.right;
                            break;
                        case Direction.Direction3:
                            other.attachedRigidbody.velocity = localSpeed * transform.forward;
                            break;
                        case Direction.Direction4:
                            other.attachedRigidbody.velocity = -localSpeed * transform.forward;
                            break;
                        case Direction.Direction5:
                            other.attachedRigidbody.velocity = localSpeed * transform.up;
                            break;
                        case Direction.Direction6:
                            other.attachedRigidbody.velocity = -localSpeed * transform.up;
                            break;
                    }
                }
            }
        }
    }
}
