/*
 * Runs in-app purchases through a host-supplied platform store and has each signed transaction
 * checked by a web worker. Requests go out through the Platform delegate. Answers come back
 * through Receive into a concurrent queue that Pump drains, so list and status changes happen on
 * Pump's thread. A transaction stays in _toSend until its post to the worker completes, and
 * _sending marks those in flight. Pump offers the queue again every frame once a worker database
 * is known. StoreWorker builds the worker's JSON bodies and reports each call's outcome as an
 * empty string on success, or as a reason.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Net;

namespace FishOrDie.Gameplay {
    public static class PlatformStore {
        public static bool PretendSupported;
        /// <summary>
        /// PretendSupported makes the store count as available even when no host store is wired in.
        /// </summary>
        public static bool Supported => PretendSupported || Platform != null;

        /// <summary>The platform's store, wired in by the host. Asked ("products", ""), ("buy", product id) or
        /// ("restore", ""); it answers through Receive.</summary>
        public static Action<string, string> Platform;

        static readonly ConcurrentQueue<(string kind, string payload)> Inbox = new ConcurrentQueue<(string, string)>();
        /// <summary>The one way in for the platform's callbacks, from any thread; Pump handles them.</summary>
        public static void Receive(string kind, string payload) => Inbox.Enqueue((kind, payload));
        static readonly List<StoreProduct> _products = new List<StoreProduct>();
        // A purchase this device has been handed but the Worker hasn't acknowledged yet.
        static readonly List<string> _toSend = new List<string>();
        /// <summary>
        /// Holds transactions with a post in flight, so the per-frame retry in Pump never posts the
        /// same one twice at once.
        /// </summary>
        static readonly HashSet<string> _sending = new HashSet<string>();
        public static IReadOnlyList<StoreProduct> Products => _products;
        /// <summary>
        /// A linear search that returns the first product with a matching id.
        /// </summary>
        public static bool TryGet(string id, out StoreProduct p) { foreach (var x in _products) if (x.Id == id) { p = x; return true; } p = default; return false; }
        public static string Status { get; private set; } = "";
        public static bool Busy { get; private set; }
        public static event Action Changed;

        public static string AccountToken(ulong playerId) {
            // The 16 hex digits become the last two groups of a GUID-shaped string. For example,
            // 0x1234 gives "0000000000001234", which splits into "0000" and "000000001234".
            string h = playerId.ToString("x16");
            return "00000000-0000-0000-" + h.Substring(0, 4) + "-" + h.Substring(4);
        }

        // --- buying ---------------------------------------------------------
        static bool _started;
        /// <summary>
        /// The product list is requested at most once per run, and only when the store is
        /// supported.
        /// </summary>
        public static void Load() { if (_started || !Supported) return; _started = true; Platform?.Invoke("products", ""); }

        public static void Buy(string productId) {
            var server = GameSession.I?.Server;
            if (!Supported || Busy) return;
            string db = StoreWorker.DbOf(server);
            if (db == null) { Set("connect to the server first", false); return; }
            // Busy stays set until the platform answers with a transaction, a cancellation, a
            // pending state or an error.
            Set("", true);
            Platform?.Invoke("buy", productId);
        }
        public static void Restore() {
            if (!Supported || Busy) return;
            Set("Restoring…", true);
            Platform?.Invoke("restore", "");
        }
        public static void Manage() { }

        public static void Pump() {
            while (Inbox.TryDequeue(out var r)) Handle(r.kind, r.payload);
            // Callbacks are handled before the queue is offered again, so a transaction received
            // this frame can be posted in the same frame.
            if (_toSend.Count == 0) return;
            string db = StoreWorker.DbOf(GameSession.I?.Server);
            if (db == null) return;                       // no server yet — retry next frame
            // A copy is iterated because completion callbacks remove entries from _toSend.
            foreach (var jws in _toSend.ToArray()) Send(jws, db);
        }

        static void Handle(string kind, string payload) {
            switch (kind) {
                case "products":
                    _products.Clear();
                    // JsonUtility cannot read a top-level array, so the payload is wrapped as the
                    // items field of ProductList: [{"id":"a"}] is read as {"items":[{"id":"a"}]}.
                    foreach (var row in JsonUtility.FromJson<ProductList>("{\"items\":" + payload + "}").items)
                        _products.Add(new StoreProduct { Id = row.id, Title = row.title, Price = row.price, Period = row.period });
                    Changed?.Invoke();
                    break;
                case "transaction":
                    // A transaction delivered twice is queued only once.
                    if (!_toSend.Contains(payload)) _toSend.Add(payload);
                    Set("Securing your purchase…", true);
                    break;
                case "cancelled": Set("", false); break;
                case "pending": Set("Waiting for approval — it will arrive by itself.", false); break;
                case "restored":
                    // Only while nothing is in flight — otherwise this clobbers the purchase's own status with the
                    // restore's.
                    if (_toSend.Count == 0 && _sending.Count == 0) Set("Nothing to restore.", false);
                    break;
                // Any other kind carries its message in the payload and ends the busy state.
                default: Set(payload, false); break;
            }
        }

        // --- checking -------------------------------------------------------
        static void Send(string jws, string db) {
            // Add returns false for a transaction that is already being posted.
            if (!_sending.Add(jws)) return;
            StoreWorker.Post("/apple/transaction", db, "{\"signedTransaction\":" + StoreWorker.Quote(jws) + "}", why => {
                _sending.Remove(jws);
                // On failure, the transaction is dropped from this session's queue rather than
                // retried. The status tells the player it will be applied on a later launch.
                if (why != "") {
                    _toSend.Remove(jws);
                    Set("The purchase is safe with Apple; it will be applied next launch.", false);
                    return;
                }
                _toSend.Remove(jws);
                // Busy clears only after the last queued and in-flight transaction has been
                // acknowledged.
                if (_toSend.Count == 0 && _sending.Count == 0) Set("", false);
            });
        }

        // Reads the payload locally — decode only, never trust for authority.
        static TxPayload Payload(string jws) {
            try {
                // The middle segment of the dot-separated token is base64url. Swapping - and _ for
                // + and / and padding with = to a multiple of four makes it ordinary base64. A
                // 10-character segment gets (4 - 2) % 4 = 2 padding characters, and a 12-character
                // one gets none.
                var p = jws.Split('.')[1].Replace('-', '+').Replace('_', '/');
                p = p.PadRight(p.Length + (4 - p.Length % 4) % 4, '=');
                // A malformed token, bad base64 or unreadable JSON yields null instead of
                // throwing.
                return JsonUtility.FromJson<TxPayload>(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(p)));
            } catch (Exception) { return null; }
        }

        /// <summary>
        /// A null status is stored as empty, so readers need not check for null.
        /// </summary>
        static void Set(string status, bool busy) { Status = status ?? ""; Busy = busy; Changed?.Invoke(); }
        public static void SetProductsForTest(IEnumerable<StoreProduct> products) { _products.Clear(); _products.AddRange(products); Changed?.Invoke(); }

        // JsonUtility needs a named wrapper around the arrays.
        [Serializable] class ProductList  { public ProductRow[] items; }
        [Serializable] class ProductRow   { public string id, title, price, period; }
        [Serializable] class TxPayload    { public string transactionId, productId; }
    }

    /// <summary>A product as the store lists it; read from the store's ProductRow.</summary>
    public struct StoreProduct { public string Id, Title, Price, Period; }

    // The Worker, the calls, and where they go.
    public static class StoreWorker {
        /// <summary>
        /// Only a SpacetimeGameServer whose local player id is known has a worker database.
        /// Anything else yields null, which callers treat as not connected yet.
        /// </summary>
        public static string DbOf(IGameServer server) =>
            server is SpacetimeGameServer ss && ss.LocalPlayerId != 0 ? ss.Config.WorkerDb : null;

        public static void Post(string path, string db, string fieldsJson, Action<string> done) {
            // The caller's fields are spliced in after the db field by dropping their opening
            // brace. An empty object yields just {"db":"x"}.
            string body = "{\"db\":\"" + db + "\""
                + (fieldsJson.Trim() == "{}" ? "}" : "," + fieldsJson.Trim().Substring(1));
            var req = UnityEngine.Networking.UnityWebRequest.Post("https://store.fishordie.example" + path, body, "application/json");
            // The request gives up after 20 seconds, and that timeout is then reported as a
            // failure.
            req.timeout = 20;
            req.SendWebRequest().completed += _ => {
                string why = "";
                if (req.result != UnityEngine.Networking.UnityWebRequest.Result.Success) {
                    // The body names the failure; JsonUtility ignores the fields it doesn't know.
                    var env = default(Reply); try { env = JsonUtility.FromJson<Reply>(req.downloadHandler.text); } catch (Exception) { }
                    // The reply body's message takes precedence, then the transport error, then
                    // "no answer".
                    why = string.IsNullOrEmpty(env?.message) ? (req.error ?? "no answer") : env.message;
                    Debug.LogWarning($"[FOD] store worker {path}: {req.responseCode} {why}");
                }
                req.Dispose();
                done?.Invoke(why);
            };
        }

        // A value containing a quote would otherwise corrupt the JSON it is written into.
        public static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        [Serializable] class Reply { public bool ok; public string message; }
    }
}
