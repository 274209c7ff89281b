/*
 * Any collision with this object, from whatever collider, copies its surfaceIsGrass flag onto the
 * PlayerMovement found at Start.
 */
using UnityEngine;

public class OnCollisionSurfaceChange : MonoBehaviour
{
    public bool surfaceIsGrass = false;
    private PlayerMovement player;

    private void Start()
    {
        player = GameObject.FindWithTag("PlayerMovement").GetComponent<PlayerMovement>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        player.surfaceIsGrass = surfaceIsGrass;
    }
}
