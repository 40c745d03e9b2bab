/*
 * Raises onTouch on each Fire1 press while controls are enabled, skipping presses made while the
 * event system has a selected UI object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchController : MySingleton<TouchController>
{


    public bool controlsEnabled = true;


    public UnityAction onTouch;

    void Update()
    {
        if (controlsEnabled && Input.GetButtonDown("Fire1") && EventSystem.current.currentSelectedGameObject == null)
        {
            onTouch.SafeInvoke();
        }
    }

}
