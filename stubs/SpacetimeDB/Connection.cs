// Stand-in for the database client SDK's connection: one WebSocket to the server (ClientApi
// messages), subscriptions, reducer calls and their results, identity and token. A background loop
// receives; everything it receives is handled on the thread that calls FrameTick.
// FOD_SERVER_OVERRIDE (e.g. ws://127.0.0.1:3400), when set, replaces every server URI.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;
using SpacetimeDB.Internal;

namespace SpacetimeDB
{
    public interface IDbConnection
    {
        void InternalCallReducer<T>(T args) where T : IReducerArgs, IStructuralReadWrite;
        void InternalSubscribe(string[] querySqls, Action<ISubscriptionEventContext> applied, Action<IErrorContext, Exception> error);
    }

    public interface IEventContext { }
    public interface IReducerEventContext { }
    public interface ISubscriptionEventContext { }
    public interface IProcedureEventContext { }
    public interface IRemoteDbContext { }
    public interface IErrorContext
    {
        Exception Event { get; }
    }
    public interface IDbContext<TTables, TReducers, TSubscriptionBuilder, TProcedures> { }

    /// <summary>How a reducer call ended.</summary>
    public abstract record Status
    {
        private Status() { }

        /// <summary>
        /// The SDK's Status also has an out-of-energy case, which this stub lacks, so code matching
        /// on it here only ever sees Committed or Failed.
        /// </summary>
        public sealed record Committed : Status;
        public sealed record Failed(string Reason) : Status;
    }

    /// <summary>A reducer call this client made, and its outcome.</summary>
    public sealed record ReducerEvent<TReducer>(Status Status, TReducer Reducer);

    /// <summary>What caused a row change.</summary>
    public abstract record Event<TReducer>
    {
        private Event() { }

        /// <summary>
        /// The SDK's Event has further cases, such as unsubscribe, subscription errors, disconnects
        /// and unknown transactions; this stub raises only these three.
        /// </summary>
        public sealed record Reducer(ReducerEvent<TReducer> ReducerEvent) : Event<TReducer>;
        public sealed record SubscribeApplied : Event<TReducer>;
        /// <summary>Another client's call.</summary>
        public sealed record Transaction : Event<TReducer>;
    }

    public sealed class ProcedureEvent { }

    /// <summary>Base of the generated reducer and procedure sets.</summary>
    public abstract class RemoteBase
    {
        protected readonly IDbConnection conn;

        protected RemoteBase(IDbConnection conn)
        {
            this.conn = conn;
        }
    }

    /// <summary>A set of queries sent to the server; OnApplied when the initial rows are in the cache.</summary>
    public abstract class SubscriptionHandleBase<TSubscriptionEventContext, TErrorContext>
        where TSubscriptionEventContext : ISubscriptionEventContext
        where TErrorContext : IErrorContext
    {
        /// <summary>
        /// The SDK's subscription handle also tracks its own state and can unsubscribe; this one
        /// only sends the queries and routes the two callbacks, keeping nothing.
        /// </summary>
        protected SubscriptionHandleBase(IDbConnection conn, Action<TSubscriptionEventContext> onApplied,
            Action<TErrorContext, Exception> onError, string[] querySqls)
        {
            conn.InternalSubscribe(querySqls,
                ctx => onApplied?.Invoke((TSubscriptionEventContext)ctx),
                (ctx, e) => onError?.Invoke((TErrorContext)ctx, e));
        }
    }

    /// <summary>Settings for a connection; Build starts connecting.</summary>
    public sealed class DbConnectionBuilder<TConnection>
    {
        readonly Func<DbConnectionBuilder<TConnection>, TConnection> build;
        internal string uri, database, token;
        internal Action<TConnection, Identity, string> onConnect;
        internal Action<Exception> onConnectError;
        internal Action<TConnection, Exception> onDisconnect;

        internal DbConnectionBuilder(Func<DbConnectionBuilder<TConnection>, TConnection> build)
        {
            this.build = build;
        }

