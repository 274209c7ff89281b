using UnityEngine;

/// <summary>
/// Pushes its inspector values to the child wall every frame, so the child's own SafeWallUp and
/// speed are overwritten.
/// </summary>
public class SafeWallParent : MonoBehaviour
{
    public bool ActivateWall;
    [Space(5)]
    public float speed;
    public SafeWallHeight wallChild;



    // Update is called once per frame
    void Update()
    {
        wallChild.SafeWallUp = ActivateWall;
        wallChild.speed = speed;
    }
}
