using System;
using System.IO;
using UnityEngine;

// Base of every test: a fresh engine and an empty PlayerPrefs store of the tests' own, before and after each test.
// The store is the test process's own, so that runs side by side (other checkouts) do not share it.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "surgery-game-tests-" + Environment.ProcessId);
        Host.Reset();
        UnityEngine.Random.seed = 1;   // the game's random picks (patients, jolts) repeat from run to run
    }

    public void Dispose()
    {
        // Reset again after each test, so the next test starts from a fresh engine and an empty
        // store whatever this one left.
        Host.Reset();
    }

    // What the player would see once the next frames have run.
    protected static void Frames(int count = 1)
    {
        // One Host.Step a frame; a count of zero or less runs none.
        for (int i = 0; i < count; i++)
        {
            Host.Step();
        }
    }
}
