/*
 * Connects Unity to a Java step sensor class through JNI: Init passes the current Unity activity
 * to that class's static Init, and CleanUp relies on the class reference that Init stored.
 */
using UnityEngine;

public class AndroidStepBinding : MonoBehaviour 
{
    private static AndroidJavaClass _binding;

	public static void Init()
    {
    	// The calling thread must be attached to the Java VM before any AndroidJavaClass is
    	// created from it.
    	AndroidJNI.AttachCurrentThread();
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        _binding = new AndroidJavaClass("com.lanlevex.mobile.atarifit.StepSensorManager");
        _binding.CallStatic("Init",activity);
    }

    public static void CleanUp()
    {
        _binding.CallStatic("CleanUp");
    }
}
