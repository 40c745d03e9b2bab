/*
 * Animates a Text with one of two endless coroutines chosen in Start. FLASHING fades the colour
 * between its starting value and a copy whose alpha is set to alpha. BILLBOARD rotates the
 * characters one place per step like a marquee, and speed sets the rate of both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEffect : MonoBehaviour
{
    Text tm;
    bool outlined;
    public float alpha;
    public float speed = 1f;
    public EffectType type;
    public enum EffectType { FLASHING, BILLBOARD }

    void Start()
    {

        tm = GetComponent<Text>();
        if (type == EffectType.FLASHING)
            StartCoroutine(Flashing());
        else if (type == EffectType.BILLBOARD)
            StartCoroutine(Texting());
    }

    IEnumerator Flashing()
    {
        // Captured once, so a colour set from outside is overwritten by the next fade.
        Color colored = tm.color;

        Color clear = colored;
        clear.a = alpha;
        Color currentTarget = clear;

        while (true)
        {
            // Exact comparison ends the loop because MoveTowards lands exactly on the target. It
            // runs at least once, so equal colours still wait a frame instead of spinning.
            do
            {
                // Steps speed * 0.01 per frame toward the target; at speed 1, a fade from alpha 1
                // to 0 takes about 100 frames.
                tm.color = Vector4.MoveTowards(tm.color, currentTarget, speed * 0.01f);
                yield return new WaitForEndOfFrame();
            }
            while (tm.color != currentTarget);

            currentTarget = (currentTarget == clear) ? colored : clear;
        }
    }

    IEnumerator Texting()
    {
        Text textField = GetComponent<Text>();
        // Seconds per scroll step; speed 2 gives 0.5 s.
        float delay = 1 / speed;
        // The leading space puts a gap between the end and the start as the text wraps.
        string targetString = " " + textField.text;
        textField.text = targetString;

        while (true)
        {

            // Step i writes targetString[(j - i) mod length] at each position j, shifting the text
            // right by one; for " ab", step 1 shows "b a".
            for (int i = 0; i < targetString.Length; i++)
            {
                for (int j = 0; j < targetString.Length; j++)
                {
                    textField.text = textField.text.Remove(j, 1);
                    textField.text = textField.text.Insert(j, targetString[(int)Mathf.Repeat(j - i, targetString.Length)] + string.Empty);
                }

                yield return new WaitForSeconds(delay);
            }
        }
    }
}
