/*
 * Holds the color palettes and a scheme kept in a static field across scene loads, and applies it
 * to the scene. Tagged UI graphics, TextMeshPro text, shadows, floor materials and the background
 * sprite each take the scheme's colors. It also runs in edit mode and on Inspector changes, so
 * edits show without playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

[ExecuteInEditMode]
public class ColorManager : MySingleton<ColorManager>
{
    public static ColorScheme currentScheme;

    public System.Collections.Generic.List<Color> colors;
    public System.Collections.Generic.List<Color> grayScale;
    public System.Collections.Generic.List<ColorScheme> shemes;

    //************************************************

    void Awake()
    {
        // The scheme is picked once and then reapplied in every later Awake.
        if (currentScheme == null) RandomizeScheme();
        ApplyScheme();
    }

    public static void RandomizeScheme()
    {
        currentScheme = MySingleton<ColorManager>.Instance.shemes.RandomElement();
    }

    public void ApplyScheme()
    {
        if (currentScheme != null)
        {
            foreach (Graphic graph in FindObjectsOfType<Graphic>())
            {
                // Only graphics tagged textColor or outlineColor are recolored.
                if (graph.tag == "textColor")
                    graph.color = currentScheme.textColor;
                else if (graph.tag == "outlineColor")
                    graph.color = currentScheme.outlineColor;
            }
            foreach(TextMeshProUGUI t in FindObjectsOfType<TextMeshProUGUI>()) {
                t.outlineColor = currentScheme.outlineColor;
                t.faceColor = currentScheme.textColor;
            }
            foreach (Shadow shad in FindObjectsOfType<Shadow>())
            {
                // White shadows keep their color; all others take the outline color.
                if (shad.effectColor.ToSolid() != Color.white)
                    shad.effectColor = currentScheme.outlineColor;
            }
            // A missing floor renderer or bgGrad object is printed, and the steps after it are
            // skipped.
            try {
                foreach (GameObject floor in GameObject.FindGameObjectsWithTag("floor")) {
                    // sharedMaterial changes the material asset itself, so every object using it
                    // turns the floor color.
                    floor.GetComponent<Renderer>().sharedMaterial.color = currentScheme.floorColor;
                }
                print("USTAWIAM BG");
                GameObject.Find("bgGrad").GetComponent<SpriteRenderer>().color = currentScheme.bgColor.ToSolid();
                GameObject.Find("bgGrad").GetComponent<SpriteRenderer>().sprite = currentScheme.bg;
            }
            catch (Exception e) {
                print(e);
            }
        }
    }

    private void OnValidate()
    {
        ApplyScheme();
    }
}

[Serializable]
public class ColorScheme
{
    [SerializeField]
    public Color textColor;
    [SerializeField]
    public Color outlineColor, floorColor, bgColor;
    [SerializeField]
    public Sprite bg;
}
