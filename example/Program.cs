using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game as the engine would: registers the scenes, loads scene 0, then runs the
    /// commands typed on standard input (the README lists them) until the input ends, then quits.
    /// The saved game goes to the file named by GAME_PREFS (default: playerprefs.txt here);
    /// GAME_LOG=1 shows the game's own log on standard error.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.Quiet = Environment.GetEnvironmentVariable("GAME_LOG") != "1";
            Host.PlayerPrefsPath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.txt";
            Scenes.Register();
            Host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
                Commands.Execute(line, Console.Out);
            // The end of input quits as Unity does: PlayerPrefs are saved and the scene is
            // destroyed (GameManager.OnDestroy saves the run's coins).
            PlayerPrefs.Save();
            Host.Shutdown();
            return 0;
        }
    }
}
