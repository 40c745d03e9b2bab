/*
 * Configures the play scene for one game mode: physics timestep and solver iterations, spawn
 * properties per block slot, and blocks per floor. Awake either hides the preset start blocks or
 * colours each one and registers it with GameController. It then applies the physics settings,
 * subscribes to block-stop events and sets the shared block speed. When a block stops, OnBlockStop
 * may lift every slot's start and target height to one unit above the current block.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Timers;
using System.Collections.Concurrent;

[Serializable]
public class ModeSettings
{
    [SerializeField]
    public float fixedTimestep;
    [SerializeField]
    public int solverIterations;
    [SerializeField]
    public RigidbodyConstraints blockConstrains;
}
public class ModeController : MySingleton<ModeController>
{
    /// <summary>
    /// When this is null, Awake leaves Unity's timestep and solver count unchanged.
    /// </summary>
    public ModeSettings modeSettings;
    public enum GameMode { TUBE, CROSS, TOWER, RAIL, LADDER }
    public GameMode mode;
    public BlockProperties[] allowedBlockProperties;
    public GameObject startBlocksGO;
    public int blocksPerFloor;
    public bool startBlocks;
    public float startBlockSpeed;
    public float currentBuildY;
    public void Awake()
    {
        if (!startBlocks)
        {
            if (startBlocksGO)
            {
                startBlocksGO.SetActive(false);
            }
        }
        else
        {
            // startBlocksGO must be assigned whenever startBlocks is true.
            foreach (Transform child in startBlocksGO.transform)
            {
                child.GetComponent<Renderer>().material.color = MySingleton<ColorManager>.Instance.colors.RandomElement();
                MySingleton<GameController>.Instance.blocks.Add(child.gameObject);
            }
        }
        ApplyModeSettings();
        MySingleton<EventsManager>.Instance.onBlockStop += OnBlockStop;

        Block.speed = startBlockSpeed;
    }

    public void IncreaseYPos()
    {
        foreach (var item in allowedBlockProperties)
        {
            // Only y changes; x and z of both positions are kept.
            item.startPosition = item.startPosition.ModY(Block.currentBlock.transform.position.y + 1);
            item.targetPosition = item.targetPosition.ModY(Block.currentBlock.transform.position.y + 1);
        }
    }

    public BlockProperties GetCurrentBlockProperties(int id)
    {
        return allowedBlockProperties[id];
    }


    /// <summary>
    /// RAIL raises the height after blocks with id 0 or 2. Other modes raise it on every index
    /// divisible by blocksPerFloor; with 4, that is indices 0, 4 and 8.
    /// </summary>
    private void OnBlockStop(Block block)
    {
        if (mode == GameMode.RAIL)
        {
            if (block.id == 0 || block.id == 2)
                IncreaseYPos();
        }
        else
        {
            if (block.index % blocksPerFloor == 0)
            {
                IncreaseYPos();
            }
        }
    }

    private void ApplyModeSettings()
    {
        if (modeSettings != null)
        {
            Time.fixedDeltaTime = modeSettings.fixedTimestep;
            Physics.solverIterationCount = modeSettings.solverIterations;
        }
    }
}
