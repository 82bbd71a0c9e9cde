using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test starts the game from the Gameplay scene with its own empty save folder, as the program does.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new folder for each test: xUnit creates a new instance of the class for every test.
    /// </summary>
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Start(SaveFolder);
    }

    public void Dispose()
    {
        Engine.Reset();
        // Deleted recursively, with every save and copy in it.
        Directory.Delete(SaveFolder, true);
    }

    protected static void AssertNoExceptions()
    {
        // Any logged exception fails the test.
        Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
    }

    protected static bool Logged(string text)
    {
        return Host.Log.Any(line => line.Contains(text));
    }

    // A walk from the lift to the station and E; the robot takes the player, and its animation moves the camera.
    protected static void UseUpgradeStation()
    {
        Host.Hold(KeyCode.W);
        Host.Seconds(1f);
        Host.Release(KeyCode.W);
        Host.Press(KeyCode.E);
        Host.Seconds(1.5f);
        Host.Animation("UpgradeRobot", "ReparentPlayerCamera");
        Host.Seconds(1.5f);
    }

    // The icons all have one name: the Nth of them, as a person at the program clicks it.
    protected static void ClickUpgrade(UpgradeType type)
    {
        List<UpgradeUIIcon> icons = UnityEngine.Object.FindObjectsOfType<UpgradeUIIcon>().ToList();
        // Icons are numbered from 1, in the order FindObjectsOfType returns them. A type with no
        // icon gives "#0".
        Host.Click("UpgradeIcon(Clone)#" + (icons.FindIndex(icon => icon.GetDescription().UpgradeType == type) + 1));
    }
}
