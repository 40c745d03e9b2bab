/*
 * Serializable per-block settings edited in the Inspector: prefab, sweep endpoints, scale,
 * rotation per step and the tolerance for a perfect placement.
 */
using System;
using UnityEngine;

[Serializable]
public class BlockProperties
{

    [SerializeField]
    public GameObject blockPrefab;

    [SerializeField]
    public Vector3 startPosition;

    [SerializeField]
    public Vector3 targetPosition;

    [SerializeField]
    public Vector3 scale;

    [SerializeField]
    public Vector3 rotation;

    /// <summary>
    /// World units for moving blocks, degrees for rotating ones.
    /// </summary>
    [SerializeField]
    public float perfectTolerance = 0.25f;

}
