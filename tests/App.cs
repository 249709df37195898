// Test helper: the API stand-in hosted in-process and one app built by the host's own scene code,
// played through the host's console with simulated time.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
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

    static readonly HttpClient http = new HttpClient();

    // A route of the API stand-in called as another client calls it (data: JSON text or an object); returns the reply's data.
    public JsonNode Api(string method, string path, string token, object data = null)
    {
        return JsonNode.Parse(Send(method, path, token, data).Content.ReadAsStringAsync().Result)["data"];
    }

    // Logs in through the API stand-in; returns the session token.
    public string Login(string email, string password)
    {
        return Send("POST", "auth/login", null, new { email, password }).Headers.GetValues("Authorization").Single();
    }

    HttpResponseMessage Send(string method, string path, string token, object data)
    {
        HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Server.Url + "/api/" + path);
        if (token != null) request.Headers.TryAddWithoutValidation("Authorization", token);
        if (data != null) request.Content = new StringContent("{\"data\":" + (data as string ?? JsonSerializer.Serialize(data)) + "}");
        HttpResponseMessage response = http.Send(request);
        Assert.True(response.IsSuccessStatusCode, path + ": " + response.Content.ReadAsStringAsync().Result);
        return response;
    }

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
