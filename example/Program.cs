// The start: plays the engine for one scene, as Unity would load it, and prints what happens.
// Usage: dotnet run --project example -- SceneName [seconds]   (MapPage, Level1 ... Level6; 20 s by default)
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        var scene = args.Length > 0 ? args[0] : "MapPage";
        var seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 20f;
        if (!Host.HasScene(scene))
        {
            Console.Error.WriteLine("Unknown scene: " + scene + ". Scenes: " + string.Join(", ", Host.SceneNames));
            return 1;
        }
        Debug.OnLog += line => Console.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s  " + line);
        Host.Start(scene);
        Host.Run(seconds);
        Console.WriteLine("scene now: " + Host.CurrentScene);
        return 0;
    }
}
