// Runs the quiz in the console: each typed line is one click of the scene (see README.md), after which
// the screen is printed.
using System;
using System.Diagnostics;

public static class Program
{
    public static void Main()
    {
        Scene scene = Scene.Load();
        Console.WriteLine(scene.Screen());
        Stopwatch clock = Stopwatch.StartNew();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Safely(() => scene.Frame(Elapsed(clock)));
            Safely(() => scene.Command(line));
            Safely(() => scene.Frame(Elapsed(clock)));
            Console.WriteLine(scene.Screen());
        }
        scene.gameManagerObject.SendMessage("OnApplicationQuit");
    }

    /// <summary>Seconds since the last frame.</summary>
    private static float Elapsed(Stopwatch clock)
    {
        float seconds = (float)clock.Elapsed.TotalSeconds;
        clock.Restart();
        return seconds;
    }

    /// <summary>As Unity does, an exception is logged and the game goes on.</summary>
    private static void Safely(Action step)
    {
        try
        {
            step();
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine((exception.InnerException ?? exception).Message);
        }
    }
}
