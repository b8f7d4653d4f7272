using UnityEngine;

namespace LanlevexFit.Start
{
    // The health services' inspector values (the app named on Google Fit, the names the Health Graph and Walgreens clients log under).
    public static partial class Scenes
    {
        static partial void WireHealth()
        {
            var fit = Object.FindObjectOfType<GoogleFitAPI>();
            fit._appName = "LanlevexFit";
            fit._version = "1.0";
            Object.FindObjectOfType<HealthGraphAPI>().APIName = "HealthGraph";
            Object.FindObjectOfType<WalgreensAPI>().APIName = "Walgreens";
        }
    }
}
