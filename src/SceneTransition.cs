using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen image: fading in clears it, fading out covers the screen.
/// </summary>
public class SceneTransition : MonoBehaviour
{
    public Image image;
    private float fromAlpha;
    private float toAlpha;
    private float duration;
    private float elapsed;

    public void Fade(bool fadeIn, float seconds)
    {
        fromAlpha = image.color.a;
        toAlpha = fadeIn ? 0f : 1f;
        duration = seconds;
        elapsed = 0f;
    }

    private void Update()
    {
        if (elapsed >= duration)
        {
            return;
        }

        elapsed += Time.deltaTime;
        var color = image.color;
        color.a = Mathf.SmoothStep(fromAlpha, toAlpha, elapsed / duration);
        image.color = color;
    }
}
