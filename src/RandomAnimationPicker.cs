/*
 * On start, gives the Animator a random playback speed between 0.5 and 1.5 and sets its Idle
 * integer to 1 or 2.
 */
using UnityEngine;

public class RandomAnimationPicker : MonoBehaviour {

	Animator anim;
	private int AnimChoose;
	float speed;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();

		anim.speed = speed = 1f * UnityEngine.Random.Range(0.5f, 1.5f);

		// The integer Range excludes its upper bound, so only 1 and 2 can come out.
		AnimChoose = UnityEngine.Random.Range(1,3);
		anim.SetInteger("Idle", AnimChoose);
	}
}
