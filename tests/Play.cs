using System;
using System.Collections.Generic;
using Heyzap;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes from a clean state: the engine and the game keep static state.
/// </summary>
public static class Play
{
    public static List<string> errors = new List<string>();
    public static System.IO.StringWriter output;

    static Play()
    {
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Exception) errors.Add(message);
        };
    }

    static void Reset()
    {
        Engine.Reset();
        Market.Reset();
        HeyzapAds.Reset();
        GooglePlayConnection.Reset();
        MobileNativeDialog.Reset();
        Umbrella.TapJoyWrapper.Manager.favorTapJoy = false;
        GameActions.sessionGames = 0;
        MenuController.shouldLoadBanner = false;
        MenuController.placedBlocks = 0;
        ColorManager.currentScheme = null;
        UnityEngine.Random.InitState(7);
        errors.Clear();
        output = new System.IO.StringWriter();
        Console.SetOut(output);
    }

    public static bool Printed(string line) => output.ToString().Contains(line);

    public static void Menu(Action prefs = null)
    {
        Reset();
        prefs?.Invoke();
        Host.Start();
    }

    /// <summary>
    /// The game scene in a mode, loaded from the menu as the game does, past the first game so no
    /// perfect-hit info is shown.
    /// </summary>
    public static void Game(ModeController.GameMode mode, bool rapid = false, Action prefs = null)
    {
        Reset();
        PlayerPrefs.SetInt("totalGames", 1);
        PlayerPrefs.SetInt("currentMode", (int)mode);
        PlayerPrefs.SetInt("isRapid", rapid ? 1 : 0);
        prefs?.Invoke();
        Host.Start();
        Engine.LoadScene(1);
        Host.Frames(1);
    }

    public static GameController Gc => GameController.Instance;
    public static Block Current => Block.currentBlock;

    /// <summary>
    /// Runs frames until the condition holds, at most max.
    /// </summary>
    public static void Until(Func<bool> condition, int max = 3000)
    {
        bool reached = condition();
        for (int i = 0; i < max && !reached; i++)
        {
            Host.Frames(1);
            reached = condition();
        }
        Assert.True(reached, "condition not reached");
    }

    /// <summary>
    /// Taps on the frame whose step brings the moving block next to the spot.
    /// </summary>
    public static void TapAt(Vector3 spot)
    {
        Block b = Current;
        Vector3 last = b.transform.position;
        Until(() =>
        {
            Vector3 p = b.transform.position, next = p + (p - last);
            last = p;
            return b == Current && Vector3.Distance(next, spot) < 0.06f;
        });
        Host.Tap();
    }

    public static void TapAtTurn(Quaternion turn)
    {
        Block b = Current;
        Until(() => b == Current && Quaternion.Angle(b.transform.rotation, turn) < 3f);
        Host.Tap();
    }

    /// <summary>
    /// Taps with the block far from the stack, so it falls.
    /// </summary>
    public static void Miss()
    {
        Block b = Current;
        if (b.movementType == Block.MovementType.ROTATE)
        {
            TapAtTurn(Gc.blocks[Gc.blocks.Count - 2].transform.rotation * Quaternion.Euler(0, 90, 0));
            return;
        }
        Until(() => b == Current && Mathf.Abs(b.transform.position.x) + Mathf.Abs(b.transform.position.z) > 6f);
        Host.Tap();
    }

    public static void NextBlock()
    {
        Block b = Current;
        Until(() => Current != b);
        Host.Frames(1);
    }

    /// <summary>
    /// Waits for the game scene to load again and its first block to spawn.
    /// </summary>
    public static void Reloaded(GameController old)
    {
        Until(() => Gc != old && !AutoFade.Fading);
        Host.Frames(1);
    }

    public static Vector3 Mid(Block b) => Vector3.Lerp(b.properties.startPosition, b.properties.targetPosition, 0.5f);

    public static void GameOver()
    {
        Miss();
        Until(() => Gc.phase == GameController.GamePhase.END);
    }

    public static string Text(string name) => GameObject.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;
}
