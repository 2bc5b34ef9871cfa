// Stand-in for Unity 4's Application: platform, paths, and level loading (LoadLevel at the end of the frame,
// LoadLevelAsync rising in progress over a few frames, then activated) through the host's scene list and placers.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13,
    }

    public sealed class Application
    {
        // The desktop the stand-in runs on (not a phone).
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        // The folder of the running program.
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string persistentDataPath { get { return Engine.persistentDataPath; } }

        public static string loadedLevelName { get { return Engine.loadedLevelName; } }
        public static bool isLoadingLevel { get { return Engine.pendingLoads.Count > 0; } }

        public static void LoadLevel(string name)
        {
            if (Engine.CanLoad(name)) Engine.pendingLoads.Add(new Engine.PendingLoad { name = name, frame = Time.frameCount });
        }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation();
            if (Engine.CanLoad(levelName)) Engine.pendingLoads.Add(new Engine.PendingLoad { name = levelName, op = op, frame = Time.frameCount });
            return op;
        }
        public static AsyncOperation LoadLevelAsync(int index)
        {
            string name = Engine.SceneName(index);
            return name != null ? LoadLevelAsync(name) : new AsyncOperation();
        }

        // Nothing closes; the host sees Host.QuitRequested.
        public static void Quit() { Engine.quitRequested = true; }
    }
}