        public DbConnectionBuilder<TConnection> WithUri(string uri) { this.uri = uri; return this; }
        public DbConnectionBuilder<TConnection> WithDatabaseName(string database) { this.database = database; return this; }
        /// <summary>A token from an earlier OnConnect brings back that identity; null or "" gets a new one.</summary>
        public DbConnectionBuilder<TConnection> WithToken(string token) { this.token = token; return this; }
        /// <summary>Once the server has said who this client is: the identity and its token.</summary>
        public DbConnectionBuilder<TConnection> OnConnect(Action<TConnection, Identity, string> callback) { onConnect += callback; return this; }
        /// <summary>When the server can't be reached.</summary>
        public DbConnectionBuilder<TConnection> OnConnectError(Action<Exception> callback) { onConnectError += callback; return this; }
        /// <summary>When an open connection ends; the exception is null after Disconnect().</summary>
        public DbConnectionBuilder<TConnection> OnDisconnect(Action<TConnection, Exception> callback) { onDisconnect += callback; return this; }

        public TConnection Build() => build(this);
    }

    public abstract class DbConnectionBase<TConnection, TTables, TReducer> : IDbConnection
        where TConnection : DbConnectionBase<TConnection, TTables, TReducer>, new()
        where TTables : RemoteTablesBase
    {
        readonly ConcurrentQueue<Action> received = new();
        readonly Channel<byte[]> outgoing = Channel.CreateUnbounded<byte[]>();
        readonly Dictionary<uint, object> pendingCalls = new();
        readonly Dictionary<uint, (Action<ISubscriptionEventContext> applied, Action<IErrorContext, Exception> error)> subscriptions = new();
        readonly ClientWebSocket socket = new();
        uint nextRequestId;

        public abstract TTables Db { get; }
        public bool IsActive { get; private set; }
        public Identity? Identity { get; private set; }
        public ConnectionId ConnectionId { get; private set; }

        public static DbConnectionBuilder<TConnection> Builder() => new(builder =>
        {
            var conn = new TConnection();
            conn.Connect(builder);
            return conn;
        });

        protected abstract IEventContext ToEventContext(Event<TReducer> Event);
        protected abstract IReducerEventContext ToReducerEventContext(ReducerEvent<TReducer> reducerEvent);
        protected abstract ISubscriptionEventContext MakeSubscriptionEventContext();
        protected abstract IErrorContext ToErrorContext(Exception exception);
        protected abstract IProcedureEventContext ToProcedureEventContext(ProcedureEvent procedureEvent);
        /// <summary>Hands a call's result to its reducer's callbacks; false when nothing took it.</summary>
        protected abstract bool Dispatch(IReducerEventContext context, TReducer reducer);

        /// <summary>Handles everything received since the last tick, on the calling thread.</summary>
        public void FrameTick()
        {
            while (received.TryDequeue(out var handle)) handle();
        }

        /// <summary>Closes the connection; OnDisconnect follows on a later FrameTick.</summary>
        public void Disconnect()
        {
            IsActive = false;
            outgoing.Writer.TryComplete();
        }

        /// <summary>Maps the server URI to the WebSocket to open, honouring FOD_SERVER_OVERRIDE.</summary>
        static Uri SocketUri(string uri)
        {
            // This variable belongs only to this stub; the SDK reads no environment setting and
            // connects to the URI the builder was given.
            var overridden = Environment.GetEnvironmentVariable("FOD_SERVER_OVERRIDE");
            var socketUri = new UriBuilder(string.IsNullOrEmpty(overridden) ? uri : overridden);
            if (socketUri.Scheme == "http") socketUri.Scheme = "ws";
            else if (socketUri.Scheme == "https") socketUri.Scheme = "wss";
            return socketUri.Uri;
        }

        void Connect(DbConnectionBuilder<TConnection> builder)
        {
            var conn = (TConnection)this;
            Task.Run(async () =>
            {
                try
                {
                    await socket.ConnectAsync(SocketUri(builder.uri), CancellationToken.None);
                }
                catch (Exception e)
                {
                    received.Enqueue(() => builder.onConnectError?.Invoke(e));
                    return;
                }
                // The SDK passes the database and token in the connection request itself rather
                // than as a first message; here both go in Hello, with null sent as an empty
                // string.
                var sending = Send(new ClientMessage.Hello(builder.database ?? "", builder.token ?? "").Encode());
                Exception error = null;
                try
                {
                    await Receive(builder, conn);
                }
                catch (Exception e)
                {
                    error = e;
                }
                outgoing.Writer.TryComplete();
                await sending;
                received.Enqueue(() =>
                {
                    IsActive = false;
                    builder.onDisconnect?.Invoke(conn, error);
                });
            });
        }

        async Task Send(byte[] hello)
        {
            try
            {
                await socket.SendAsync(hello, WebSocketMessageType.Binary, true, CancellationToken.None);
                await foreach (var message in outgoing.Reader.ReadAllAsync())
                {
                    await socket.SendAsync(message, WebSocketMessageType.Binary, true, CancellationToken.None);
                }
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception)
            {
                // The receive loop reports the drop.
            }
        }

        async Task Receive(DbConnectionBuilder<TConnection> builder, TConnection conn)
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            while (true)
            {
                var part = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (part.MessageType == WebSocketMessageType.Close) return;
                message.Write(buffer, 0, part.Count);
                if (!part.EndOfMessage) continue;
                var decoded = ServerMessage.Decode(message.ToArray());
                message.SetLength(0);
                received.Enqueue(() => Handle(decoded, builder, conn));
            }
        }

