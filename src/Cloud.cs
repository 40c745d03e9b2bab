/*
 * Moves a decorative cloud in a fixed direction every frame, optionally spinning it. It registers
 * with CloudSpawner in Awake so the spawner can cap how many exist. Start picks a random speed,
 * faster in rapid mode, and places the cloud at a random height below the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public Vector3 movementDir;
    public float speed = 1.5f;
    public bool rotating;


    private void Awake()
    {
        CloudSpawner.Instance.clouds.Add(this);
    }

    void Start ()
    {
        // Without a GameController in the scene the default speed is kept.
        if (FindObjectOfType<GameController>()) {
            if (GameController.Instance.isRapidMode) {
                speed = Random.Range(2f, 4f);
            }
            else {
                speed = Random.Range(1f, 2f);
            }
        }
        // Lands between 25 and 5 units below the camera.
        transform.SetY(Camera.main.transform.position.y - 15 + Random.Range(-10f, 10f), true);
    }
	
	void Update ()
    {
        // Moved per frame, not scaled by frame time.
        transform.localPosition += movementDir * speed * 0.1f;
        if (rotating) transform.Rotate(2, 0, 0);
	}

    //**************************************************************

    IEnumerator Switch(bool toStars)
    {
        // Shrinks to nothing, swaps to the star or cloud look, then grows back to full size.
        while (transform.localScale != Vector3.zero) {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, 0.1f);
            yield return new WaitForEndOfFrame();
        }
        GetComponent<Renderer>().material = toStars ? CloudSpawner.Instance.starMaterial : CloudSpawner.Instance.cloudMaterial;
        GetComponent<MeshFilter>().mesh = toStars ? CloudSpawner.Instance.starMesh : CloudSpawner.Instance.avMeshes.RandomElement();
        while (transform.localScale != Vector3.one) {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, 0.1f);
            yield return new WaitForEndOfFrame();
        }
    }
}
