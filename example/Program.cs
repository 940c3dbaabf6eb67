/*
 * The start: does Unity's part for the shipped Steam build. It loads the title scene and runs the
 * engine stand-in's frames in real time until the game quits, printing the log. The Steam
 * stand-in refuses every licence, so SteamPlatform's entitlement check quits the game about a
 * second in.
 */
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Engine.Echo = true;
        Engine.Reset("Title");
        TitleScene.Build();
        Console.WriteLine("Title scene loaded (Steam build).");
        Engine.RunUntilQuit(60f, true);
        Console.WriteLine(Application.hasQuit ? "The game quit." : "The game did not quit within a minute.");
        return Engine.Errors.GetEnumerator().MoveNext() ? 1 : 0;
    }
}
