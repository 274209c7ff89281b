/*
 * Plays a five-tone question sequence through five FMOD event instances that its sequencer manager
 * sets up. The manager calls LoadQSounds with five event paths, and each instance's "playTone"
 * parameter is set from the manager's matching answer value, so the sequence heard follows the
 * current answer. PlayQ starts a coroutine that starts instances one to five in order, one beat
 * interval apart. The isPlaying flag keeps a second request from overlapping a run already in
 * progress. OnDestroy releases all five instances and is also reused to clear an earlier load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class QSeqPlayer : MonoBehaviour
{
    public SequencerX5Manager manager;

    private FMOD.Studio.EventInstance seq01Instance;
    private FMOD.Studio.EventInstance seq02Instance;
    private FMOD.Studio.EventInstance seq03Instance;
    private FMOD.Studio.EventInstance seq04Instance;
    private FMOD.Studio.EventInstance seq05Instance;

    private FMOD.Studio.ParameterInstance seq01ToneParameter;
    private FMOD.Studio.ParameterInstance seq02ToneParameter;
    private FMOD.Studio.ParameterInstance seq03ToneParameter;
    private FMOD.Studio.ParameterInstance seq04ToneParameter;
    private FMOD.Studio.ParameterInstance seq05ToneParameter;

    private bool isPlaying = false;

    /// <summary>
    /// Maps a step number from 1 to 5 to its instance. Any other value, such as the coroutine's
    /// first step 0, plays nothing.
    /// </summary>
    private void PlayTone(int i)
    {
        switch (i)
        {
            case 1:
                {
                    seq01Instance.start();
                    break;
                }
            case 2:
                {
                    seq02Instance.start();
                    break;
                }
            case 3:
                {
                    seq03Instance.start();
                    break;
                }
            case 4:
                {
                    seq04Instance.start();
                    break;
                }
            case 5:
                {
                    seq05Instance.start();
                    break;
                }
        }
    }

    /// <summary>
    /// The beat interval is read from the manager at call time, so a changed interval affects the
    /// next playback, not one already running.
    /// </summary>
    public void PlayQ()
    {
        if (!isPlaying)
        {
            StartCoroutine(PlayQ(manager.beatInterval));
        }
    }

    public void LoadQSounds(string seq01, string seq02, string seq03, string seq04, string seq05)
    {
        // Releases the instances of an earlier load.
        OnDestroy();
        seq01Instance = CreateInstance(seq01);
        seq02Instance = CreateInstance(seq02);
        seq03Instance = CreateInstance(seq03);
        seq04Instance = CreateInstance(seq04);
        seq05Instance = CreateInstance(seq05);

        // Each question event needs a parameter named "playTone" for the answer value to be
        // written to.
        seq01Instance.getParameter("playTone", out seq01ToneParameter);
        seq02Instance.getParameter("playTone", out seq02ToneParameter);
        seq03Instance.getParameter("playTone", out seq03ToneParameter);
        seq04Instance.getParameter("playTone", out seq04ToneParameter);
        seq05Instance.getParameter("playTone", out seq05ToneParameter);

        // The answers are copied into the parameters only here, so LoadQSounds must run after the
        // manager has generated or set its answers; later answer changes are not heard until the
        // next load.
        seq01ToneParameter.setValue(manager.answerSeq1);
        seq02ToneParameter.setValue(manager.answerSeq2);
        seq03ToneParameter.setValue(manager.answerSeq3);
        seq04ToneParameter.setValue(manager.answerSeq4);
        seq05ToneParameter.setValue(manager.answerSeq5);

        // All five instances are placed at this object's position at load time and are not moved
        // afterwards.
        var loc = RuntimeUtils.To3DAttributes(transform.position);
        seq01Instance.set3DAttributes(loc);
        seq02Instance.set3DAttributes(loc);
        seq03Instance.set3DAttributes(loc);
        seq04Instance.set3DAttributes(loc);
        seq05Instance.set3DAttributes(loc);

    }

    FMOD.Studio.EventInstance CreateInstance(string eventString)
    {
        return RuntimeManager.CreateInstance(eventString);
    }

    private IEnumerator PlayQ(float time)
    {
        isPlaying = true;
        // Six passes for five tones: each pass waits one beat before playing, and pass 0 plays
        // nothing, so with a 0.5 s interval tone 1 sounds at 1.0 s and tone 5 at 3.0 s.
        for (int i = 0; i < 5 + 1; i++)
        {
            yield return new WaitForSeconds(time);
            PlayTone(i);
        }

        // Cleared only after the last tone has been started, and the tones may still be sounding.
        isPlaying = false;
    }

    void OnDestroy()
    {
        foreach (FMOD.Studio.EventInstance instance in new[] { seq01Instance, seq02Instance, seq03Instance, seq04Instance, seq05Instance })
        {
            instance.release();
        }
    }
}
