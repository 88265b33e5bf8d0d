// The start scene as host/ builds it, with its saves in a folder of the test's own.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameScene : IDisposable
{
    public readonly string dataPath;
    public readonly StringWriter output = new StringWriter();
    readonly PlayerInput input;

    public GameScene(string dataPath = null)
    {
        this.dataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", this.dataPath);
        Engine.Reset();
        // The same random map and rolls in every test, whatever ran before.
        UnityEngine.Random.InitState(1);
        Debug.output = line => output.WriteLine(line);
        StartScene.Build();
        input = new PlayerInput(output);
        PlayerInput.Frames(2);
    }

    // Input lines as the host takes them; each must be understood.
    public void Run(params string[] lines)
    {
        foreach (string line in lines) Assert.True(input.Run(line), line + "\n" + output);
    }

    public void Dispose()
    {
        Engine.Reset();
        Debug.output = Console.WriteLine;
    }
}
