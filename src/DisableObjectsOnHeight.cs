/*
 * Once this object rises above targetHeight, sets four objects inactive (or active when Disable is
 * false), then disables itself so it acts a single time.
 */
using UnityEngine;

public class DisableObjectsOnHeight : MonoBehaviour
{
    public float targetHeight;
    public GameObject target01, target02, target03, target04;
    public bool Disable = true;

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y > targetHeight) {
            target01.SetActive(!Disable);
            target02.SetActive(!Disable);
            target03.SetActive(!Disable);
            target04.SetActive(!Disable);
            this.enabled = false;
        }
    }
}
