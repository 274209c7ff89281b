/*
 * Holds five public flags that are set from outside this class. The first time flag one or flag
 * two turns true, the matching sound plays once, if its play option is enabled. Setting reset
 * clears all five flags and re-arms both sounds in the same Update.
 */
using UnityEngine;

public class AnimationComplete : MonoBehaviour
{
    public bool animation01;
    public bool animation02;
    public bool animation03;
    public bool animation04;
    public bool animation05;
    
    [Space(5)]
    public bool playSound01OnAnimation01;
    public SoundPlayer soundPlayer01;

    public bool playSound02OnAnimation02;
    public SoundPlayer soundPlayer02;

    /// <summary>
    /// These latches keep each sound to a single play per reset, even though the animation flags
    /// stay true across many frames.
    /// </summary>
    private bool sound01Played;
    private bool sound02Played;

    [Space(10)]
    public bool reset;

    void Update()
    {
        if (playSound01OnAnimation01 && animation01 && !sound01Played)
        {
            soundPlayer01.PlayOneShotSound();
            sound01Played = true;
        }

        if (playSound02OnAnimation02 && animation02 && !sound02Played)
        {
            soundPlayer02.PlayOneShotSound();
            sound02Played = true;
        }


        if (reset)
        {
            animation01 = false;
            animation02 = false;
            animation03 = false;
            animation04 = false;
            animation05 = false;
            reset = false;

            sound01Played = false;
            sound02Played = false;
        }
    }
}
