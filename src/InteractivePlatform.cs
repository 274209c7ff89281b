/*
 * Slides the object along x at speed units per second, toward pos2 while the ButtonPressDown is
 * active and back toward pos1 otherwise.
 */
using UnityEngine;

public class InteractivePlatform : MonoBehaviour
{

    public ButtonPressDown trigger01;

    public float pos1;
    public float pos2;

    [Space(10)]
    public float speed;


    float dPos;

    float currentpos;

    void Start()
    {
        currentpos = pos1;
    }

    // Update is called once per frame
    void Update()
    {
        if (trigger01.TriggerActive)
        {
            // Movement stops only after the bound is passed, so it can overshoot by one frame's
            // step, for example 0.1 at speed 6 and 60 fps.
            if (currentpos < pos2)
            {
                currentpos += Time.deltaTime * speed;
            }
        }
        else
        {
            if (currentpos > pos1)
            {
                currentpos -= Time.deltaTime * speed;
            }   
        }


        transform.position = new Vector3(currentpos,transform.position.y,transform.position.z);
    }

    public void ReturnCPosToInit()
    {
        currentpos = pos1;
    }
}
