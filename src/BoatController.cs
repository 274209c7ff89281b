/*
 * Steers a boat rigidbody from arrow or WASD keys while playerIsSailing is true. Each physics step
 * pushes along trans.right with an engine value that eases toward forwardSpeed while forward is
 * held and back toward zero otherwise. Turning speed is scaled by how hard the engine runs, and
 * reversing uses a separate constant force. An FMOD engine event starts on the first sailing frame
 * and then follows the boat's position and engine value. A trigger tagged Cube ends input-driven
 * thrust for good and replaces it with a fixed forward push.
 */
using UnityEngine;

public class BoatController : MonoBehaviour
{
    public bool debugging;
    public bool playerIsSailing;

    public float forwardSpeed;
    public float backwardSpeed;
    public Rigidbody rb;
    public Transform trans;
    public float rotationAmount;
    public float backwardRotationMultiplier;
    public float engineTime;

    public float timeMultiplier;

    /// <summary>
    /// The current thrust. min, max and timeValue are set near the end of each Update and used at
    /// the start of the next one.
    /// </summary>
    private float engine;
    private float max;
    private float min;
    private float timeValue;
    private float turnFactor;
    /// <summary>
    /// 0.5 when forward and backward are both held, otherwise 1; it scales the thrust in
    /// FixedUpdate.
    /// </summary>
    private float engineOverload;

    private bool forwardKeyDown;
    private bool backwardKeyDown;
    private bool leftKeyDown;
    private bool rightKeyDown;

    private bool gameEnded;

    [Header("Sound")]
    [FMODUnity.EventRef]
    public string boatEvent;
    private FMOD.Studio.EventInstance boatInstance;
    private FMOD.Studio.ParameterInstance engineParameter;

    private bool engineSoundPlayed;

    private void Start()
    {
        boatInstance = FMODUnity.RuntimeManager.CreateInstance(boatEvent);
        boatInstance.getParameter("engine", out engineParameter);
        FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        boatInstance.set3DAttributes(attributes);
    }

    private void Update()
    {
        // min is the previous engine value, so each frame moves a fraction of the remaining gap
        // toward max. Example: engine 0, forwardSpeed 10, timeValue 0.5, timeMultiplier 1 and a
        // 0.02 s frame give t = 0.01 and engine 0.1.
        engine = Mathf.Lerp(min, max, Time.deltaTime * timeValue * timeMultiplier);

        if (playerIsSailing)
        {
            forwardKeyDown = (Input.GetKey(KeyCode.UpArrow)) || (Input.GetKey(KeyCode.W)) ? true : false;
            backwardKeyDown = (Input.GetKey(KeyCode.DownArrow)) || (Input.GetKey(KeyCode.S)) ? true : false;
            leftKeyDown = (Input.GetKey(KeyCode.LeftArrow)) || (Input.GetKey(KeyCode.A)) ? true : false;
            rightKeyDown = (Input.GetKey(KeyCode.RightArrow)) || (Input.GetKey(KeyCode.D)) ? true : false;
            // The event starts on the first sailing frame only. Both branches then keep its 3D
            // position and engine parameter current every frame.
            if (!engineSoundPlayed)
            {
                boatInstance.start();
                engineSoundPlayed = true;
                FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
                boatInstance.set3DAttributes(attributes);
                engineParameter.setValue(engine);
            }
            else
            {
                FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
                boatInstance.set3DAttributes(attributes);
                engineParameter.setValue(engine);
            }
        }
        else
        {
            // Clearing the keys when the player is not sailing lets the engine fall back to zero.
            forwardKeyDown = false;
            backwardKeyDown = false;
            leftKeyDown = false;
            rightKeyDown = false;
        }

        if (debugging)
        {
            Debug.Log(forwardKeyDown);
            Debug.Log(engine);
        }

        if (forwardKeyDown)
        {
            max = forwardSpeed;
            min = engine;
            // Speeding up eases at 0.5 while coasting down uses 4, so the boat slows eight times
            // faster than it speeds up.
            timeValue = 0.5f;
        }
        else
        {
            min = engine; 
            max = 0;
            timeValue = 4;
        }

        if (backwardKeyDown)
        {
            // Reverse thrust applies only when forward is not held. While reversing, turning runs
            // at full rate whatever the engine value.
            if (!forwardKeyDown)
            {
                rb.AddForce(trans.right * -backwardSpeed);
                turnFactor = 1;
            }
        }
        else
        {
            // Turn rate follows engine speed: engine 5 with forwardSpeed 10 turns at half rate,
            // and a stopped engine does not turn at all. When forward and backward are both held,
            // turnFactor keeps its value from an earlier frame.
            turnFactor = (engine / forwardSpeed);
        }

        if (leftKeyDown)
        {
            if (backwardKeyDown)
            {
                // Reversing flips the turn direction, as with a real boat, and scales it by
                // backwardRotationMultiplier.
                transform.Rotate(0, (Time.deltaTime * rotationAmount) * (turnFactor) * backwardRotationMultiplier, 0);
            }
            else
            {
                transform.Rotate(0, (Time.deltaTime * -rotationAmount) * (turnFactor), 0);
            }
        }

        if (rightKeyDown)
        {
            if (backwardKeyDown)
            {
                transform.Rotate(0, (Time.deltaTime * -rotationAmount) * turnFactor * backwardRotationMultiplier, 0);
            }
            else
            {
                transform.Rotate(0, (Time.deltaTime * rotationAmount) * (turnFactor), 0);
            }
        }

        engineOverload = (backwardKeyDown && forwardKeyDown) ? 0.5f : 1;
    }

    private void FixedUpdate()
    {
        if (!gameEnded)
        {
            rb.AddForce(trans.right * engine * engineOverload);
        }
        else
        {
            // After the game ends, a fixed force replaces the engine and input no longer affects
            // thrust.
            rb.AddForce(trans.right * 7);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The |= latches gameEnded: once a Cube-tagged trigger is entered, it stays true.
        gameEnded |= other.tag == "Cube";
    }

    private void OnDestroy()
    {
        // The event is stopped with fade-out and released, so no FMOD instance outlives the boat.
        boatInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        boatInstance.release();
    }
}
