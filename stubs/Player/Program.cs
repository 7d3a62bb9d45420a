// Stand-in for the Unity player: loads the first scene, runs frames about 30 a second, and takes typed commands between frames.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

class Program
{
    static int Main(string[] args)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(LoginManager).TypeHandle);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        SceneFiles.Load(args.Length > 0 ? args[0] : "Login");
        DateTime waitUntil = DateTime.MinValue;
        while (!Runtime.QuitRequested)
        {
            var start = DateTime.UtcNow;
            Runtime.Step();
            if (start >= waitUntil)
            {
                if (lines.TryTake(out var line)) waitUntil = Run(line.Trim(), start);
                else if (lines.IsCompleted) break;
            }
            // This stub pads each frame to about 33 ms by sleeping, so frames run near 30 a
            // second; a Unity player paces frames by its target frame rate and vsync settings
            // instead.
            int left = 33 - (int)(DateTime.UtcNow - start).TotalMilliseconds;
            if (left > 0) Thread.Sleep(left);
        }
        return 0;
    }

    /// <summary>Runs one command; answers when the next one may run.</summary>
    static DateTime Run(string line, DateTime now)
    {
        if (line == "" || line.StartsWith("#")) return now;
        Console.WriteLine("> " + line);
        var parts = line.Split(' ', 3);
        string arg = parts.Length > 1 ? parts[1] : null;
        try
        {
            switch (parts[0])
            {
                case "click": Driver.Click(arg); break;
                case "right": Driver.Click(arg, true); break;
                case "type": Driver.Type(arg, parts.Length > 2 ? parts[2] : ""); break;
                case "key": Input.Press(Enum.Parse<KeyCode>(arg, true)); break;
                case "wait": return now.AddSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                case "show": Console.Write(Driver.Show(arg)); break;
                case "focus": Runtime.Broadcast("OnApplicationFocus", arg == "in"); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("commands: click PATH, right PATH, type PATH TEXT, key NAME, wait SECONDS, show [PATH], focus in|out, quit"); break;
            }
        }
        catch (Exception e) { Console.WriteLine("[player] " + e.Message); }
        return now;
    }
}
