// The host's part: registers the scenes and prefabs, loads MainMenu and plays typed commands from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "--help")
            {
                Console.WriteLine("Reads commands from standard input, one a line:\n" + Commands.Help);
                return 0;
            }
            Scenes.Register();
            SceneManager.LoadScene(args.Length > 0 ? args[0] : "MainMenu");
            EngineHost.Frame();
            Commands.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
