/*
 * Resets the second map. It returns the red and blue cubes to their spawn transforms and resets
 * the sliding platform's position and the layer-kill flags.
 */
using UnityEngine;

public class Map02Manager : MonoBehaviour
{
    public Transform redCubeSpawnPoint;
    public Transform blueCubeSpawnPoint;

    public Transform redCube;
    public Transform blueCube;

    public InteractivePlatform platform;
    public KillLayers layers;

    public void ResetToInit()
    {
        redCube.position = redCubeSpawnPoint.position;
        redCube.rotation = redCubeSpawnPoint.rotation;

        blueCube.position = blueCubeSpawnPoint.position;
        blueCube.rotation = blueCubeSpawnPoint.rotation;

        platform.ReturnCPosToInit();

        layers.ResetToInit();
    }
}
