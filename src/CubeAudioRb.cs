/*
 * Plays FMOD sounds for a rigidbody cube. A friction loop runs while the cube slides on the
 * ground, with its diceMoveSpeed parameter following speed. A stop sound plays when sliding ends,
 * and an impact sound plays on hard collisions. Event paths and room size come from the
 * SoundManager tagged SoundBank. All of these stay silent while the cube is inside a trigger
 * tagged disableWhenInsideTag.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CubeAudioRb : MonoBehaviour
{
	float currentSpeed;
	float currentSpeedFraction;
	public string disableWhenInsideTag;
	bool previouslyMoving;

	Rigidbody objectRigidbody;

	/// <summary>
	/// The ground ray runs this far straight down from the rigidbody's center, hits only the
	/// Default layer and ignores triggers.
	/// </summary>
	float groundDistance = 0.6f;
	public float minimumSpeed = 0.01f;
	public float maximumSpeed = 5f;
	public float minimumImpactVelocity = 0.1f;
	public float settleSpeed = 0.1f;
	bool allowPlay = true;

	FMOD.Studio.ParameterInstance speedParameter;
	FMOD.Studio.EventInstance instance;
	FMOD.Studio.ParameterInstance roomSizeParameter;

	SoundManager audioManager;

	void Start()
	{ 
		audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();

		objectRigidbody = GetComponent<Rigidbody>();
		instance = FMODUnity.RuntimeManager.CreateInstance(audioManager.cubeFrictionEvent);
		FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform, objectRigidbody);
		instance.set3DAttributes(attributes);

		instance.getParameter("diceMoveSpeed", out speedParameter);

		instance.getParameter("roomSize", out roomSizeParameter);
	}

	void OnTriggerEnter(Collider other)
	{
		// An empty tag turns this muting off entirely.
		if(!string.IsNullOrEmpty(disableWhenInsideTag))
		{
			if(other.tag == disableWhenInsideTag)
			{
				allowPlay = false;
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (!string.IsNullOrEmpty(disableWhenInsideTag))
		{
			if (other.tag == disableWhenInsideTag)
			{
				allowPlay = true;
			}
		}
	}

	void FixedUpdate()
	{

		roomSizeParameter.setValue(audioManager.roomSize);

		bool onGround = GroundCheck();

		currentSpeed = objectRigidbody.velocity.magnitude;
		// Sliding counts as moving only when fast enough and grounded, so an airborne cube counts
		// as stopped.
		bool isMoving = currentSpeed > settleSpeed && onGround;

		if (isMoving && allowPlay)
		{
			// The loop is started only on the change from still to moving; later frames just
			// update it.
			if (!previouslyMoving && allowPlay)
			{
				instance.start();
			}

			FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform, objectRigidbody);
			instance.set3DAttributes(attributes);

			// InverseLerp clamps to 0..1. With the defaults, speed 2.5 gives (2.5 - 0.01) / 4.99 ≈
			// 0.5, and anything at or above 5 gives 1.
			currentSpeedFraction = Mathf.InverseLerp(minimumSpeed, maximumSpeed, currentSpeed);
			speedParameter.setValue(currentSpeedFraction);

		}
		else if (previouslyMoving)
		{
			// On the change from moving to still the loop stops. The stop sound plays only if the
			// cube is still grounded and not muted, so leaving the ground ends the loop silently.
			instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			if (onGround && allowPlay)
			{
				Utils.PlayAudioEvent(audioManager.cubeStopEvent, objectRigidbody.position);
			}
		}

		previouslyMoving = isMoving;
	}

	void OnCollisionEnter(Collision collision)
	{		
		// relativeVelocity includes the other body's motion, and the sound plays at the first
		// contact point.
		if (collision.relativeVelocity.magnitude > minimumImpactVelocity && allowPlay)        
		{          
			Vector3 position = collision.contacts[0].point;
			Utils.PlayAudioEvent(audioManager.cubeImpactEvent, position);        
		}

	}

	bool GroundCheck()
	{		
		RaycastHit hit;
		if(Physics.Raycast(objectRigidbody.position, Vector3.down, out hit, groundDistance, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore))
		{
			return true;
		}

		return false;
	}

	void OnDrawGizmosSelected()
	{
		// Draws the ground ray in the editor, so groundDistance can be checked against the cube's
		// size.
		Gizmos.DrawLine(transform.position, transform.position + Vector3.down * groundDistance);
	}

	void OnDestroy()
	{
		instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		instance.release();
	}
}
