using System;
using System.IO;
using System.Linq;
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
        // The Facebook session ends with the process.
        FB.Reset();
        // What only a new process clears: Player's instance and the handlers that the last run's
        // objects left on static events.
        typeof(Player).GetField("sMyself", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (Type aType in typeof(Player).Assembly.GetTypes().Concat(typeof(Everyplay).Assembly.GetTypes())) {
            foreach (FieldInfo aField in aType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)) {
                if (!aType.ContainsGenericParameters && !aField.IsInitOnly && typeof(Delegate).IsAssignableFrom(aField.FieldType)) {
                    aField.SetValue(null, null);
                }
            }
        }
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Folder);
        Program.Boot();
    }

    /// <summary>
    /// Starts and lets the title come up.
    /// </summary>
    public void StartTitle() {
        Start();
        Program.Wait(4.0f);
    }

    public void Frames(int iCount) {
        for (int i = 0; i < iCount; ++i) {
            Engine.Step();
        }
    }

    /// <summary>
    /// Writes sections of the save file before the run starts, as an earlier run would have: a
    /// section's name, then its JSON, for each.
    /// </summary>
    public void Saved(params string[] iSectionsAndJSON) {
        string[] aSections = new string[iSectionsAndJSON.Length / 2];
        for (int i = 0; i < aSections.Length; ++i) {
            aSections[i] = "\"" + iSectionsAndJSON[2 * i] + "\":" + iSectionsAndJSON[2 * i + 1];
        }
        File.WriteAllText(Path.Combine(Folder, "GameData.json"), "{" + string.Join(",", aSections) + "}");
    }
}
