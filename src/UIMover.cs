/*
 * Slides a UI element's anchored position to origin by speed * 5 units per frame when MoveToOrigin
 * is called and canMove is true. If fontSize is non-zero and a Text is present, its font size also
 * steps 2 points per frame toward fontSize. MenuController stops these coroutines when a banner is
 * displayed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMover : MonoBehaviour
{

    public Vector2 origin = Vector2.zero;
    public float fontSize;
    public float speed = 1f;
    public bool canMove = true;
    public void MoveToOrigin()
    {

        if (canMove)
            StartCoroutine(Move(origin, speed));
    }


    IEnumerator Move(Vector2 target, float speed)
    {
        RectTransform rect = GetComponent<RectTransform>();
        Text text = GetComponent<Text>();

        // Exits on exact equality, which MoveTowards reaches on its last step; the font size only
        // changes while the position is still moving.
        while (rect.anchoredPosition != target)
        {
            
                
            rect.anchoredPosition = Vector2.MoveTowards(rect.anchoredPosition, target, speed * 5f);



            yield return new WaitForEndOfFrame();


            if (text != null && fontSize != 0)
                text.fontSize = (int)Mathf.MoveTowards(text.fontSize, fontSize, 2f);




        }

    }
}
