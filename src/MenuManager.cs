/*
 * Keyboard main menu with two options, Play and Quit. A coroutine fades a black cover out at
 * start; while no fade runs, Update turns up/down keys into a counter whose parity picks the
 * option, repaints labels and panels, and on Return either quits or runs a second coroutine that
 * fades to black, stops the menu music and loads the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{

    public Text playText, quitText;

    public GameObject panelPlay, panelQuit;


    public Image coverScreen;
    public float fadeSpeed;
    private float currenAlpha;

    /// <summary>
    /// Selection counter: even selects Play, odd selects Quit. Either key flips the parity, and
    /// negative values still work because -1 % 2 is -1, not 0.
    /// </summary>
    private int i;
    bool onPlay;
    /// <summary>
    /// Set for both fades, blocking input so Return can't start StartGame twice.
    /// </summary>
    private bool isFading;

    [EventRef]
    public string keyUpEvent;

    [EventRef]
    public string keyDownEvent;

    [EventRef]
    public string enterEvent;

    [EventRef]
    public string menuMusicEvent;
    FMOD.Studio.EventInstance menuMusicInstance;
    


    void Start()
    {
        StartCoroutine("FadeIn");

        // Locked and hidden because the menu is driven by keyboard only.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        menuMusicInstance = RuntimeManager.CreateInstance(menuMusicEvent);
        menuMusicInstance.start();


        // Matches the even starting value of i, so Play is highlighted first.
        playText.color = Color.black;
        quitText.color = Color.white;
        panelPlay.SetActive(true);
        panelQuit.SetActive(false);

    }

    void Update()
    {

        if (!isFading)
        {
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                i++;
                RuntimeManager.PlayOneShot(keyUpEvent);
            }
            if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                i--;
                RuntimeManager.PlayOneShot(keyDownEvent);
            }


            onPlay = i % 2 == 0;


            if (onPlay)
            {

                playText.color = Color.black;
                quitText.color = Color.white;
                panelPlay.SetActive(true);
                panelQuit.SetActive(false);

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    RuntimeManager.PlayOneShot(enterEvent);
                    StartCoroutine("StartGame");
                }
            }
            else
            {
                playText.color = Color.white;
                quitText.color = Color.black;
                panelPlay.SetActive(false);
                panelQuit.SetActive(true);

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    Application.Quit();
                }
            }
        }

    }

    IEnumerator FadeIn()
    {
        isFading = true;
        Color color = Color.black;
        color.a = 1;

        // The cover holds for 2 s, then fades at half of fadeSpeed; a speed of 1 takes about 2 s.
        yield return new WaitForSeconds(2f);


        float fadeAmount = 1;
        while (fadeAmount > 0)
        {
            yield return null;

            color.a = fadeAmount;

            coverScreen.color = color;

            fadeAmount -= Time.deltaTime * fadeSpeed * 0.5f;
        }
        isFading = false;
    }

    IEnumerator StartGame()
    {
        isFading = true;
        Color color = Color.black;
        color.a = 0;

        float fadeAmount = 0;
        while (fadeAmount < 1)
        {
            yield return null;

            color.a = fadeAmount;

            coverScreen.color = color;

            // Full speed here, so a speed of 1 blacks out in about 1 s; music then stops and 3 s
            // pass before the scene loads.
            fadeAmount += Time.deltaTime * fadeSpeed;
        }
        menuMusicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        menuMusicInstance.release();


        yield return new WaitForSeconds(3f);

        SceneManager.LoadScene("SampleScene");
    }

}
