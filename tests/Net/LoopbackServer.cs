/*
 * Gives client tests one WebSocket peer. The constructor reserves a free loopback port, listens on
 * it and starts accepting the first connection as a WebSocket in the background. Receive and Send
 * block on that accepted socket, and Pump ticks a DbConnection until a condition holds.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using SpacetimeDB.ClientApi;
using SpacetimeDB.Types;

namespace FishOrDie.Tests.Net
{
    /// <summary>One WebSocket peer on a free loopback port; the test plays the server's part.</summary>
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new();
        readonly Task<WebSocket> socket;
        public readonly string Uri;

        public LoopbackServer()
        {
            // A TcpListener on port 0 gets a free port from the system; it is stopped at once so
            // the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Uri = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Uri);
            listener.Start();
            socket = Task.Run(async () => (await (await listener.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket);
        }

        public ClientMessage Receive()
        {
            var buffer = new byte[1 << 16];
            var receiving = socket.Result.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
            // Waits at most 5 s for one message, and only the bytes actually received are decoded.
            if (!receiving.Wait(5000)) throw new TimeoutException();
            return ClientMessage.Decode(buffer.AsSpan(0, receiving.Result.Count).ToArray());
        }

        public void Send(ServerMessage message) =>
            socket.Result.SendAsync(message.Encode(), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();

        /// <summary>Ticks the client until the condition holds.</summary>
        public static void Pump(DbConnection conn, Func<bool> until)
        {
            for (var start = DateTime.UtcNow; !until(); Thread.Sleep(5))
            {
                // Polls every 5 ms and gives up after 5 s.
                if (DateTime.UtcNow - start > TimeSpan.FromSeconds(5)) throw new TimeoutException();
                conn.FrameTick();
            }
        }

        public void Dispose() => listener.Close();
    }
}
