using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as example/ does, in a fresh data folder, and drives it with its own commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory("game").FullName;

    protected GameTest()
    {
        Application.dataPath = dataPath;
        Program.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
    }

    protected static void Host() => Run("call NetworkManager SteamLobby.HostLobby", "frames 2");

    // From the lobby straight to the world, which is made on Game's first frame.
    protected static void EnterGame() => Run("call NetworkManager CustomNetworkManager.ServerChangeScene Game", "frames 1");

    protected static GameObject Get(string path) => Program.Find(path)[0];
    protected static T Get<T>(string path) => Get(path).GetComponent<T>();

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dataPath, true);
    }
}