        void Handle(ServerMessage message, DbConnectionBuilder<TConnection> builder, TConnection conn)
        {
            switch (message)
            {
                case ServerMessage.IdentityToken m:
                    Identity = m.Identity;
                    ConnectionId = m.ConnectionId;
                    IsActive = true;
                    builder.onConnect?.Invoke(conn, m.Identity, m.Token);
                    break;
                case ServerMessage.SubscribeApplied m:
                    Db.Apply(m.Tables, ToEventContext(new Event<TReducer>.SubscribeApplied()));
                    if (subscriptions.TryGetValue(m.QueryId, out var applied)) applied.applied(MakeSubscriptionEventContext());
                    break;
                case ServerMessage.SubscriptionError m:
                    if (subscriptions.Remove(m.QueryId, out var failed))
                    {
                        var e = new Exception(m.Error);
                        failed.error(ToErrorContext(e), e);
                    }
                    break;
                case ServerMessage.TransactionUpdate m:
                    Db.Apply(m.Tables, ToEventContext(new Event<TReducer>.Transaction()));
                    break;
                case ServerMessage.ReducerResult m:
                    if (!pendingCalls.Remove(m.RequestId, out var args)) break;
                    var reducerEvent = new ReducerEvent<TReducer>(m.Status, (TReducer)args);
                    Db.Apply(m.Tables, ToEventContext(new Event<TReducer>.Reducer(reducerEvent)));
                    Dispatch(ToReducerEventContext(reducerEvent), reducerEvent.Reducer);
                    break;
            }
        }

        void IDbConnection.InternalCallReducer<T>(T args)
        {
            pendingCalls[++nextRequestId] = args;
            outgoing.Writer.TryWrite(new ClientMessage.CallReducer(nextRequestId, args.ReducerName, IStructuralReadWrite.ToBytes(args)).Encode());
        }

        void IDbConnection.InternalSubscribe(string[] querySqls, Action<ISubscriptionEventContext> applied, Action<IErrorContext, Exception> error)
        {
            subscriptions[++nextRequestId] = (applied, error);
            outgoing.Writer.TryWrite(new ClientMessage.Subscribe(nextRequestId, querySqls).Encode());
        }
    }
}
