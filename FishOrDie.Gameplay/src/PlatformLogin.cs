/*
 * Signs the local player in to the store worker with a platform proof once a game server resolves
 * its local player. Platform callbacks only write volatile fields or enqueue to Inbox. Pump then
 * turns them into Alias, Status and the login request on the thread that calls it. Begin asks the
 * platform for a ticket or token. Send first runs the server's BeginLogin with a fresh nonce, then
 * posts the nonce and proof to the worker. Pump afterwards watches for the server's account id to
 * change so it can greet the player.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Net;

namespace FishOrDie.Gameplay {
    public static class PlatformLogin {
        static readonly ConcurrentQueue<(string json, string err)> Inbox = new ConcurrentQueue<(string, string)>();

        public static string Alias { get; private set; }
        public static void Named(string alias, string error) {
            // The error is written before the alias, so a Pump that sees the new alias also sees
            // its error. An empty alias marks a failed sign-in.
            _aliasError = alias == null ? error ?? "not signed in" : null;
            _aliasIn = alias ?? "";
        }
        volatile static string _aliasIn;
        volatile static string _aliasError;

        static IGameServer _server, _done;
        public static string Status { get; private set; } = "";
        public static bool Pending { get; private set; } = true;
        public static event Action Changed;
        public static bool SignedIn { get; private set; }

        static bool GameCenterAvailable => false;

        // Which platform this install signs in through.
        public static string Provider =>
            GameCenterAvailable ? "gamecenter" : XboxToken != null ? "xbox" : SteamTicket != null ? "steam" : null;

        public static string ProviderName => Provider switch { "gamecenter" => "Game Center", "xbox" => "Xbox", "steam" => "Steam", _ => "" };

        // Wired in by the packages that ship them.
        public static Action<string /*audience to bind*/, Action<string, string /*token, error*/>> XboxToken;
        public static Action<Action<string /*base64 PTB ticket*/, string /*error*/>> SteamTicket;

        public static void Attach(IGameServer server) {
            // Moving the handler off the previous server keeps Begin from running for a server
            // that has been replaced.
            if (_server != null) _server.LocalPlayerResolved -= Begin;
            _server = server;
            if (server != null) server.LocalPlayerResolved += Begin;
        }

        /// <summary>
        /// Pending stays true until Pump receives the alias, unless there is no ticket source to
        /// wait for.
        /// </summary>
        public static void Start() { if (SteamTicket == null) Pending = false; }

        static bool _waiting;

        static void Begin() {
            // _done records the server already signed in against, so each server gets at most one
            // attempt. A server with no worker database is skipped.
            if (_server == null || _done == _server || Provider == null) return;
            string db = StoreWorker.DbOf(_server);
            if (db == null) return;
            if (Provider == "gamecenter" && Alias == null) { _waiting = true; return; } // the alias arrives a moment later, on this same thread
            _waiting = false;
            _done = _server;
            Set("Signing in…", false);
            switch (Provider) {
                // Each proof becomes a one-field JSON object, or a null entry carrying the error,
                // and waits in Inbox for Pump.
                case "xbox":  XboxToken?.Invoke("https://store.fishordie.example/", (t, e) => Inbox.Enqueue((t == null ? null : "{\"token\":" + StoreWorker.Quote(t) + "}", e))); break;
                case "steam": SteamTicket?.Invoke((t, e) => Inbox.Enqueue((t == null ? null : "{\"ticket\":" + StoreWorker.Quote(t) + "}", e))); break;
            }
        }

        public static void Pump() {
            string n = _aliasIn;
            // An empty alias from Named becomes a null Alias with a status naming the provider. If
            // Begin had deferred for the alias, it runs again now.
            if (n != null) { _aliasIn = null; Alias = n.Length > 0 ? n : null; Pending = false; if (Alias == null) Status = "Not signed in to " + ProviderName + ": " + _aliasError; Changed?.Invoke(); if (Alias != null && _waiting) Begin(); }
            while (Inbox.TryDequeue(out var r)) { if (r.json == null) Set(r.err ?? "not signed in", false); else Send(r.json); }
            // Within ten seconds of a successful post, a change to a nonzero account id shows the
            // welcome once. Past the deadline, the watch simply ends.
            if (_watchUntil > 0 && _server != null && _server.AccountId != _accountBefore && _server.AccountId != 0) { _watchUntil = -1; Hud.Prompt("Welcome back" + (Alias != null ? ", " + Alias : "") + " — this device's coins and gear were added to your haul"); }
            else if (_watchUntil > 0 && Time.unscaledTime > _watchUntil) _watchUntil = -1;
        }
        static ulong _accountBefore;
        static float _watchUntil = -1f;

        static void Send(string proofJson) {
            IGameServer server = _server;
            string db = StoreWorker.DbOf(server);
            string provider = Provider;
            if (db == null) return;
            string nonce = Guid.NewGuid().ToString("N");
            // An empty error string means the server accepted the nonce.
            server.BeginLogin(nonce, err => {
                if (err != "") { Set("could not sign in: " + err, false); return; }
                _accountBefore = server.AccountId;
                // Substring(1) drops the proof's opening brace so the nonce is spliced in front:
                // {"token":"t"} becomes {"nonce":"n","token":"t"}. Post then adds the db field the
                // same way.
                StoreWorker.Post("/login/" + provider, db,
                    "{\"nonce\":\"" + nonce + "\"," + proofJson.Trim().Substring(1), why => {
                        if (why != "") { Set("could not sign in: " + why, false); return; }
                        Set("Signed in with " + ProviderName, true);
                        _watchUntil = Time.unscaledTime + 10f; // the server needs a moment to move the roster over — confirm there, not here
                    });
            });
        }

        /// <summary>
        /// Every status change raises Changed so listeners can refresh.
        /// </summary>
        static void Set(string status, bool signedIn) { Status = status; SignedIn = signedIn; Changed?.Invoke(); }
    }
}
