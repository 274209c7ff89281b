/*
 * Shows targetObject while the player is within whenCloserThan of this object. The first time F is
 * pressed while close, it enables the DynamicTextScreen.
 */
using UnityEngine;

public class PcScreen : MonoBehaviour
{
	public Transform player;
	public GameObject targetObject;
	public float whenCloserThan;

	public DynamicTextScreen script;
	
	private float distance;
	private bool isCloseEnough;
	private bool isPlayed;

	// Update is called once per frame
	void Update()
	{
		if (player != null && targetObject != null)
		{
			// Distance is measured to this object's own transform, not to targetObject.
			distance = Vector3.Distance(player.position, transform.position);
			if (distance < whenCloserThan)
			{
				targetObject.SetActive(true);
				isCloseEnough = true;
			}
			else
			{
				targetObject.SetActive(false);
				isCloseEnough = false;
			}
		}

		// isPlayed lets this fire only once. If player or targetObject is unassigned,
		// isCloseEnough keeps its last value, false by default.
		if(isPlayed == false && isCloseEnough == true && Input.GetKeyDown(KeyCode.F))
        {
			script.enabled = true;
			isPlayed = true;
		}
	}
}
