/*
 * Runs the end-credits sequence. A coroutine fades three text lines in and out, one after another,
 * then stops the outside ambience and the outro music and loads the MenuStart scene.
 * PlayEndCredits starts it. SetCorrectNameOnCredits rewrites the second line and must run before
 * that line appears to take effect on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndCredits : MonoBehaviour
{
    public Text credit01;
    public Text credit02;
    public Text credit03;

    [Space(5)]
    public float fadeSpeed;
    public float interval;

    public MusicManager music;

    public SoundManager audioManager;

    private OperatorScript script;
    // Start is called before the first frame update
    void Start()
    {
        script = this.gameObject.GetComponent<OperatorScript>();
    }
    
    public void SetCorrectNameOnCredits(string name)
    {
        credit02.text = "VOICE ACTING " + name + ": Nora Vell";
    }

    public void PlayEndCredits()
    {
        // interval is how long each line stays fully visible. The third line holds 1.8 times as
        // long.
        StartCoroutine(FadeText(interval));
    }

    IEnumerator FadeText(float time)
    {
        audioManager.PlayOutsideCreditsSnap();

        yield return new WaitForSeconds(1.5f);

        Text target = credit01;

        // Each pass shows one line: fade in, hold for time * tMultiplier seconds, fade out, then a
        // 1.2 s gap. With interval 3, the first two lines hold 3 s and the third holds 5.4 s.
        for (int i = 0; i < 3; i++)
        {
            float tMultiplier = 1;

            switch (i)
            {
                case 0:
                    target = credit01;
                    break;
                case 1:
                    target = credit02;
                    break;
                case 2:
                    target = credit03;
                    tMultiplier = 1.8f;
                    break;

            }

            Color c = target.color;
            target.gameObject.SetActive(true);

            // Alpha rises by deltaTime * fadeSpeed each frame. With fadeSpeed 0.5 at 60 fps, the
            // fade takes about 2 s. The loop exits once f passes 1, so the last alpha written
            // stays just under 1.
            for (float f = 0; f <= 1; f += Time.deltaTime * fadeSpeed)
            {
                c.a = f;
                target.color = c;
                yield return null;
            }
            yield return new WaitForSeconds(time * tMultiplier);

            // The fade out starts from the last alpha actually written, not from 1, so the text
            // does not jump.
            for (float f = c.a; f >= 0; f -= Time.deltaTime * fadeSpeed)
            {
                c.a = f;
                target.color = c;
                yield return null;
            }

            target.gameObject.SetActive(false);
            yield return new WaitForSeconds(1.2f);

        }

        yield return new WaitForSeconds(2f);

        audioManager.StopOutsideAtmos();
        music.StopOutro();

        yield return new WaitForSeconds(5f);

        SceneManager.LoadScene("MenuStart");
    }
}
