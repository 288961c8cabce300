// Stand-in for UnityEngine.Application and RuntimePlatform (Unity engine): level loading, quit, URLs, platform.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;

        // The level loads at the end of the frame.
        public static void LoadLevel(int index) { Engine.pendingLevelIndex = index; Engine.pendingLevelName = null; }
        public static void LoadLevel(string name) { Engine.pendingLevelName = name; Engine.pendingLevelIndex = -1; }
        public static void Quit() => Engine.Quit();
        public static void OpenURL(string url) => Engine.Write("OpenURL: " + url);
    }
}
