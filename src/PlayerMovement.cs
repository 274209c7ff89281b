/*
 * Each frame Update tests the ground with a short downward ray and reads WASD or the arrow keys.
 * It then sets the Rigidbody's horizontal velocity, adds a jump impulse and toggles carrying, and
 * passes one walking flag to HeadBob and Footsteps. FixedUpdate pins any carried body on each
 * physics step. Start must run first: it caches the Rigidbody, the camera's rest height and the
 * one footstep instance that every step reuses.
 */
using UnityEngine;

/// <summary>
/// First-person controller on the player's body: walks and jumps through the Rigidbody, carries a
/// Rigidbody in reach, bobs the camera and plays footsteps by surface.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlayerMovement : MonoBehaviour
{
    public float speed = 4f;
    public float jumpForce = 5f;
    /// <summary>
    /// Length of the ray down from the body's centre; a little more than half the body's height.
    /// </summary>
    public float groundDistance = 1.1f;
    public Transform playerCamera;

    [Space(5)]
    public bool allowMovement = true;
    public bool allowJump = true;
    public bool allowPickup = true;
    public bool allowBob = true;
    public bool allowPlayStopSound = true;

    [Space(5)]
    public bool currentlyGrounded;
    public float currentSpeed;
    public Rigidbody currentlyCarrying;

    [Header("Pick Up")]
    public KeyCode pickupKey = KeyCode.E;
    public float pickupReach = 2.5f;
    public float carryDistance = 1.5f;

    [Header("Head Bob")]
    public float bobSpeed = 10f;
    public float bobAmount = 0.05f;
    float bobTimer;
    float cameraHeight;

    [Header("Sound")]
    public bool surfaceIsGrass;
    public bool dlyOn;
    public float stepInterval = 0.5f;
    [FMODUnity.EventRef]
    public string footstepEvent;
    [FMODUnity.EventRef]
    public string stopEvent;
    float stepTimer;
    bool wasWalking;
    FMOD.Studio.EventInstance footstepInstance;

    Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // HeadBob adds a sine offset to this height, so the camera settles back here exactly when
        // bobTimer is reset to 0.
        cameraHeight = playerCamera.localPosition.y;
        footstepInstance = FMODUnity.RuntimeManager.CreateInstance(footstepEvent);
    }

    void Update()
    {
        RaycastHit hit;
        // Only Default-layer colliders count and triggers are ignored, so trigger zones never make
        // the player grounded.
        currentlyGrounded = Physics.Raycast(rb.position, Vector3.down, out hit, groundDistance, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore);
        Vector3 velocity = rb.velocity;
        // The vertical part is dropped, so falling or jumping adds nothing to the reported speed.
        currentSpeed = new Vector3(velocity.x, 0, velocity.z).magnitude;

        // Opposite keys cancel: W and S together give 1 - 1 = 0, which counts as no input.
        float forward = KeyValue(KeyCode.W, KeyCode.UpArrow) - KeyValue(KeyCode.S, KeyCode.DownArrow);
        float sideways = KeyValue(KeyCode.D, KeyCode.RightArrow) - KeyValue(KeyCode.A, KeyCode.LeftArrow);
        bool hasInput = allowMovement && (forward != 0 || sideways != 0);
        bool walking = hasInput && currentlyGrounded;

        // Without input the body keeps its momentum in the air and stops on the ground.
        if (hasInput || currentlyGrounded)
        {
            // Normalising keeps diagonals at the set speed: W and D give a vector of length √2,
            // which becomes length 1 and then 4.
            Vector3 move = hasInput ? (transform.forward * forward + transform.right * sideways).normalized * speed : Vector3.zero;
            // The vertical velocity is kept so that gravity and jump impulses are not overwritten.
            rb.velocity = new Vector3(move.x, velocity.y, move.z);
        }

        if (allowMovement && allowJump && currentlyGrounded && Input.GetKeyDown(KeyCode.Space))
        {
            rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
        }

        if (Input.GetKeyDown(pickupKey))
        {
            // The same key drops or picks up; dropping ignores allowPickup, and a drop restores
            // gravity.
            if (currentlyCarrying != null)
            {
                currentlyCarrying.useGravity = true;
                currentlyCarrying = null;
            }
            else if (allowPickup && Physics.Raycast(playerCamera.position, playerCamera.forward, out hit, pickupReach, ~0, QueryTriggerInteraction.Ignore)
                && hit.rigidbody != null && hit.rigidbody != rb)
            {
                // The camera ray hits every layer, but only a collider with a Rigidbody other than
                // the player's own can be taken.
                currentlyCarrying = hit.rigidbody;
                // With gravity off, the body does not sag between FixedUpdate placements.
                currentlyCarrying.useGravity = false;
            }
        }

        HeadBob(walking);
        Footsteps(walking);
    }

    void FixedUpdate()
    {
        // The carried body is held in front of the camera.
        if (currentlyCarrying != null)
        {
            // Zeroing velocity stops leftover motion from drifting the body off its held point.
            currentlyCarrying.velocity = Vector3.zero;
            currentlyCarrying.position = playerCamera.position + playerCamera.forward * carryDistance;
        }
    }

    float KeyValue(KeyCode key, KeyCode alternative)
    {
        // Returns 1 when either key is held, so holding both still counts once.
        return Input.GetKey(key) || Input.GetKey(alternative) ? 1 : 0;
    }

    void HeadBob(bool walking)
    {
        if (walking && allowBob)
        {
            // With bobSpeed 10, one sine cycle takes 2π/10 ≈ 0.63 s, moving the camera ±bobAmount.
            bobTimer += Time.deltaTime * bobSpeed;
        }
        else
        {
            bobTimer = 0;
        }
        Vector3 cameraPosition = playerCamera.localPosition;
        playerCamera.localPosition = new Vector3(cameraPosition.x, cameraHeight + Mathf.Sin(bobTimer) * bobAmount, cameraPosition.z);
    }

    /// <summary>
    /// One footstep every stepInterval while walking on the ground, with the surface and the delay
    /// as event parameters; the stop sound when walking ends.
    /// </summary>
    void Footsteps(bool walking)
    {
        if (walking)
        {
            stepTimer -= Time.deltaTime;
            // stepTimer starts at 0, so the first step sounds on the first walking frame and then
            // every stepInterval.
            if (stepTimer <= 0)
            {
                footstepInstance.setParameterValue("surface", surfaceIsGrass ? 1 : 0);
                footstepInstance.setParameterValue("delay", dlyOn ? 1 : 0);
                footstepInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
                footstepInstance.start();
                stepTimer = stepInterval;
            }
        }
        else
        {
            // wasWalking holds the previous frame's flag, so the stop sound plays once, on the
            // frame walking ends.
            if (wasWalking && allowPlayStopSound)
            {
                FMODUnity.RuntimeManager.PlayOneShot(stopEvent, transform.position);
            }
            stepTimer = 0;
        }
        wasWalking = walking;
    }
}
