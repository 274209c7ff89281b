/*
 * Marks the player dead on touching a Deadly-tagged object; OperatorScript sets isAlive back after
 * respawn.
 */
using UnityEngine;
using FMODUnity;
public class PlayerLife : MonoBehaviour
{

    public bool isAlive;

    [FMODUnity.EventRef]
    public string deadlyImpactEvent;

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "Deadly")
        {
            // The sound plays only on the change from alive to dead, so repeated deadly hits while
            // dead stay silent.
            if (isAlive == true)
            {
                RuntimeManager.PlayOneShot(deadlyImpactEvent);
            }
            isAlive = false;
        }
    }
}
