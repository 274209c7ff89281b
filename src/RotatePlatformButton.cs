/*
 * A floor button that sinks while the player stands on it and, every frame it is held, drives one
 * or two platform centers in the direction set by its location. Collision callbacks keep
 * playerOnButton up to date, and the platform center also reads that flag to decide whether its
 * move sound may play. Once the player steps off, the button rises back to the height it had at
 * start.
 */
using UnityEngine;

public class RotatePlatformButton : MonoBehaviour
{
    public enum ButtonLocations {Left, Right, Buttom, Up }
    public ButtonLocations locationRelativeToMid;
    [Space(10)]
    public float buttonDownHeight;
    public float speed;
    [Space(10)]
    public RotatePlatformCenter center;
    public RotatePlatformCenter center02;
    float currentPos;
    float startPos;

    [FMODUnity.EventRef]
    public string soundEvent;

    public bool playerOnButton;


    // Start is called before the first frame update
    void Start()
    {
        // On release the button rises back to its placed height.
        currentPos = transform.position.y;
        startPos = transform.position.y;
    }
    private void OnCollisionEnter(Collision collision)
    {

        // Only an object with a PlayerMovement component sets the flag; other colliders leave it
        // as it was, though any collision plays the press sound.
        playerOnButton = playerOnButton || collision.gameObject.GetComponent<PlayerMovement>() != null;
        FMODUnity.RuntimeManager.PlayOneShot(soundEvent, gameObject.transform.position);
    }
    private void OnCollisionExit(Collision collision)
    {
        // Likewise only the player leaving clears it, so another object exiting does not release
        // the button.
        playerOnButton = playerOnButton && collision.gameObject.GetComponent<PlayerMovement>() == null;
    }
    // Update is called once per frame
    void Update()
    {
        if (playerOnButton)
        {
            // Sinks by speed units per second until it passes buttonDownHeight, so it may end one
            // frame's step below that height.
            if (currentPos > buttonDownHeight)
            {
                currentPos -= Time.deltaTime * speed;
            }

        // Runs every frame the player is on the button, even while the button is still sinking.
        // center must be assigned; center02 may be left empty.
        switch (locationRelativeToMid)
        {
            case ButtonLocations.Left:
                {
                    center.RotateLeft();
                    if (center02 != null)
                    {
                        center02.RotateLeft();
                    }
                    
                    break;
                }
            case ButtonLocations.Right:
                {
                    center.RotateRight();
                        if (center02 != null)
                        {
                            center02.RotateRight();
                        }
                    break;
                }
            case ButtonLocations.Buttom:
                {
                        center.RotateDown();
                        if (center02 != null)
                        {
                            center02.RotateDown();
                        }
                    break;
                }
            case ButtonLocations.Up:
                {
                        center.RotateUp();
                        if (center02 != null)
                        {
                            center02.RotateUp();
                        }
                    break;
                }
        }
        }

        if (!playerOnButton)
        {
            if (currentPos < startPos)
            {
                currentPos += Time.deltaTime * speed;
            }
        }
        // Only the Y coordinate is driven; X and Z keep whatever the transform already has.
        transform.position = new Vector3(transform.position.x, currentPos, transform.position.z);
    }


}
