using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in on a free port, and the engine pointed at it, as the start commands do.</summary>
public static class Stage
{
    public const int DrawSeconds = 30;
    public static readonly string Root = FindRoot();
    static Process server;
    static readonly object gate = new object();

    static string FindRoot()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(d.FullName, "stubs", "server"))) d = d.Parent;
        return d.FullName;
    }

    public static string Temp(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId, name);
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the server once for the run.</summary>
    public static void Start()
    {
        lock (gate)
        {
            if (server != null) return;
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var psi = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(Root, "stubs", "server"), RedirectStandardOutput = true };
            psi.Environment["PORT"] = port.ToString();
            psi.Environment["DRAW_SECONDS"] = DrawSeconds.ToString();
            server = Process.Start(psi);
            server.OutputDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (Exception) { } };
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1,localhost");
            Environment.SetEnvironmentVariable("GAME_SOCKET_URL", $"ws://127.0.0.1:{port}/socket.io/?EIO=4&transport=websocket");
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Temp("data"));
            Environment.SetEnvironmentVariable("GAME_PRINT_DIR", Temp("prints"));
            Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "test-device");
            for (int i = 0; i < 100; i++)
            {
                try { using var c = new TcpClient("127.0.0.1", port); return; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            throw new Exception("server stand-in did not start");
        }
    }

    /// <summary>Loads a scene as the player does, with the server running.</summary>
    public static void Load(string scene)
    {
        Start();
        SceneFiles.Load(scene);
        Runtime.Step();
    }

    public static bool Shows(string path, string text, float seconds = 10) => Driver.WaitFor(() => Driver.Text(path) == text, seconds);

    public static bool InScene(string scene, float seconds = 10) => Driver.WaitFor(() => SceneManager.GetActiveScene().name == scene, seconds);

    /// <summary>Logs in from the Login scene and waits for the Lobby.</summary>
    public static void LogIn(string userid, string password)
    {
        Dpoch.SocketIO.SocketIO.CloseAll();
        Load("Login");
        Driver.Type("LoginManager/userid", userid);
        Driver.Type("LoginManager/password", password);
        Driver.Click("LoginManager/btnLogin");
        Assert.True(InScene("Lobby"), "the lobby did not load");
        Runtime.Step();
    }

    /// <summary>Logs in and opens a game from its Lobby button.</summary>
    public static void OpenFromLobby(string userid, string button, string scene)
    {
        LogIn(userid, "pass1");
        PlayFromLobby(button, scene);
    }

    /// <summary>Clicks a game's button in the Lobby once its flags have arrived.</summary>
    public static void PlayFromLobby(string button, string scene)
    {
        var lm = Lobby.lm;
        Assert.True(Driver.WaitFor(() => new[] { lm.BullRaceInfo, lm.SoratGameInfo, lm.FruitGameInfo, lm.HorseRaceInfo, lm.FunTargetTimerInfo,
            lm.FunTargetInfo, lm.SpinToWinInfo, lm.RashiFalGameInfo }.Contains("yes")), "the game flags did not arrive");
        Driver.Click("Lobby/" + button);
        Assert.True(InScene(scene), scene + " did not load");
        Runtime.Step();
    }

    /// <summary>The seconds a "mm:ss" countdown text shows, or -1.</summary>
    public static int Seconds(string timerPath)
    {
        var parts = (Driver.Text(timerPath) ?? "").Split(':');
        return parts.Length == 2 && int.TryParse(parts[0], out int m) && int.TryParse(parts[1], out int s) ? m * 60 + s : -1;
    }

    /// <summary>Waits until the countdown shows at least the given seconds, past the draw's first seconds (a draw open for bets).</summary>
    public static void WaitOpen(string timerPath, int atLeast = 13)
    {
        Assert.True(Driver.WaitFor(() => Seconds(timerPath) >= atLeast && Seconds(timerPath) <= DrawSeconds - 3, DrawSeconds * 2 + 5), "betting did not open");
    }

    /// <summary>Asserts that a script's form holds each field once, as a form of one request's own fields does.</summary>
    public static void FieldsOnce(WWWForm form)
    {
        var keys = form.fields.Select(f => f.Key).ToArray();
        Assert.Equal(keys.Distinct().Count(), keys.Length);
    }

    /// <summary>An API address at a closed local port: a script pointed at it gets a failure at network level.</summary>
    public const string ClosedApi = "http://127.0.0.1:1/Api/";

    public static void SetPrint(bool on) => PlayerPrefs.SetString("print", on ? "yes" : "no");

    /// <summary>The tickets the printer stand-in wrote, oldest first.</summary>
    public static string[] Prints() =>
        Directory.GetFiles(Environment.GetEnvironmentVariable("GAME_PRINT_DIR")).OrderBy(f => File.GetLastWriteTimeUtc(f)).ThenBy(f => f).ToArray();

    /// <summary>Posts a form straight to the server stand-in, as another client would.</summary>
    public static string Post(string endpoint, params (string key, string value)[] fields)
    {
        var form = new System.Net.Http.FormUrlEncodedContent(fields.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.key, f.value)));
        using var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { Proxy = new System.Net.WebProxy(Environment.GetEnvironmentVariable("HTTP_PROXY")) });
        return http.PostAsync("http://starwin.example/Api/WebServiceModule/" + endpoint + "/", form).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Makes the server stand-in's connectivity page fail (or answer again), delayMs late.</summary>
    public static void Offline(bool on, int delayMs = 0)
    {
        using var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { UseProxy = false });
        http.PostAsync(Environment.GetEnvironmentVariable("HTTP_PROXY") + "/stand-in/offline?on=" + (on ? "1" : "0") + "&delay=" + delayMs, null).Result.EnsureSuccessStatusCode();
    }

    /// <summary>The user's balance on the server.</summary>
    public static int Point(string userid) => int.Parse((string)Newtonsoft.Json.Linq.JObject.Parse(Post("getUserByUserid", ("userid", userid)))["point"]);

    /// <summary>Types a barcode into a game's claim box and claims it; answers the popup's text, then clears it for the next claim.</summary>
    public static string Claim(string manager, string barcode, string popupText)
    {
        Driver.Type(manager + "claimBox/barcodeInput", barcode);
        Driver.Click(manager + "claimBox/btnClaim");
        Assert.True(Driver.WaitFor(() => Driver.Text(manager + popupText) != ""), "no claim answer");
        string text = Driver.Text(manager + popupText);
        Driver.Find(manager + popupText).GetComponent<TMPro.TMP_Text>().text = "";
        return text;
    }
}
