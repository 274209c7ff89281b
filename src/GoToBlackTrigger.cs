/*
 * When the player enters, this destroys every object tagged Girl and sets goToBlackTrigger for
 * other code to read. Nothing here clears the flag.
 */
using UnityEngine;

public class GoToBlackTrigger : MonoBehaviour
{
    public bool goToBlackTrigger = false;
    public GameObject escape03;
    GameObject[] girls;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            girls = GameObject.FindGameObjectsWithTag("Girl");
        
            for (int i = 0; i < girls.Length; i++) {
                Destroy(girls[i]);
            }
            goToBlackTrigger = true;
        }


    }
}
