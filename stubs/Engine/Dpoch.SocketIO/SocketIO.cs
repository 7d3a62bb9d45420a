// Stand-in for the Dpoch.SocketIO Unity package, handing on to the NuGet package SocketIOClient.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient.Common;
using SocketIOClient.Protocol.WebSocket;
using Client = SocketIOClient.SocketIO;
using ClientOptions = SocketIOClient.SocketIOOptions;

namespace Dpoch.SocketIO
{
    /// <summary>
    /// A socket.io connection. Every callback (OnOpen, OnClose, OnError, OnConnectFailed and the
    /// handlers given to On) runs in the next frame of the frame loop, never on the socket's thread.
    /// </summary>
    public class SocketIO
    {
        public event Action OnOpen;
        public event Action OnConnectFailed;
        public event Action OnClose;
        public event Action<SocketIOException> OnError;

        readonly Client client;
        readonly object gate = new object();
        // Only touched on the frame loop's thread (On, and the posted dispatch).
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        // Emits made while the connection is not open, sent in order once it opens.
        readonly List<(string ev, object[] args)> pending = new List<(string, object[])>();
        Task sendChain = Task.CompletedTask;
        bool open;
        bool connecting;

        /// <param name="url">A ws:// or wss:// address such as "ws://host:3001/socket.io/?EIO=4&amp;transport=websocket".</param>
        /// <param name="connectTimeout">Milliseconds one connection attempt may take (0 or less keeps the library's default).</param>
        /// <param name="unused">Kept for the original signature; the library's own ping handling is used.</param>
        public SocketIO(string url, int connectTimeout = 30000, int unused = 0)
        {
            lock (made) made.Add(this);
            var source = new Uri(url);
            bool secure = source.Scheme == "wss" || source.Scheme == "https";
            var baseUri = new UriBuilder(secure ? "https" : "http", source.Host, source.Port).Uri;

            var options = new ClientOptions
            {
                Transport = TransportProtocol.WebSocket,
                AutoUpgrade = false,
            };
            string path = source.AbsolutePath.TrimEnd('/');
            if (path.Length > 0) options.Path = path;
            if (connectTimeout > 0) options.ConnectionTimeout = TimeSpan.FromMilliseconds(connectTimeout);

            // The query carries the engine version and transport, which the options hold; anything
            // else is handed on as query values.
            NameValueCollection extra = null;
            foreach (var part in source.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
                if (key == "EIO") options.EIO = value == "3" ? EngineIO.V3 : EngineIO.V4;
                else if (key != "transport" && key != "t" && key != "sid")
                {
                    extra ??= new NameValueCollection();
                    extra[key] = value;
                }
            }
            if (extra != null) options.Query = extra;

            // The socket talks straight to the server, whatever HTTP_PROXY says.
            client = new Client(baseUri, options, services =>
            {
                services.AddSingleton(new WebSocketOptions { Proxy = new NoProxy() });
                services.AddSingleton(_ => new HttpClient(new HttpClientHandler { UseProxy = false }));
            });

            client.OnConnected += (s, e) =>
            {
                lock (gate)
                {
                    open = true;
                    foreach (var (ev, args) in pending) Send(ev, args);
                    pending.Clear();
                }
                Post(() => OnOpen?.Invoke());
            };
            client.OnDisconnected += (s, reason) =>
            {
                lock (gate) open = false;
                Post(() => OnClose?.Invoke());
            };
            client.OnError += (s, message) =>
            {
                var err = new SocketIOException(message);
                Post(() => OnError?.Invoke(err));
            };
            client.OnAny((name, ctx) =>
            {
                var ev = new SocketIOEvent(name, ToArgs(name, ctx.RawText));
                UnityEngine.Runtime.Post(() => Dispatch(ev));
                return Task.CompletedTask;
            });
        }

        /// <summary>Adds a handler for a server event; it gets the event's arguments as a JSON array.</summary>
        public void On(string ev, Action<SocketIOEvent> handler)
        {
            if (!handlers.TryGetValue(ev, out var list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(handler);
        }

        static readonly List<SocketIO> made = new List<SocketIO>();

        /// <summary>Closes every socket made so far and drops its handlers, as a new start of the player would (the tests' runs).</summary>
        public static void CloseAll()
        {
            SocketIO[] list;
            lock (made) { list = made.ToArray(); made.Clear(); }
            foreach (var s in list)
            {
                s.handlers.Clear();
                _ = s.client.DisconnectAsync();
            }
        }

        /// <summary>Starts connecting in the background and returns at once.</summary>
        public void Connect()
        {
            lock (gate)
            {
                if (open || connecting) return;
                connecting = true;
            }
            Task.Run(async () =>
            {
                try
                {
                    await client.ConnectAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    Post(() => OnConnectFailed?.Invoke());
                }
                finally
                {
                    lock (gate) connecting = false;
                }
            });
        }

        /// <summary>Sends an event with one JSON argument; before the connection opens it waits in a queue.</summary>
        public void Emit(string ev, object data)
        {
            object[] args = data == null ? Array.Empty<object>() : new object[] { ToElement(data) };
            lock (gate)
            {
                if (open) Send(ev, args);
                else pending.Add((ev, args));
            }
        }

        // Called under gate: sends follow one another in the order they were made.
        void Send(string ev, object[] args)
        {
            var previous = sendChain;
            sendChain = SendAfter(previous, ev, args);
        }

        async Task SendAfter(Task previous, string ev, object[] args)
        {
            await previous.ConfigureAwait(false);
            try
            {
                await client.EmitAsync(ev, args).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var err = new SocketIOException("Emit of '" + ev + "' failed: " + e.Message, e);
                Post(() => OnError?.Invoke(err));
            }
        }

        void Dispatch(SocketIOEvent ev)
        {
            if (!handlers.TryGetValue(ev.Name, out var list)) return;
            foreach (var h in list.ToArray()) h(ev);
        }

        static void Post(Action a) => UnityEngine.Runtime.Post(a);

        // The library serializes with System.Text.Json, so a Newtonsoft value becomes a JsonElement
        // holding the same JSON text.
        static object ToElement(object data)
        {
            string json = data is JToken token ? token.ToString(Formatting.None) : JsonConvert.SerializeObject(data);
            using (var doc = System.Text.Json.JsonDocument.Parse(json))
                return doc.RootElement.Clone();
        }

        // RawText is the whole packet array, event name first; the arguments are the rest.
        static JArray ToArgs(string name, string raw)
        {
            JArray all;
            try { all = JArray.Parse(raw); }
            catch (Exception) { return new JArray(); }
            if (all.Count > 0 && all[0].Type == JTokenType.String && (string)all[0] == name) all.RemoveAt(0);
            return all;
        }

        sealed class NoProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => destination;
            public bool IsBypassed(Uri host) => true;
        }
    }

    /// <summary>An event received from the server.</summary>
    public class SocketIOEvent
    {
        public SocketIOEvent(string name, JArray data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        /// <summary>The event's arguments.</summary>
        public JArray Data { get; }

        public override string ToString() => Name + " " + Data.ToString(Formatting.None);
    }

    public class SocketIOException : Exception
    {
        public SocketIOException(string message) : base(message) { }
        public SocketIOException(string message, Exception inner) : base(message, inner) { }
    }
}
