using System;
using System.IO;
using UnityEngine;
using Xunit;

// For the tests that call the game's code in this process: a fresh engine scene holding just the objects a rule
// needs, with GAME_DATA in a new folder. These tests share the engine, so they run one at a time.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

public static class Stage
{
    public static void Fresh()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")));
    }

    // The host's whole scene in this process, without the server stand-in, so the settings fail as with no connection.
    public static void Start()
    {
        Fresh();
        Scene.Build();
        Engine.StartScene();
        Engine.Frame();
    }

    public static Case LoadCase(string shortName, KnifeType knives = KnifeType.NO_KNIVES, bool souvenir = false)
    {
        if (GameObject.Find("GameManager") == null) new GameObject("GameManager", typeof(CaseManager));
        Case c = new Case(shortName, shortName, null, null, Scene.Data("Cases/" + shortName + ".json"), 2f, knives, souvenir, false);
        c.createList();
        return c;
    }
}
