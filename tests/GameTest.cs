using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test starts the game from the Gameplay scene with its own empty save folder, as the program does.
public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Start(SaveFolder);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(SaveFolder, true);
    }

    protected static void AssertNoExceptions()
    {
        Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
    }

    protected static bool Logged(string text)
    {
        return Host.Log.Any(line => line.Contains(text));
    }
}
