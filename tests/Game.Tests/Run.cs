using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host on a fresh engine, saving into the run's own folder. A restart drops the engine's objects and the game's static
/// state, as a new process would.
/// </summary>
public sealed class Run {
    public readonly string Folder;

    public Run() {
        Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
    }

    public void Start() {
        Engine.Reset();
        // Player keeps its instance in a static field that only a new process clears.
        typeof(Player).GetField("sMyself", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Folder);
        Program.Boot();
    }

    public void Frames(int iCount) {
        for (int i = 0; i < iCount; ++i) {
            Engine.Step();
        }
    }

    /// <summary>
    /// Writes one section of the save file before the run starts, as an earlier run would have.
    /// </summary>
    public void Saved(string iSection, string iJSON) {
        File.WriteAllText(Path.Combine(Folder, "GameData.json"), "{\"" + iSection + "\":" + iJSON + "}");
    }
}
