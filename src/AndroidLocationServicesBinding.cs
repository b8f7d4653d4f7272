/*
 * Forwards location tracking lifecycle calls from Unity to a static Java class through JNI. Init
 * must run first, because Pause, Resume, StopTracking and CleanUp do nothing while the cached
 * class handle is null, and CleanUp clears it again.
 */
using UnityEngine;

public class AndroidLocationServicesBinding : MonoBehaviour
{
    static AndroidJavaClass _binding = null;
    
    public static void Init()
    {
        // The calling thread must be attached to the Java VM before any JNI call made from it.
        AndroidJNI.AttachCurrentThread();
        var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        
        // The class handle is looked up once and reused, but a repeated Init still sends Init with
        // the current activity.
        if (_binding == null)
        {
            _binding = new AndroidJavaClass("com.lanlevex.mobile.atarifit.LocationServicesManager");
        }

        _binding.CallStatic("Init", activity);
    }

    public static void Pause()
    {
        if(_binding != null)
        {
            _binding.CallStatic("Pause");
        }
    }

    public static void Resume()
    {
        if (_binding != null)
        {
            _binding.CallStatic("Resume");
        }
    }

    public static void StopTracking()
    {
        if (_binding != null)
        {
            _binding.CallStatic("Stop");
        }
    }

    public static void CleanUp()
    {
        if (_binding != null)
        {
            _binding.CallStatic("CleanUp");
            // Later calls become no-ops until Init runs again.
            _binding = null;
        }
    }

    public void InitFromSaveState()
    {
        Init();
    }
}
