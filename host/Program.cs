// The start: `host clinic` or `host owner` sets the engine stand-in up for that app, builds its
// scene and runs it in real time on the commands typed (see README).
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1 || (args[0] != "clinic" && args[0] != "owner"))
        {
            Console.Error.WriteLine("usage: host clinic|owner");
            return 2;
        }
        bool owner = args[0] == "owner";
        AppScene.Setup(owner);
        HostConsole console = new HostConsole(AppScene.Build(owner), true);
        console.Settle();
        Console.Write(console.Screen() + "> ");
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            Console.Write(console.Run(line) + (Application.QuitRequested ? "" : "\n> "));
        return 0;
    }
}
