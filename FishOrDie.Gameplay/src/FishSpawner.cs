/*
 * Keeps one FishAgent per fish id in step with the fish reported by the session's IGameServer, and
 * exposes that registry to other gameplay code. Awake binds to the current server and listens for
 * ServerChanged. Each Bind drops the old subscriptions, hooks the six fish events and replays the
 * server's fish list through SyncExisting. Server events then create, update, kill or destroy
 * agents by id, while SpawnCorpseOnLine and SpawnLanded let local code create agents directly.
 * Every creation path first returns or updates an already-live agent, so an id never gets two live
 * agents.
 */
using System.Collections.Generic;
using UnityEngine;
using FishOrDie.Core.Net;

namespace FishOrDie.Gameplay
{
    public class FishSpawner : MonoBehaviour
    {
        public static FishSpawner I { get; private set; }

        public static FishSpawner Ensure()
        {
            if (I != null) return I;
            return new GameObject("FishSpawner").AddComponent<FishSpawner>();
        }

        /// <summary>
        /// Values may be destroyed Unity objects, which compare equal to null, so each lookup
        /// checks the agent, and creation paths overwrite such stale entries.
        /// </summary>
        readonly Dictionary<ulong, FishAgent> _agents = new Dictionary<ulong, FishAgent>();
        IGameServer _server;

        void Awake()
        {
            I = this;
            var session = GameSession.I;
            if (session != null) Bind(session.Server);
            if (session != null) session.ServerChanged += Bind;
        }

        void OnDestroy()
        {
            if (I == this) I = null;
            if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
            Unbind();
            foreach (var kv in _agents)
                if (kv.Value != null) Destroy(kv.Value.gameObject);
            _agents.Clear();
        }

        void Unbind()
        {
            if (_server == null) return;
            _server.FishSpawned -= OnFishSpawned;
            _server.FishDespawned -= OnFishDespawned;
            _server.FishHpChanged -= OnFishHp;
            _server.FishDied -= OnFishDied;
            _server.FishGrabbed -= OnFishGrabbed;
            _server.RemoteFish -= OnRemoteFish;
        }

        void Bind(IGameServer server)
        {
            // Unbinding first keeps a repeat Bind of the same server from subscribing each handler
            // twice.
            Unbind();
            _server = server;
            if (_server == null) return;
            _server.FishSpawned += OnFishSpawned;
            _server.FishDespawned += OnFishDespawned;
            _server.FishHpChanged += OnFishHp;
            _server.FishDied += OnFishDied;
            _server.FishGrabbed += OnFishGrabbed;
            _server.RemoteFish += OnRemoteFish;
            // Runs after subscribing so that fish the server already knows about get agents too.
            SyncExisting();
        }

        void SyncExisting()
        {
            foreach (var info in _server.Fish)
            {
                if (info.State == FishState.Banked) continue;
                if (_agents.TryGetValue(info.FishId, out var have) && have != null) continue;
                // The local player's hooked fish is skipped here, so no agent is created for it
                // from the list.
                if (info.OwnerId == _server.LocalPlayerId && info.State == FishState.Hooked) continue;
                OnFishSpawned(info);
            }
        }

        void OnRemoteFish(FishSnapshot s)
        {
            if (_agents.TryGetValue(s.FishId, out var a) && a != null)
                a.ApplyRemotePose(s);
        }

        void OnFishHp(ulong id, int hp, ulong by)
        {
            if (_agents.TryGetValue(id, out var a) && a != null)
                a.OnServerHp(hp);
        }

        void OnFishDied(ulong id, ulong killer, long value)
        {
            // Die still runs on an agent that is already Dead, but with announce false, so the
            // death is only announced once.
            if (_agents.TryGetValue(id, out var a) && a != null)
                a.Die(value, announce: a.State != FishAgentState.Dead);
        }

        void OnFishGrabbed(ulong id, ulong grabber, long coins)
        {
            // Coins go to the HUD only for the local grabber; the grab sound and OnGrabbed run for
            // any grabber.
            bool local = _server != null && grabber == _server.LocalPlayerId;
            if (local) { Hud.Coins(coins); Debug.Log($"[FOD] grabbed fish {id} for {coins} coins — wallet {_server.Coins}"); }
            if (_agents.TryGetValue(id, out var a) && a != null)
            {
                Sfx.PlayAt("grab", a.transform.position, 0.9f, 1f);
                a.OnGrabbed(local);
            }
        }

        public IReadOnlyDictionary<ulong, FishAgent> Agents => _agents;

        public FishAgent Get(ulong id)
        {
            // Returns null for an unknown id, but may return a destroyed agent whose entry was
            // never removed.
            return _agents.TryGetValue(id, out var a) ? a : null;
        }

        public FishAgent SpawnCorpseOnLine(FishInfo info, Vector3 at)
        {
            if (_agents.TryGetValue(info.FishId, out var had) && had != null) return had;
            var a = FishAgent.Create(info, isLocal: true);
            _agents[info.FishId] = a;
            a.BeginTow();
            a.PlaceAt(at, a.transform.rotation);
            return a;
        }

        public FishAgent SpawnLanded(FishInfo info, Vector3 from, Vector3 to, BoatController boat = null)
        {
            if (_agents.TryGetValue(info.FishId, out var had) && had != null) return had;
            var a = FishAgent.Create(info, isLocal: true);
            _agents[info.FishId] = a;
            // With a boat the fish rides it starting at from; otherwise it is flung from from
            // toward to.
            if (boat != null) a.RideBoat(boat, from);
            else a.Fling(from, to, 0.9f);
            return a;
        }

        void OnFishSpawned(FishInfo info)
        {
            if (_agents.TryGetValue(info.FishId, out var had) && had != null)
            {
                had.ApplyServerInfo(info);
                return;
            }

            bool mine = _server != null && info.OwnerId == _server.LocalPlayerId;
            var a = FishAgent.Create(info, mine);
            // New server fish are placed half a metre above the reported position, keeping the
            // rotation Create gave them.
            a.PlaceAt(new Vector3(info.X, info.Y + 0.5f, info.Z), a.transform.rotation);
            _agents[info.FishId] = a;
        }

        void OnFishDespawned(ulong id)
        {
            if (_agents.TryGetValue(id, out var a) && a != null)
                Destroy(a.gameObject);
            _agents.Remove(id);
        }

        public void Remove(ulong id)
        {
            if (_agents.TryGetValue(id, out var a) && a != null)
                Destroy(a.gameObject);
            _agents.Remove(id);
        }
    }
}
