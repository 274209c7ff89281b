/*
 * Runs a five-row tone puzzle: on start it picks or keeps a five-tone answer, then loads each
 * row's FMOD events and the question player's events from the sound manager. PlaySequence starts a
 * counter coroutine that, together with Update, steps through the rows so each plays its chosen
 * tone in turn. After the last row, the chosen tones are compared with the answer. A match plays a
 * success sound and, in water-tank mode, drains both tanks two seconds later; a mismatch plays a
 * failure sound. It also blocks jumping while the player stands in any row's zone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SequencerX5Manager : MonoBehaviour
{
    public bool ignoreRandomGeneration;
    public bool WaterTanks = true;

    [Header("Correct Answer")]
    public int answerSeq1;
    public int answerSeq2;
    public int answerSeq3;
    public int answerSeq4;
    public int answerSeq5;
    /// <summary>
    /// Step counter shared by the coroutine and Update: the coroutine raises it to odd values, and
    /// Update acts on each odd value and raises it to the next even one, so every beat moves it by
    /// two.
    /// </summary>
    private int currentlyAtSeqN;


    [Header("Sequence Rows")]
    public SimpleSeqRow seq1;
    public SimpleSeqRow seq2;
    public SimpleSeqRow seq3;
    public SimpleSeqRow seq4;
    public SimpleSeqRow seq5;

    [Header("Water Tanks")]
    public DrainTank tank01;
    public DrainTank tank02;
    [Space(10)]
    public float timeBeforePlay;
    public float beatInterval;
    private bool isPlaying = false;
    private Coroutine playCounter;
    [Space(10)]
    public PlayerMovement player;

    [Space(10)]
    public bool puzzleComplete;
    public bool dontResetIfComplete = true;


    [Space(10)]
    public QSeqPlayer qPlayer;

    [Header("Sound")]
    public SoundManager audioManager;


    private void Start()
    {
        // With ignoreRandomGeneration on, the answer fields keep their inspector values. The
        // answer must be final before LoadSequencer, which copies it into the question player.
        if (!ignoreRandomGeneration)
        {
            GenerateAnswer();
        }
        
        LoadSequencer();
    }


    private void Update()
    {
        if (isPlaying)
        {
            // Trace from 0: the coroutine sets 1, and Update plays row 1 and makes it 2. A beat
            // later, 3 idles row 1 and plays row 2, and so on until 11 idles row 5 and 13 checks
            // the answer, moving to 14 so no case repeats.
            switch(currentlyAtSeqN)
            {
                case 1:
                    {
                        seq1.PlayCorrectTone();
                        currentlyAtSeqN++;
                        break;
                    }
                case 3:
                    {
                        seq1.GoToIdle();
                        seq2.PlayCorrectTone();
                        currentlyAtSeqN++;
                        break;
                    }
                case 5:
                    {
                        seq2.GoToIdle();
                        seq3.PlayCorrectTone();
                        currentlyAtSeqN++;
                        break;
                    }
                case 7:
                    {
                        seq3.GoToIdle();
                        seq4.PlayCorrectTone();
                        currentlyAtSeqN++;
                        break;
                    }
                case 9:
                    {
                        seq4.GoToIdle();
                        seq5.PlayCorrectTone();
                        currentlyAtSeqN++;
                        break;
                    }
                case 11:
                    {
                        seq5.GoToIdle();
                        currentlyAtSeqN++;
                        break;
                    }
                case 13:
                    {
                        if (seq1.tone == answerSeq1 && seq2.tone == answerSeq2 && seq3.tone == answerSeq3 && seq4.tone == answerSeq4 && seq5.tone == answerSeq5)
                        {
                            // Once solved, later runs play no verdict sound and drain nothing
                            // again.
                            if (!puzzleComplete)
                            {
                                if (WaterTanks)
                                {
                                    audioManager.PlayCorrectSeq();
                                    StartCoroutine(DrainAfter(2f));
                                }
                                else
                                {
                                    audioManager.PlayMap05CorrectSeqMap05();
                                }
                                puzzleComplete = true;
                                
                            }
                        }
                        else
                        {
                            if (!puzzleComplete)
                            {
                                if (WaterTanks)
                                {
                                    audioManager.PlayWrongSeq();
                                }
                                else
                                {
                                    audioManager.PlayWrongSeqMap05();
                                }
                            }

                        }
                        currentlyAtSeqN++;
                        break;
                    }

            }
        }

        // Evaluated every frame, whether or not a sequence is playing.
        player.allowJump = !seq1.playerIsInsideTrigger && !seq2.playerIsInsideTrigger && !seq3.playerIsInsideTrigger && !seq4.playerIsInsideTrigger && !seq5.playerIsInsideTrigger;

    }

    void LoadSequencer()
    {

        // Each row gets its own answer-sound event and the question player gets the five question
        // events, so the sound manager must hold all ten paths.
        seq1.LoadSounds(audioManager.seq01A);
        seq2.LoadSounds(audioManager.seq02A);
        seq3.LoadSounds(audioManager.seq03A);
        seq4.LoadSounds(audioManager.seq04A);
        seq5.LoadSounds(audioManager.seq05A);

        qPlayer.LoadQSounds(audioManager.seq01Q, audioManager.seq02Q, audioManager.seq03Q, audioManager.seq04Q, audioManager.seq05Q);
        
    }

    void GenerateAnswer()
    {

        bool containsOne;
        bool containsTwo;
        bool containsThree;

        do
        {
            // Random.Range with int bounds excludes the upper one, so each value is 1, 2 or 3.
            // Draws repeat until all three values appear: for example, 1,1,2,2,2 is redrawn and
            // 3,1,2,2,1 is kept.
            answerSeq1 = Random.Range(1,3+1); //between 1 and 3
            answerSeq2 = Random.Range(1,3+1); //between 1 and 3
            answerSeq3 = Random.Range(1,3+1); //between 1 and 3
            answerSeq4 = Random.Range(1,3+1); //between 1 and 3
            answerSeq5 = Random.Range(1,3+1); //between 1 and 3

            containsOne = answerSeq1 == 1 || answerSeq2 == 1 || answerSeq3 == 1 ||answerSeq4 == 1 ||answerSeq5 == 1;

            containsTwo = answerSeq1 == 2 || answerSeq2 == 2 || answerSeq3 == 2 ||answerSeq4 == 2 ||answerSeq5 == 2;

            containsThree = answerSeq1 == 3 || answerSeq2 == 3 || answerSeq3 == 3 ||answerSeq4 == 3 ||answerSeq5 == 3;



            if (containsOne && containsTwo && containsThree)
            {
                
                break;
            }
        }
        while (true);
        
    }

    public void PlaySequence()
    {
        // A call during a run is ignored, and the first row plays after timeBeforePlay seconds.
        if (!isPlaying)
        {
            playCounter = StartCoroutine(PlaySequenceCounter(timeBeforePlay, beatInterval));
        }
    }

    /// <summary>
    /// Both branches reset rows and playback; a solved puzzle stays solved while
    /// dontResetIfComplete is on.
    /// </summary>
    public void ResetToInit()
    {
        if(!puzzleComplete || !dontResetIfComplete)
        {
            seq1.ResetToInit();
            seq2.ResetToInit();
            seq3.ResetToInit();
            seq4.ResetToInit();
            seq5.ResetToInit();

            isPlaying = false;

            if (playCounter != null) StopCoroutine(playCounter);
            currentlyAtSeqN = 0;
            puzzleComplete = false;
        }
        else
        {
            seq1.ResetToInit();
            seq2.ResetToInit();
            seq3.ResetToInit();
            seq4.ResetToInit();
            seq5.ResetToInit();

            isPlaying = false;

            if (playCounter != null) StopCoroutine(playCounter);
            currentlyAtSeqN = 0;

            

        }
       
    }

    /// <summary>
    /// Seven increments, each followed by one interval, then the counter returns to 0 and a new run
    /// can start. With a 0.5 s interval and a 1 s lead, row 1 plays at 1 s, row 5 at 3 s, the
    /// answer is checked at 4 s and the reset comes at 4.5 s.
    /// </summary>
    IEnumerator PlaySequenceCounter(float timeBeforeStart, float interval)
    {
       
        isPlaying = true;
        yield return new WaitForSeconds(timeBeforeStart);

        for (int i = 0; i < 7; i++)
        {
            currentlyAtSeqN++;
            yield return new WaitForSeconds(interval);
        }

        currentlyAtSeqN = 0;
        isPlaying = false;

    }

    IEnumerator DrainAfter(float time)
    {
        yield return new WaitForSeconds(time);
        // Both tanks must be assigned whenever water-tank mode can reach a correct answer.
        tank01.ActivateDrain();
        tank02.ActivateDrain();

    }
}
