// The start: plays the part of the Unity player. It starts the server stand-in (unless GAME_SERVER is set), builds
// the scene, runs the frames and reads typed commands from standard input between frames (README lists them).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        StubServer server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
        {
            server = StubServer.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        }
        Console.WriteLine("[Host] server " + Environment.GetEnvironmentVariable("GAME_SERVER") + ", data " + Application.persistentDataPath);

        BlockingCollection<string> input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scene.Build();
        Engine.StartScene();
        Commands commands = new Commands();
        while (!Engine.QuitRequested)
        {
            Engine.Frame();
            Thread.Sleep(15);
            string line;
            while (commands.Ready && !Engine.QuitRequested && input.TryTake(out line)) commands.Run(line);
            if (commands.Ready && input.IsCompleted && input.Count == 0) break;
        }
        Engine.Quit();
        server?.Stop();
        return 0;
    }
}
