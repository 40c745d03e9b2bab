// Stand-in for the community AutoFade script: fades to a colour, loads a scene, fades back.
// Only the timing is kept; nothing is drawn.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AutoFade : MonoBehaviour
{
    public static bool Fading { get; private set; }
    // The colour that would cover the screen; a is the fade amount.
    public Color color;

    public static void LoadLevel(int index, float fadeOutTime, float fadeInTime, Color color)
    {
        if (Fading)
        {
            Debug.Log("[fade] load level " + index + " ignored: a fade is running");
            return;
        }
        Debug.Log("[fade] load level " + index + " (" + fadeOutTime + "s out, " + fadeInTime + "s in)");
        Fading = true;
        AutoFade fade = new GameObject("AutoFade").AddComponent<AutoFade>();
        DontDestroyOnLoad(fade.gameObject);
        fade.color = new Color(color.r, color.g, color.b, 0f);
        fade.StartCoroutine(fade.Fade(index, fadeOutTime, fadeInTime));
    }

    IEnumerator Fade(int index, float fadeOutTime, float fadeInTime)
    {
        for (float t = 0f; t < fadeOutTime; t += Time.deltaTime)
        {
            color.a = t / fadeOutTime;
            yield return null;
        }
        color.a = 1f;
        SceneManager.LoadScene(index);

        for (float t = 0f; t < fadeInTime; t += Time.deltaTime)
        {
            color.a = 1f - t / fadeInTime;
            yield return null;
        }
        color.a = 0f;
        Fading = false;
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        Fading = false;
    }
}
