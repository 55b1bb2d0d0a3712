using System.Collections.Generic;
using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Rules;

namespace FishOrDie.Gameplay {
/// <summary>
/// Equipped skin palette: rod butt + character arms, from
/// whichever skin the server says this actor holds. Body capsule stays neutral
/// so both stylings read on any skin. Attach at boot on every actor; re-reads
/// on GearChanged.
/// </summary>
public class PlayerSkin : MonoBehaviour
{
    /// <summary>Item id of the equipped skin; 700 is the default.</summary>
    public ushort SkinItemId { get; private set; } = Skins.DefaultId;
    IGameServer _bound;
    Renderer _butt;             // the rod path's recolourable part (may reveal late, after FishingController)
    FodTintPart _rodAccent;     // asset path: the whole rod is one recolourable part
    FodCharacter _avatarArms;   // cached once resolved

    static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

    void Start()
    {
        // Binding in Start and on every ServerChanged keeps the gear subscription pointed at the
        // current transport.
        Bind(Server);
        if (GameSession.I != null) GameSession.I.ServerChanged += Bind;
        Apply();
    }
    // Survives a world swap: when the session swaps the transport, re-point the
    // gear subscription at whatever is now in the session.
    void Bind(IGameServer s)
    {
        // Unhooking first means repeated binds never leave OnGear subscribed twice.
        if (_bound != null) _bound.GearChanged -= OnGear;
        _bound = s;
        if (_bound != null) _bound.GearChanged += OnGear;
    }
    void OnGear(IReadOnlyList<GearItem> gear) => Apply();
    void OnDestroy()
    {
        if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
        if (_bound != null) _bound.GearChanged -= OnGear;
    }

    // Empty gear when no server is bound: the default skin applies.
    static readonly GearItem[] NoGear = System.Array.Empty<GearItem>();

    void Apply()
    {
        var gear = Server != null ? Server.Gear : NoGear;
        ushort skin = Skins.DefaultId; SkinDef def = default;
        // When several equipped items are skins, the last one in gear order wins; with none, the
        // default 700 stays.
        foreach (var g in gear) if (g.Equipped && Skins.IsSkin(g.ItemId)) skin = g.ItemId;
        SkinItemId = skin;
        // Late resolve: the rod may not exist yet on the first call; retry until it does.
        if (_butt == null)
        {
            var fc = GetComponent<FishingController>();
            var butt = fc != null && fc.Rod != null ? fc.Rod.transform.Find("Butt") : null;
            _butt = butt != null ? butt.GetComponent<Renderer>() : null;
            // The asset path is tried only when the rod exists but has no Butt renderer.
            if (_butt == null && fc != null && fc.Rod != null)
                _rodAccent = fc.Rod.GetComponentInChildren<FodTintPart>(true); // the asset path
        }
        // Polls every half second until a rod part is found; SkinItemId is already updated before
        // the wait.
        if (_butt == null && _rodAccent == null) { Invoke(nameof(Apply), 0.5f); return; }
        // When the lookup fails, def stays default and its colours are zero.
        Skins.TryGet(skin, out def);
        if (_rodAccent != null)
        {
            _rodAccent.Apply(FodTintPart.Rgb(def.Accent)); // the one authored part is the accent
            // Arms are only tinted on the asset rod path; the Butt path recolours the rod alone.
            if (_avatarArms == null) _avatarArms = GetComponent<PlayerAvatar>()?.Arms;
            if (_avatarArms != null) _avatarArms.SetTint(def.Body, def.Accent, def.Hat);
            return;
        }
        // Accent is packed 0xRRGGBB: bits 16..23 are red, 8..15 green, 0..7 blue.
        _butt.sharedMaterial = Mats.Clone("RodWood", new Color((def.Accent >> 16 & 0xFF) / 255f, (def.Accent >> 8 & 0xFF) / 255f, (def.Accent & 0xFF) / 255f));
    }
}
}
