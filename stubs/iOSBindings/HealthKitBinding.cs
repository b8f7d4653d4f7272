// Stand-in for the iOS HealthKit native binding (dranevel.iOS.HealthKit): a small local health store
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dranevel.iOS.HealthKit
{
    public enum BiologicalSex { NotSet, Female, Male, Other }

    public static class HealthKitBinding
    {
        // The phone's Health data, keyed "Age", "Height", "Weight", "BiologicalSex"; tests may fill it.
        public static readonly Dictionary<string, string> Samples = new Dictionary<string, string>();
        public static readonly List<string> Runs = new List<string>();

        public static void Init() { Engine.Post(HealthKitManager.Initialized); }
        public static void GetAge() { Answer("Age", HealthKitManager.ReceivedAge); }
        public static void GetHeight() { Answer("Height", HealthKitManager.ReceivedHeight); }
        public static void GetWeight() { Answer("Weight", HealthKitManager.ReceivedWeight); }
        public static void GetBiologicalSex() { Answer("BiologicalSex", HealthKitManager.ReceivedBioSex); }
        public static void PostRun(string json) { Runs.Add(json); }

        // Like HealthKit, a quantity with no sample gives no answer.
        private static void Answer(string key, Action<string> raise)
        {
            string value;
            if (Samples.TryGetValue(key, out value))
                Engine.Post(() => raise(value));
        }
    }

    public static class HealthKitManager
    {
        public static event Action initialized;
        public static event Action<string> receivedAge, receivedHeight, receivedWeight, receivedBioSex;

        internal static void Initialized() { if (initialized != null) initialized(); }
        internal static void ReceivedAge(string v) { if (receivedAge != null) receivedAge(v); }
        internal static void ReceivedHeight(string v) { if (receivedHeight != null) receivedHeight(v); }
        internal static void ReceivedWeight(string v) { if (receivedWeight != null) receivedWeight(v); }
        internal static void ReceivedBioSex(string v) { if (receivedBioSex != null) receivedBioSex(v); }
    }
}
