/*
 * Spins the object around its Y axis at rotateSpeed degrees per second, setting X and Z rotation
 * to zero each frame.
 */
using UnityEngine;

public class Rotater : MonoBehaviour
{
    public float rotateSpeed;

    Quaternion rot;
    float currentAngle;

    private void Update()
    {
        currentAngle += Time.deltaTime * rotateSpeed;

        rot.eulerAngles = new Vector3(0, currentAngle, 0);
        transform.rotation = rot;
    }
}
