/*
 * Tracks whether the player stands in this trigger. When Blast is called, it pushes five scene
 * objects, and the player if inside, each after a delay that grows with its distance from cube. An
 * object whose TriggerZoneBool is active is left alone. The player gets playerForce and dies 0.8 s
 * later, unless their own trigger zone is active or ignoreKill is set. Start caches each object's
 * rigidbody, trigger and starting pose, and ResetToInit puts the objects back at those poses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlastZoneTrigger : MonoBehaviour
{
    public bool ignoreKill;
    public Vector3 force;
    public Vector3 playerForce;

    public Transform cube;

    /// <summary>
    /// Used only for the player's impact sounds in AddImpulse.
    /// </summary>
    public Map04Manager script;
    /// <summary>
    /// Divides the delay, so larger values make the blast reach objects sooner; see BlastAfter.
    /// </summary>
    public float timeMultiplier;

    private Rigidbody rb01;
    private Rigidbody rb02;
    private Rigidbody rb03;
    private Rigidbody rb04;
    private Rigidbody rb05;

    private TriggerZoneBool trigger01;
    private TriggerZoneBool trigger02;
    private TriggerZoneBool trigger03;
    private TriggerZoneBool trigger04;
    private TriggerZoneBool trigger05;

    /// <summary>
    /// Captured once in Start and restored by ResetToInit.
    /// </summary>
    private Pose object01Respawn;
    private Pose object02Respawn;
    private Pose object03Respawn;
    private Pose object04Respawn;
    private Pose object05Respawn;

    /// <summary>
    /// Kept current by OnTriggerEnter and OnTriggerExit for colliders tagged Player, and read only
    /// when Blast fires.
    /// </summary>
    private bool playerIsInsideBlastRadius;

    [Space(5)]
    public Rigidbody player;
    public TriggerZoneBool playerColliderTrigger;

    [Space(5)]
    public GameObject Object01;
    public GameObject Object02;
    public GameObject Object03;
    public GameObject Object04;
    public GameObject Object05;

    [Space(10)]
    public PlayerLife life;

    private void Start()
    {
        // GetComponent yields null for an object without a Rigidbody, and Blast then skips that
        // object.
        rb01 = Object01.GetComponent<Rigidbody>();
        rb02 = Object02.GetComponent<Rigidbody>();
        rb03 = Object03.GetComponent<Rigidbody>();
        rb04 = Object04.GetComponent<Rigidbody>();
        rb05 = Object05.GetComponent<Rigidbody>();

        trigger01 = Object01.GetComponent<TriggerZoneBool>();
        trigger02 = Object02.GetComponent<TriggerZoneBool>();
        trigger03 = Object03.GetComponent<TriggerZoneBool>();
        trigger04 = Object04.GetComponent<TriggerZoneBool>();
        trigger05 = Object05.GetComponent<TriggerZoneBool>();

        object01Respawn = new Pose(Object01.transform.position, Object01.transform.rotation);
        object02Respawn = new Pose(Object02.transform.position, Object02.transform.rotation);
        object03Respawn = new Pose(Object03.transform.position, Object03.transform.rotation);
        object04Respawn = new Pose(Object04.transform.position, Object04.transform.rotation);
        object05Respawn = new Pose(Object05.transform.position, Object05.transform.rotation);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            playerIsInsideBlastRadius = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            playerIsInsideBlastRadius = false;
        }
    }

    /// <summary>
    /// Each object gets its own coroutine, so every push waits on its own distance instead of all
    /// landing together. The triggerActive check happens now, at the moment of the blast, not when
    /// the push lands.
    /// </summary>
    public void Blast()
    {
        if (rb01 != null)
        {
            if (!trigger01.triggerActive)
            {
                StartCoroutine(BlastAfter(rb01));
            }

        }

        if (rb02 != null)
        {
            if (!trigger02.triggerActive)
            {
                StartCoroutine(BlastAfter(rb02));
            }

        }

        if (rb03 != null)
        {
            if (!trigger03.triggerActive)
            {
                StartCoroutine(BlastAfter(rb03));
            }

        }

        if (rb04 != null)
        {
            if (!trigger04.triggerActive)
            {
                StartCoroutine(BlastAfter(rb04));
            }

        }

        if (rb05 != null)
        {
            if (!trigger05.triggerActive)
            {
                StartCoroutine(BlastAfter(rb05));
            }

        }

        if (playerIsInsideBlastRadius)
        {
            // The player is pushed only while inside the blast trigger; the shield check happens
            // later, in AddImpulse.
            StartCoroutine(BlastAfter(player));
        }
    }

    #region Coroutines
    private IEnumerator BlastAfter(Rigidbody rb)
    {
        // The delay is distance / (50 * timeMultiplier): at 25 units with timeMultiplier 1 the
        // push lands after 0.5 s, and with timeMultiplier 2 after 0.25 s.
        float time = Vector3.Distance(cube.transform.position, rb.transform.position);
        time /= 50 * timeMultiplier;
        yield return new WaitForSeconds(time);
        AddImpulse(rb);
    }

    private IEnumerator KillAfter(float time)
    {
        yield return new WaitForSeconds(time);
        life.isAlive = false;
    }
    #endregion

    private void AddImpulse(Rigidbody rb)
    {
        // The player is told apart from the five objects by the PlayerMovement component, not by
        // tag.
        if (rb.gameObject.GetComponent<PlayerMovement>() != null)
        {
            // The 2D impact sound plays whether or not the player is shielded.
            script.Play2DImpact();

            // An active player trigger zone acts as cover: the player takes no force, and only the
            // safe sound plays.
            if (!playerColliderTrigger.triggerActive)
            {
                rb.AddForce(playerForce, ForceMode.Impulse);

                script.PlayImpactSoundDead();

                if (!ignoreKill)
                {
                    // Death comes 0.8 s after the impulse, so the knock-back is visible first.
                    StartCoroutine(KillAfter(0.8f));
                }
            }
            else
            {
                script.PlayImpactSoundSafe();
            }

        }
        else
        {
            // Objects all share the same force vector, whatever their direction from the blast.
            rb.AddForce(force, ForceMode.Impulse);
        }
    }

    #region cheats

    /// <summary>
    /// Only the transform is written; the rigidbody's velocity is left as it is.
    /// </summary>
    private void SetTransform(GameObject obj, Pose trans)
    {
        obj.transform.position = trans.position;
        obj.transform.rotation = trans.rotation;
    }

    public void ResetToInit()
    {
        SetTransform(Object01, object01Respawn);
        SetTransform(Object02, object02Respawn);
        SetTransform(Object03, object03Respawn);
        SetTransform(Object04, object04Respawn);
        SetTransform(Object05, object05Respawn);
    }
    #endregion
}
