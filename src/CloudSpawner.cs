/*
 * Adds one cloud under this transform every second with a random mesh, keeping at most about 40
 * alive by destroying the oldest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudSpawner : MySingleton<CloudSpawner>
{
    public GameObject cloud1, cloud2;
    public Mesh[] avMeshes;
    public Mesh starMesh;
    public Material starMaterial, cloudMaterial;
    public List<Cloud> clouds = new List<Cloud>();
    
    private void Awake()
    {
        StartCoroutine(CloudSpawn());
    }

    IEnumerator CloudSpawn() {
        GameObject cl1 = Instantiate(cloud1);
        var pos = cl1.transform.localPosition;
        cl1.transform.parent = transform;
        cl1.transform.localRotation = Quaternion.identity;
        // Reapplies the prefab's position as a local position after parenting.
        cl1.transform.localPosition = pos;
        cl1.GetComponent<MeshFilter>().mesh = avMeshes.RandomElement();

        yield return new WaitForSeconds(1);
        // Each run starts the next before finishing, so spawning goes on for as long as this
        // object lives.
        StartCoroutine(CloudSpawn());
        // Clouds add themselves in Awake, so the count already includes the new one.
        if (clouds.Count > 40) {
            Destroy(clouds[0].gameObject);
            clouds.RemoveAt(0);
        }
    }
}
