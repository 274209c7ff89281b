/*
 * Kills a player who lands on the ground after passing through both a top and a bottom layer
 * trigger, as reported by LayerTrigger calls. Being inside SpotForce's area clears both flags at
 * once. Landing, or rising above resetAtHeight, clears them one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KillLayers : MonoBehaviour
{
    public PlayerMovement player;
    public PlayerLife life;
    public SpotForce spot;
    public Transform playerTrans;

    public float resetAtHeight;

    bool topTriggered;
    bool bottomTrigged;
    // Update is called once per frame
    void Update()
    {
        if (spot.playerIsInside)
        {
            topTriggered = false;
            bottomTrigged = false;
        }

        // This runs before the delayed clear below, so landing with both flags set kills before
        // they reset.
        if (player.currentlyGrounded && topTriggered && bottomTrigged)
        {
            life.isAlive = false;
        }
        
        if (topTriggered || bottomTrigged)
        {
            if (player.currentlyGrounded || playerTrans.position.y > resetAtHeight)
            {
                StartCoroutine(ToggleAfter(false,1));
            }
        }
    }

    public void TopTrigger()
    {
        // Top is ignored once bottom is set, so the order matters: hitting bottom and then top
        // does not set top.
        if (!bottomTrigged)
        {
            topTriggered = true;
        }
    }

    public void BottomTrigger()
    {
        bottomTrigged = true;
    }

    public void ResetToInit()
    {
        topTriggered = false;
        bottomTrigged = false;
    }

    IEnumerator ToggleAfter(bool toggle, float time)
    {
        yield return new WaitForSeconds(time);
        topTriggered = toggle;
        bottomTrigged = toggle;
    }
}
