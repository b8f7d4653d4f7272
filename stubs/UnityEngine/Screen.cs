// Stand-in for the Unity engine: the screen (a 1080x1920 phone) and the device.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        static bool Landscape { get { return orientation == ScreenOrientation.LandscapeRight; } }
        public static int width { get { return Landscape ? 1920 : 1080; } }
        public static int height { get { return Landscape ? 1080 : 1920; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        // One id per phone: made on first use and kept in the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Engine.DataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    // There is no Java VM here: attaching a thread succeeds and does nothing.
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
