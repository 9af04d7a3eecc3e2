/*
 * Drives a full-screen image that covers scene changes: FadeToBlack shows the image's parent and
 * fades to black, FadeToTransparent fades back and then hides it, each returning only after its
 * fade has run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BlackscreenController : MonoSingleton<BlackscreenController>
{
    private static readonly Color _transparentColor = new Color(0, 0, 0, 0);

    [SerializeField] private Image _image;
    public void SetEnabled(bool enabled)
    {
        _image.transform.parent.gameObject.SetActive(enabled);
    }

    public IEnumerator FadeToBlack(float time)
    {
        SetEnabled(true);

        yield return StartCoroutine(FadeColor(_transparentColor, Color.black, time));
    }

    public IEnumerator FadeToTransparent(float time)
    {
        yield return StartCoroutine(FadeColor(Color.black, _transparentColor, time));

        SetEnabled(false);
    }

    private IEnumerator FadeColor(Color from, Color to, float time)
    {
        return FadeColorCoroutine(from, to, time);
    }

    private IEnumerator FadeColorCoroutine(Color from, Color to, float time)
    {
        var timeCompleted = 0.0f;

        // The color is eased by the elapsed fraction once per frame; with time 0.5, after 0.25
        // seconds the alpha is halfway. A time of zero or less sets nothing.
        while (timeCompleted < time)
        {
            _image.color = Color.Lerp(from, to, timeCompleted / time);
            yield return new WaitForEndOfFrame();
            timeCompleted += Time.deltaTime;
        }
    }

    protected override bool ShouldPersistAcrossScenes { get; } = true;
}
