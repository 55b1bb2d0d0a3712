using System.Collections.Generic;
using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Rules;

namespace FishOrDie.Gameplay {
/// <summary>
/// Keeps one view per remote player from the authority's presence stream and
/// roster, bound to whichever transport the session currently holds, and
/// announces players arriving on or leaving the local island. Views are keyed
/// by player id.
/// </summary>
public class RemotePlayerManager : MonoBehaviour
{
    public static RemotePlayerManager I { get; private set; }
    public IReadOnlyDictionary<ulong, RemotePlayerView> Views => _views;
    readonly Dictionary<ulong, RemotePlayerView> _views = new();
    // Who is on MY island RIGHT NOW (a set, not a counter — a
    // counter drifts the first time two presences share a tick).
    readonly HashSet<ulong> _here = new();

    /// <summary>
    /// Returns the existing instance when one exists, so callers never create a second manager.
    /// </summary>
    public static RemotePlayerManager Ensure()
    {
        if (I != null) return I;
        return new GameObject("RemotePlayers").AddComponent<RemotePlayerManager>();
    }

    void Awake()
    {
        // A later instance takes over the static; OnDestroy clears it only if it still points
        // here.
        I = this;
        // Rebind on every transport change: the session swaps servers when a
        // multiplayer game is joined or left.
        var session = GameSession.I;
        if (session != null) { Bind(session.Server); session.ServerChanged += Bind; }
    }
    void OnDestroy()
    {
        if (I == this) I = null;
        if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
        Unbind();
        // Views are owned here and destroyed with the manager, together with the shared position
        // rows.
        foreach (var kv in _views) if (kv.Value != null) Destroy(kv.Value.gameObject);
        _views.Clear();
        _here.Clear();
        RemotePlayers.Positions.Clear();
    }

    void Bind(IGameServer s)
    {
        // Unbinding first keeps each handler attached to at most one server.
        Unbind();
        _server = s;
        if (s == null) return;
        s.RemotePresence += OnPresence;
        s.RemotePresenceRemoved += OnPresenceRemoved;
        s.PlayerSeen += OnPlayerSeen;
        s.PlayerUpdated += OnPlayerUpdated;
        s.PlayerGone += OnPlayerGone;
        s.IslandChanged += OnIslandChanged;
        s.WorldLeft += OnWorldLeft;
    }
    void Unbind()
    {
        if (_server == null) return;
        _server.RemotePresence -= OnPresence;
        _server.RemotePresenceRemoved -= OnPresenceRemoved;
        _server.PlayerSeen -= OnPlayerSeen;
        _server.PlayerUpdated -= OnPlayerUpdated;
        _server.PlayerGone -= OnPlayerGone;
        _server.IslandChanged -= OnIslandChanged;
        _server.WorldLeft -= OnWorldLeft;
        _server = null;
    }

    // "On MY island" — the chip promises YOUR location; at sea is not an island.
    bool OnMyIsland(WorldPlayer p)
        => _server != null && !p.AtSea
           && _server.Island is { } mine && p.IslandId == mine.Id;
    IGameServer _server;

    void OnPresence(ulong pid, PresenceSnapshot p)
    {
        // The local player's own presence is ignored so no view is made for it.
        if (_server != null && pid == _server.LocalPlayerId) return;
        // A destroyed view still in the map is treated as missing and rebuilt.
        if (!_views.TryGetValue(pid, out var view) || view == null)
        {
            // Presences can outrace the roster: a row without a name beats no row
            // at all, and PlayerSeen names it when it lands.
            string nm = "angler"; ushort skin = Skins.DefaultId;
            WorldPlayer rp = default;
            // Falls back to the placeholder name and default skin when the roster has no row yet.
            if (_server != null && _server.TryGetPlayer(pid, out rp)) { nm = rp.Name; skin = rp.SkinItemId; }
            view = RemotePlayerView.Create(pid, nm, skin);
            _views[pid] = view;
        }
        view.Apply(in p);
    }
    void OnPresenceRemoved(ulong pid) => Remove(pid);
    void OnPlayerSeen(WorldPlayer p) { Apply(p); Announce(p); }
    void OnPlayerUpdated(WorldPlayer p) { Apply(p); Announce(p); }

    void OnPlayerGone(WorldPlayer p)
    {
        // The local player's id going away is not announced and keeps no view.
        if (_server != null && p.PlayerId == _server.LocalPlayerId) return; // restart, not a departure
        // A departure is announced only for players counted as here, so it never shows twice.
        if (_here.Remove(p.PlayerId)) Hud.Prompt($"{p.Name} left");
        Remove(p.PlayerId);
    }
    void Remove(ulong pid)
    {
        if (_views.TryGetValue(pid, out var v) && v != null) Destroy(v.gameObject);
        _views.Remove(pid);
        // Drop the position row too, or the player stays drawn where he left.
        RemotePlayers.Positions.Remove(pid);
    }

    void Apply(WorldPlayer p)
    {
        // Roster updates only change existing views; a view is created only by a presence.
        if (_views.TryGetValue(p.PlayerId, out var v) && v != null)
        {
            if (v.PlayerName != p.Name) v.SetName(p.Name);
            if (v.SkinItemId != p.SkinItemId) v.ApplySkin(p.SkinItemId);
        }
    }

    void Announce(WorldPlayer p)
    {
        if (_server != null && p.PlayerId == _server.LocalPlayerId) return;
        // Set membership makes arrivals and departures fire once each however often the roster
        // repeats.
        if (OnMyIsland(p)) { if (_here.Add(p.PlayerId)) Hud.Prompt($"{p.Name} arrived"); }
        else if (_here.Remove(p.PlayerId)) Hud.Prompt($"{p.Name} left");
    }
    void OnIslandChanged(IslandInfo island)
    {
        // The set is rebuilt silently, so changing island announces nobody.
        _here.Clear();
        if (_server == null) return;
        foreach (var p in _server.Players)
            if (p.PlayerId != _server.LocalPlayerId && !p.AtSea && p.IslandId == island.Id) _here.Add(p.PlayerId);
    }

    void OnWorldLeft()
    {
        // Leaving the world drops every remote view, the island roster and all positions.
        foreach (var kv in _views) if (kv.Value != null) Destroy(kv.Value.gameObject);
        _views.Clear(); _here.Clear();
        RemotePlayers.Positions.Clear();
    }
}
}
