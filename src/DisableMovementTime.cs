/*
 * On the player's first entry into this trigger, freezes player movement for timeInterval seconds
 * while an inspection animation and its sounds play. isPlayed keeps later entries from repeating
 * this.
 */
using System.Collections;
using UnityEngine;

public class DisableMovementTime : MonoBehaviour {
    public float timeInterval;
    public PlayerMovement movement;
    public Animator inspectBot;
    public SoundPlayer inspectBotPlayer;
    public SoundManager audioManager;
    bool isPlayed = false;
    

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Player" && !isPlayed) { 
            StartCoroutine(DisallowMovementFor(timeInterval));
            inspectBot.Play("inspectBotInspect");
            inspectBotPlayer.PlayDynamicPos();
            audioManager.PlayMap04Post();
            isPlayed = true;
        }
    }

    IEnumerator DisallowMovementFor(float time) {
        movement.allowMovement = false;
        yield return new WaitForSeconds(time);
        movement.allowMovement = true;
        // The inspection sound stops only when movement is given back.
        inspectBotPlayer.StopDynamicPosPlay();
    }
}
