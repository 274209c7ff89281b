using UnityEngine;

/// <summary>
/// Sits on the player's camera: Mouse X turns the body, Mouse Y tilts the camera, held between
/// straight up and straight down.
/// </summary>
public class MouseLook : MonoBehaviour
{
    public float mouseSensitivity = 100f;
    public Transform playerBody;
    public bool allowMouseInput = true;

    float xRotation;

    void Update()
    {
        if (allowMouseInput)
        {
            float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
            float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

            xRotation = Mathf.Clamp(xRotation - mouseY, -90f, 90f);
            transform.localRotation = Quaternion.Euler(xRotation, 0, 0);
            playerBody.Rotate(0, mouseX, 0);
        }
    }
}
