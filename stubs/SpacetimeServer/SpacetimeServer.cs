// Stand-in for the game's database server: a WebSocket endpoint on 127.0.0.1 (port 3400 unless told
// otherwise) speaking the client SDK replacement's ClientApi messages. Each database name holds its own
// module in memory; a token always brings back the same identity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using FishOrDie.Rules;
using SpacetimeDB;
using SpacetimeDB.ClientApi;

namespace FishOrDie.Server
{
    /// <summary>One open connection: who it is and the tables it subscribed to.</summary>
    sealed class Client
    {
        readonly Channel<byte[]> outgoing = Channel.CreateUnbounded<byte[]>();
        public Identity Identity;
        public readonly HashSet<string> Tables = new();

        public void Send(ServerMessage message) => outgoing.Writer.TryWrite(message.Encode());
        public void Close() => outgoing.Writer.TryComplete();
        public IAsyncEnumerable<byte[]> Outgoing => outgoing.Reader.ReadAllAsync();
    }

    /// <summary>The server: Start it in-process, or run the program (--port N).</summary>
    public sealed class SpacetimeServer : IDisposable
    {
        /// <summary>
        /// SpacetimeDB itself listens on port 3000 by default; this server uses 3400.
        /// </summary>
        public const int DefaultPort = 3400;

        readonly HttpListener listener = new();
        readonly Dictionary<string, Module> modules = new();
        readonly List<WebSocket> sockets = new();
        readonly Timer sweep;

        /// <summary>The address clients connect to, e.g. http://127.0.0.1:3400.</summary>
        public string Uri { get; }
        /// <summary>Connecting with this token makes a client the admin of every database.</summary>
        public string AdminToken { get; } = NewToken();

        SpacetimeServer(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Uri = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Uri + "/");
            listener.Start();
            sweep = new Timer(_ => { foreach (var m in Modules()) m.Sweep(); }, null, Limits.SweepIntervalMs, Limits.SweepIntervalMs);
            Task.Run(Accept);
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) until disposed.</summary>
        public static SpacetimeServer Start(int port = DefaultPort) => new SpacetimeServer(port);

        public static void Main(string[] args)
        {
            int port = DefaultPort;
            for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--port") port = int.Parse(args[i + 1]);
            using var server = Start(port);
            Console.WriteLine($"Game database server stand-in listening on {server.Uri}");
            Console.WriteLine($"Admin token: {server.AdminToken}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
        }

        /// <summary>
        /// Tokens here are random hex strings, and an identity is their SHA-256 hash. SpacetimeDB
        /// instead issues signed JWTs and derives the identity from their issuer and subject
        /// claims.
        /// </summary>
        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

        /// <summary>The identity a token stands for: the same token, the same identity.</summary>
        static Identity IdentityOf(string token) => new Identity(SHA256.HashData(Encoding.UTF8.GetBytes(token)));

        Module ModuleFor(string database)
        {
            lock (modules)
            {
                // A database name not seen before gets a fresh, empty module here. SpacetimeDB
                // refuses a connection to a database that was never published.
                if (!modules.TryGetValue(database, out var module)) modules[database] = module = new Module(IdentityOf(AdminToken));
                return module;
            }
        }

        Module[] Modules()
        {
            lock (modules) return new List<Module>(modules.Values).ToArray();
        }

        async Task Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        async Task Serve(HttpListenerContext context)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            lock (sockets) sockets.Add(socket);
            var client = new Client();
            var sending = Task.Run(async () =>
            {
                try
                {
                    await foreach (var bytes in client.Outgoing)
                        await socket.SendAsync(bytes, WebSocketMessageType.Binary, true, CancellationToken.None);
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
                catch (Exception)
                {
                    // The receive loop sees the drop.
                }
            });
            Module module = null;
            try
            {
                for (var message = await Receive(socket); message != null; message = await Receive(socket))
                {
                    switch (message)
                    {
                        case ClientMessage.Hello m when module == null:
                            string token = string.IsNullOrEmpty(m.Token) ? NewToken() : m.Token;
                            client.Identity = IdentityOf(token);
                            var id = RandomNumberGenerator.GetBytes(16);
                            client.Send(new ServerMessage.IdentityToken(client.Identity, token,
                                new ConnectionId(new U128(BitConverter.ToUInt64(id, 0), BitConverter.ToUInt64(id, 8)))));
                            module = ModuleFor(m.Database);
                            module.Connected(client);
                            break;
                        case ClientMessage.Subscribe m when module != null:
                            module.Subscribe(client, m);
                            break;
                        case ClientMessage.CallReducer m when module != null:
                            module.Call(client, m);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // A dropped or garbled connection ends like a closed one.
            }
            module?.Disconnected(client);
            client.Close();
            await sending;
            lock (sockets) sockets.Remove(socket);
            socket.Dispose();
        }

        /// <summary>The next whole message, or null once the client has closed.</summary>
        static async Task<ClientMessage> Receive(WebSocket socket)
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            while (true)
            {
                var part = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (part.MessageType == WebSocketMessageType.Close) return null;
                message.Write(buffer, 0, part.Count);
                if (part.EndOfMessage) return ClientMessage.Decode(message.ToArray());
            }
        }

        public void Dispose()
        {
            sweep.Dispose();
            listener.Close();
            lock (sockets) foreach (var s in sockets) s.Abort();
        }
    }
}
