// Stand-in for the Unity engine: enums and small value types (keys, touches, platform, layers).
namespace UnityEngine
{
    /// <summary>
    /// Only Escape is defined here; Unity's KeyCode has many more keys, Escape also 27.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeRight = 4 }
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum DeviceType { Handheld = 1 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public struct LayerMask { public int value; }
}
