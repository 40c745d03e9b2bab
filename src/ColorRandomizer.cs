/*
 * Gives its renderer a random palette color each time the object is enabled, using the renderer
 * cached in Awake.
 */
using UnityEngine;

public class ColorRandomizer : MonoBehaviour
{
    Renderer rend;
    private void Awake() {
        rend = GetComponent<Renderer>();
    }

    void RandomizeColor() {
        rend.material.color = MySingleton<ColorManager>.Instance.colors.RandomElement();
    }

    private void OnEnable() {
        RandomizeColor();
    }
}
