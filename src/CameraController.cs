/*
 * Keeps the camera at a fixed height offset above the current block and, at game over, stops
 * following and zooms out. Update eases toward that height by movementSpeed per frame, not per
 * second. OnGameOver starts FOVer with an amount equal to half the last block's height, so a
 * taller tower gives a wider zoom-out.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class CameraController : MySingleton<CameraController>
{

    public Camera cam;

    public bool followingGameplay;

    public float camOffset;
    public float movementSpeed = 0.05f;

    public bool isFoving;
    public Transform bg;

    //*****************************************************

    private void Awake()
    {
        EventsManager.Instance.onGameOver += OnGameOver;
        followingGameplay = true;
        cam = GetComponent<Camera>();
    }

    //*****************************************************

    IEnumerator FOVer(float FOVtoAdd)
    {
        isFoving = true;
        float targetFOV = cam.fieldOfView + FOVtoAdd;
        // Ends only when the field of view equals the target exactly, which MoveTowards reaches;
        // adding 10 takes 50 steps, each also growing the orthographic size and background and
        // lowering the camera 0.08, for 4 units in all.
        while (cam.fieldOfView != targetFOV)
        {
            cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView, targetFOV, 0.2f);
            cam.orthographicSize += 0.1f;
            bg.localScale += new Vector3(0.1f, 0.1f, 0);
            transform.Translate(0f, -0.08f,0f, Space.Self);
            yield return new WaitForFixedUpdate();
        }
        isFoving = false;
    }

	void Update () {
        if (followingGameplay && Block.currentBlock != null)
        {
            transform.position = Vector3.MoveTowards(transform.position,
            new Vector3(transform.position.x, Block.currentBlock.transform.position.y + camOffset, transform.position.z),
            movementSpeed);
        }
    }

    //*****************************************************

    public void SetCamOffset(Transform target)
    {
        // Offset is the main camera's height minus the target's, stored on the singleton instance.
        MySingleton<CameraController>.Instance.camOffset = Camera.main.transform.position.y - target.position.y;
    }

    //*****************************************************

    private void OnGameOver()
    {
        followingGameplay = false;
        StartCoroutine(FOVer(Block.currentBlock.transform.position.y * 0.5f));
    }
}
