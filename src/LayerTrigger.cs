/*
 * Reports player entry to KillLayers as a bottom-layer hit when bottomLayer is set, and as a
 * top-layer hit otherwise.
 */
using UnityEngine;

public class LayerTrigger : MonoBehaviour
{
    public KillLayers script;

    [Header("Default State is Top")]
    public bool bottomLayer;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (bottomLayer)
            {
                script.BottomTrigger();
                return;
            }

            script.TopTrigger();
        }
    }
}
