// The start: does Unity's part. Registers the scene builders, loads the start scene (or the scene
// given), then runs the commands read from standard input, one a line.
using System;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string variant = args.Length > 0 ? args[0].ToUpperInvariant() : "C6";
        if (variant != "C6" && variant != "C3")
        {
            Console.Error.WriteLine("usage: Host C6|C3 [scene]");
            return 2;
        }
        Scenes.Register(variant == "C6");
        SceneManager.LoadScene(args.Length > 1 ? int.Parse(args[1]) : 1);
        UnityEngine.Player.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.Write(Commands.Run(line));
        }
        return 0;
    }
}
