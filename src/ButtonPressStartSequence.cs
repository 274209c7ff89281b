/*
 * A floor button that sinks while a PlayerMovement object touches it and rises when it leaves.
 * interval seconds after each touch, it starts either the X5 sequencer or the Q player, chosen by
 * startQ.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonPressStartSequence : MonoBehaviour
{
    public bool startQ;

    [Space(10)]
    public float heightUp;
    public float heightDown;
    public float speed;

    [Space(5)]
    public SequencerX5Manager sequencer;
    public QSeqPlayer qPlayer;
    public float interval;

    private float desiredHeight;
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.GetComponent<PlayerMovement>() != null)
        {
            desiredHeight = heightDown;
            // Each new contact schedules another start; the sequencer ignores one while it plays.
            StartCoroutine(StartMethodAfter(interval));
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.GetComponent<PlayerMovement>() != null)
        {
            // Only the height reacts to leaving; a start already scheduled still runs.
            desiredHeight = heightUp;
        }
    }

    private void Start()
    {
        desiredHeight = heightUp;
    }


    private void Update()
    {
        Vector3 ori = transform.position;
        Vector3 des = new Vector3(ori.x, 0, ori.z);
        des.y = desiredHeight;
        // The button eases toward desiredHeight and keeps its x and z. With speed 4 and 0.025 s
        // frames, it closes 10% of the gap each frame.
        Vector3 nextPos = Vector3.Lerp(ori, des, speed * Time.deltaTime);

        transform.position = nextPos;
    }


    private IEnumerator StartMethodAfter(float time)
    {
        yield return new WaitForSeconds(time);
        // startQ is read when the delay ends, not when the touch happened.
        if(!startQ)
        {
            sequencer.PlaySequence();
        }
        else
        {
            qPlayer.PlayQ();
        }
    }
}
