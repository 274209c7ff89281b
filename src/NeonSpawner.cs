/*
 * Keeps a cube frozen at this spawner's position and lets physics drop it once a trigger fires and
 * a countdown ends. It also snaps the cube back whenever it reports a collision. Update polls
 * outside flags each frame. Entering insideMap01 starts a 17-second wait that sets
 * firstPartisDone. Only after that can trigger01 arm the countdown from initialDropInterval, which
 * then unfreezes the cube. A collision, when no fade is running, refreezes the cube at the
 * spawner, and a coroutine frees it again after WhenCubeAtSpawnerReleaseAfter seconds. ResetToInit
 * restores the cube and the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NeonSpawner : MonoBehaviour
{
        public OperatorScript script;
        public CollisionBool cubeCollision;
        public GameObject cube;
        public ButtonPressDown trigger01;
        public float initialDropInterval;
        public float WhenCubeAtSpawnerReleaseAfter;
        public FirstImpactSound cubeSoundScript;

        private Transform trans;
        private Rigidbody rb;
        private Quaternion initRotation;
        private bool isPassive;
        private bool trigger01Triggered;
        private float timer;
        private Renderer cubeRend;

        public SoundManager audioManager;
        private bool firstTime = true;
        private bool firstPartisDone;
        private bool coroutineStarted;
        public TriggerZoneBool insideMap01;

        private void Start()
        {
                trans = cube.GetComponent<Transform>();
                rb = cube.GetComponent<Rigidbody>();
                cubeRend = cube.GetComponent<Renderer>();
                // A default Quaternion is all zeros rather than identity, so setting eulerAngles
                // to zero turns it into a valid identity rotation.
                initRotation.eulerAngles = new Vector3(0, 0, 0);
                timer = initialDropInterval;
                trans.position = transform.position;
                trans.rotation = initRotation;
                // Freezing every position and rotation axis holds the cube at the spawner until a
                // release clears the constraints.
                rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX;
                cubeRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        private void Update()
        {
                // The trigger is ignored until the timed wait started by entering insideMap01 has
                // set firstPartisDone.
                if (trigger01.TriggerActive && !trigger01Triggered && firstPartisDone)
                {
                        trigger01Triggered = true; // der Neonkubus fällt runter
                        // firstTime is never set back, not even by ResetToInit, so this sound
                        // plays once per component lifetime.
                        if (firstTime)
                        {
                                audioManager.PlayForgotCube();
                                firstTime = false;
                        }
                }

                if(insideMap01.triggerActive == true && coroutineStarted == false)
                {
                        // coroutineStarted keeps later frames inside the zone from starting a
                        // second wait.
                        StartCoroutine(WaitForSpeakToBeDone(17f));
                        coroutineStarted = true;
                }

                if (trigger01Triggered && !script.fadeToBlack)
                {
                        // For example, with initialDropInterval 2 the cube unfreezes about 2
                        // seconds after the trigger. Time spent in a fade does not count. The
                        // timer then stays at or below 0, so this branch does nothing until
                        // ResetToInit.
                        if (timer > 0)
                        {
                                timer -= Time.deltaTime;
                                if (timer <= 0)
                                {
                                        rb.constraints = RigidbodyConstraints.None;
                                        cubeRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                                }
                        }
                }

                // isPassive stops new collisions from restarting the release while one is pending.
                // Clearing isTriggered consumes the flag.
                if (!script.fadeToBlack && !isPassive && cubeCollision.isTriggered)
                {
                        trans.position = transform.position;
                        trans.rotation = initRotation;
                        rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX;
                        cubeRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        StartCoroutine(ReleaseObjectAfter(WhenCubeAtSpawnerReleaseAfter));
                        isPassive = true;
                        cubeCollision.isTriggered = false;
                }
        }

        public void ResetToInit()
        {
                trigger01Triggered = false;
                trans.position = transform.position;
                trans.rotation = initRotation;
                rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX;
                cubeRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                // Restoring the timer makes the next trigger wait the full interval again.
                timer = initialDropInterval;
        }

        IEnumerator ReleaseObjectAfter(float time)
        {
                yield return new WaitForSeconds(time);
                // This release leaves shadow casting off, because only the countdown path switches
                // shadows on.
                rb.constraints = RigidbodyConstraints.None;
                isPassive = false;
        }

        IEnumerator WaitForSpeakToBeDone(float time)
        {
                yield return new WaitForSeconds(time);
                firstPartisDone = true;
        }
}
