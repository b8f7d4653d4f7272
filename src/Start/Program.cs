using System;
using UnityEngine;

namespace LanlevexFit.Start
{
    // The start: registers a builder for each scene, loads the scene named in the arguments and runs the engine.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            Engine.LoadScene(args.Length > 0 ? args[0] : Scenes.Main);
            Engine.Run(Console.In);
        }
    }
}
