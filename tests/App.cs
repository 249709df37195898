// Test helper: the API stand-in hosted in-process and one app built by the host's own scene code,
// played through the host's console with simulated time.
using System;
using System.IO;
using System.Reflection;
using ApiServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class App : IDisposable
{
    public readonly ApiServerApp Server;
    public HostConsole Console;
    public string Screen;
    readonly string data = Path.Combine(Path.GetTempPath(), "galravo-tests", Guid.NewGuid().ToString("N"));

    public App(ApiServerApp server = null)
    {
        Server = server ?? ApiServerApp.Start("http://127.0.0.1:0");
        RequestsManager.baseUrl = Server.Url + "/api/";
    }

    public Store Store { get { return Server.Store; } }

    // Starts (or restarts, keeping its saved data) the clinic or the owner app.
    public App Start(bool owner, string version = null)
    {
        EngineLoop.Reset();
        foreach (string field in new[] { "_authToken", "currentRequest" })
            typeof(RequestsManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        AppScene.Setup(owner);
        if (version != null) Application.version = version;
        Application.persistentDataPath = Path.Combine(data, owner ? "owner" : "clinic");
        Console = new HostConsole(AppScene.Build(owner), false);
        Console.Settle();
        Screen = Console.Screen();
        return this;
    }

    // Plays the user's commands; returns the last screen.
    public string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Screen = Console.Run(command);
            Assert.False(Screen.StartsWith("no ") || Screen.Contains(" is not clickable") || Screen.StartsWith("unknown"), command + ": " + Screen);
        }
        return Screen;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Server.Stop();
    }
}
