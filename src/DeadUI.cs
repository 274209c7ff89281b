using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen image in or out, driven by the operator's fadeToBlack flag and fadeSpeed.
/// </summary>
public class DeadUI : MonoBehaviour {
    public OperatorScript script;
    public Image image;
    float currentAlpha;

    // Start is called before the first frame update
    void Start()
    {
        // Starting at 1 means each scene opens on black and fades in.
        currentAlpha = 1;
    }

    // Update is called once per frame
    void Update()
    {

        if (!script.fadeToBlack) {
            if (currentAlpha > 0) {
                // Alpha may step a little below 0 or above 1 on the last frame; the color clamps
                // the visible result.
                currentAlpha -= Time.deltaTime * script.fadeSpeed;
            }
        }
        else {
            if (currentAlpha < 1) {
                currentAlpha += Time.deltaTime * script.fadeSpeed;
            }
        }

        // Only alpha changes, so the image keeps the RGB set in the editor.
        image.color = new Color(image.color.r, image.color.g, image.color.b, currentAlpha);

    }
}
