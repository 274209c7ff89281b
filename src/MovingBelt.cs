using UnityEngine;

public class MovingBelt : MonoBehaviour
{
    public Vector3 movement;
    void Start()
    {
        
    }

    /// <summary>
    /// Pushes every touching body each physics step; a collider without a Rigidbody gives a null
    /// rigidbody here.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        collision.rigidbody.AddForce(movement); // We add the travelling speed each fixed frame
    }
}
