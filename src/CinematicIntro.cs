/*
 * Runs an intro on this camera. Start stores the background color, starts the intro music and an
 * underwater ambience, and clears fadeToBlack after one second. Public flags set from outside this
 * class drive Update: ChangeColor darkens the background, showGameBy and showTitle each fade their
 * text in and out once, aboveWater swaps the ambience once, and cinematicComplete starts the
 * ending. The ending fades to black, swaps the music, then after seven seconds sets camera depth
 * to 0, calls IntroComplete and destroys the object two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CinematicIntro : MonoBehaviour
{
    public Color colorDark;
    public OperatorScript script;
    public MusicManager music;

    private Color oriColor;
    private Color currentColor;
    private Color targetColor;
    private Camera self;

    public float lerpTime;
    /// <summary>
    /// The share of the remaining color gap closed each frame. It is 0.01 until ChangeColor sets it
    /// to lerpTime, and it is not scaled by time.
    /// </summary>
    private float actualLerpTime;

    [Space(5)]
    public bool ChangeColor;
    public bool cinematicComplete;
    public bool aboveWater;
    /// <summary>
    /// Makes sure the ending coroutine starts only once, even though cinematicComplete stays true.
    /// </summary>
    private bool onlyOnce;
    private bool colorChanged;


    [Space(10)]
    public Text gameBy;
    public Text title;
    public float fadeSpeed;

    [Space(5)]
    public bool showGameBy;
    private bool gamebyIsShown;
    public bool showTitle;
    private bool titleIsShown;

    [Header("Sound")]
    [FMODUnity.EventRef]
    public string underwaterEvent;
    private FMOD.Studio.EventInstance underwaterInstance;

    [FMODUnity.EventRef]
    public string aboveWaterEvent;
    private FMOD.Studio.EventInstance aboveWaterInstance;

    private bool waterShiftPlayed;

    // Start is called before the first frame update
    void Start()
    {
        self = gameObject.GetComponent<Camera>();
        oriColor = self.backgroundColor;
        currentColor = oriColor;
        targetColor = oriColor;
        actualLerpTime = 0.01f;

        underwaterInstance = FMODUnity.RuntimeManager.CreateInstance(underwaterEvent);
        aboveWaterInstance = FMODUnity.RuntimeManager.CreateInstance(aboveWaterEvent);

        StartCoroutine(LightsAction(1));

        music.PlayIntroMusic();
        underwaterInstance.start();
    }

    // Update is called once per frame
    void Update()
    {
        if(ChangeColor)
        {
            // colorChanged latches, so the background keeps following currentColor after
            // ChangeColor is cleared.
            colorChanged = true;
            targetColor = colorDark;
            actualLerpTime = lerpTime;
        }

        if(colorChanged)
        {
            // The background gets the color from the previous frame's Lerp, one frame behind.
            self.backgroundColor = currentColor;
        }

        // Until ChangeColor is set, targetColor equals the original color, so this Lerp changes
        // nothing.
        currentColor = Color.Lerp(currentColor, targetColor, actualLerpTime);

        if(cinematicComplete && !onlyOnce)
        {
            script.fadeToBlack = true;
            StartCoroutine(StartEndSeq(7));
            onlyOnce = true;
        }

        if(showGameBy && !gamebyIsShown)
        {
            StartCoroutine(FadeIn(gameBy));
            gamebyIsShown = true;
        }

        if(showTitle && !titleIsShown)
        {
            StartCoroutine(FadeIn(title));
            titleIsShown = true;
        }

        // The ambience swap happens at most once. A later reset of aboveWater does not bring back
        // the underwater sound.
        if (aboveWater && !waterShiftPlayed)
        {
            underwaterInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            aboveWaterInstance.start();
            waterShiftPlayed = true;
        }
    }

    private IEnumerator StartEndSeq(float time)
    {
        script.fadeToBlack = true;
        music.PlayIntroRiser();
        music.StopIntroMusic();
        yield return new WaitForSeconds(time);
        self.depth = 0;
        script.IntroComplete();

        aboveWaterInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        Destroy(gameObject, 2f);
    }

    private IEnumerator LightsAction(float time)
    {
        yield return new WaitForSeconds(time);
        script.fadeToBlack = false;
    }

    /// <summary>
    /// Example with fadeSpeed 1: the title fades in over about 1.7 s (rate 0.6), holds 2 s, and
    /// fades out in about 0.56 s (rate 1.8). The other text takes 1 s, 2 s and 1 s.
    /// </summary>
    IEnumerator FadeIn(Text target)
    {
        //Enable Canvas, for trasnition polish
        target.gameObject.SetActive(true);

        //Pick an alpha value
        Color c = target.color;

        //Set time value
        float timeValue = (target == title) ? 0.6f : 1f;

        // Alpha starts from 0 whatever the text's alpha was. The loop stops once i passes 1, so
        // the last alpha written can sit just below 1.
        for (float i = 0f; i <= 1; i += Time.deltaTime * fadeSpeed * timeValue)
        {
            c.a = i;
            target.color = c;
            yield return null;
        }

        yield return new WaitForSeconds(2);
        float multiplier = (target == title) ? 1.8f : 1f;

        for (float i = c.a; i >= 0; i -= Time.deltaTime * fadeSpeed * multiplier)
        {
            c.a = i;
            target.color = c;
            yield return null;
        }

        target.gameObject.SetActive(false);
    }
}
