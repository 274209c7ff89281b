/*
 * On the first trigger entry by anything, sends targetProgress to the SoundManager and then
 * destroys its own game object, so it fires only once.
 */
using UnityEngine;

public class ChangeOutSideProgress : MonoBehaviour
{
    public SoundManager audioManager;

    public float targetProgress;

    private void OnTriggerEnter(Collider other)
    {
        audioManager.SetOutsideProgress(targetProgress);
        Destroy(gameObject);
    }
}
