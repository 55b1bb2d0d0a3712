/*
 * Each reducer gets the same three members: an On event, a method of the reducer's name that packs
 * its arguments into the matching Reducer record and hands it to conn.InternalCallReducer, and an
 * InvokeX method that passes that event's handlers to the shared Invoke. Sending a call and
 * reporting its outcome are kept apart. The call method returns at once with nothing, and an
 * outcome shows up only when InvokeX runs, so a handler added after that misses it. Arguments go
 * to each Reducer record by position, so a method's parameters and its record's constructor must
 * stay in the same order.
 */
using System;

namespace SpacetimeDB.Types
{
    /// <summary>
    /// Calls each reducer on the server and raises its On event when this connection's call comes
    /// back, committed or failed. A failed call with no handler goes to InternalOnUnhandledReducerError.
    /// </summary>
    public sealed class RemoteReducers : RemoteBase
    {
        /// <summary>
        /// Raised only from Invoke, and only for a failed call whose On event had no subscriber. It
        /// gets a new Exception whose message is the failure's Reason; that exception is never
        /// thrown, so it carries no stack trace.
        /// </summary>
        internal event Action<ReducerEventContext, Exception> InternalOnUnhandledReducerError;

        /// <summary>
        /// conn is not declared here, so it comes from RemoteBase, and every call method below
        /// sends through it.
        /// </summary>
        internal RemoteReducers(DbConnection conn) : base(conn)
        {
        }

        /// <summary>
        /// The return value tells whether a handler was there to take the outcome, not whether the
        /// reducer succeeded. A failed call with a subscriber gives true, and a committed call with
        /// none gives false.
        /// </summary>
        bool Invoke<TArgs>(Action<ReducerEventContext, TArgs> handler, ReducerEventContext ctx, TArgs args)
        {
            // handler is the event's delegate as it stood when InvokeX was called, and null when
            // nobody subscribed. A multicast delegate calls its subscribers in the order they were
            // added.
            if (handler != null)
            {
                // The handler also gets failures, through ctx.Event.Status. Once any handler is
                // subscribed, that reducer's failures never reach InternalOnUnhandledReducerError.
                // An exception thrown by a handler leaves Invoke at once, so later subscribers
                // don't run and nothing is returned.
                handler(ctx, args);
                return true;
            }
            // Only a Failed status is reported; an unhandled call with any other status is dropped
            // silently.
            if (ctx.Event.Status is Status.Failed failed)
            {
                // If nothing is subscribed to InternalOnUnhandledReducerError, the ?. keeps this
                // from throwing, and the failure is lost.
                InternalOnUnhandledReducerError?.Invoke(ctx, new Exception(failed.Reason));
            }
            return false;
        }

        public event Action<ReducerEventContext, Reducer.AdminGrantCoins> OnAdminGrantCoins;

        /// <summary>
        /// coins is a signed long, so a negative amount is sent as it is; nothing on this side
        /// checks it.
        /// </summary>
        public void AdminGrantCoins(ulong playerId, long coins) => conn.InternalCallReducer(new Reducer.AdminGrantCoins(playerId, coins));

        /// <summary>
        /// If OnAdminGrantCoins has no subscriber and the server rejects the grant, this returns
        /// false, and InternalOnUnhandledReducerError gets an Exception carrying the server's
        /// reason.
        /// </summary>
        public bool InvokeAdminGrantCoins(ReducerEventContext ctx, Reducer.AdminGrantCoins args) => Invoke(OnAdminGrantCoins, ctx, args);

        public event Action<ReducerEventContext, Reducer.AdminSetMinClientVersion> OnAdminSetMinClientVersion;

        public void AdminSetMinClientVersion(string minVersion) => conn.InternalCallReducer(new Reducer.AdminSetMinClientVersion(minVersion));

        public bool InvokeAdminSetMinClientVersion(ReducerEventContext ctx, Reducer.AdminSetMinClientVersion args) => Invoke(OnAdminSetMinClientVersion, ctx, args);

        public event Action<ReducerEventContext, Reducer.AdminSetStoreService> OnAdminSetStoreService;

        public void AdminSetStoreService(string identityHex) => conn.InternalCallReducer(new Reducer.AdminSetStoreService(identityHex));

        public bool InvokeAdminSetStoreService(ReducerEventContext ctx, Reducer.AdminSetStoreService args) => Invoke(OnAdminSetStoreService, ctx, args);

        public event Action<ReducerEventContext, Reducer.BeginLogin> OnBeginLogin;

        public void BeginLogin(string nonce) => conn.InternalCallReducer(new Reducer.BeginLogin(nonce));

        public bool InvokeBeginLogin(ReducerEventContext ctx, Reducer.BeginLogin args) => Invoke(OnBeginLogin, ctx, args);

        public event Action<ReducerEventContext, Reducer.Buy> OnBuy;

        public void Buy(ushort itemId) => conn.InternalCallReducer(new Reducer.Buy(itemId));

        public bool InvokeBuy(ReducerEventContext ctx, Reducer.Buy args) => Invoke(OnBuy, ctx, args);

        public event Action<ReducerEventContext, Reducer.BuyWithDoubloons> OnBuyWithDoubloons;

        public void BuyWithDoubloons(ushort itemId) => conn.InternalCallReducer(new Reducer.BuyWithDoubloons(itemId));

        public bool InvokeBuyWithDoubloons(ReducerEventContext ctx, Reducer.BuyWithDoubloons args) => Invoke(OnBuyWithDoubloons, ctx, args);

        public event Action<ReducerEventContext, Reducer.CreateLinkCode> OnCreateLinkCode;

        public void CreateLinkCode(string code) => conn.InternalCallReducer(new Reducer.CreateLinkCode(code));

        public bool InvokeCreateLinkCode(ReducerEventContext ctx, Reducer.CreateLinkCode args) => Invoke(OnCreateLinkCode, ctx, args);

        public event Action<ReducerEventContext, Reducer.Dock> OnDock;

        public void Dock(ulong islandId) => conn.InternalCallReducer(new Reducer.Dock(islandId));

        public bool InvokeDock(ReducerEventContext ctx, Reducer.Dock args) => Invoke(OnDock, ctx, args);

        public event Action<ReducerEventContext, Reducer.Equip> OnEquip;

        public void Equip(ushort itemId) => conn.InternalCallReducer(new Reducer.Equip(itemId));

        public bool InvokeEquip(ReducerEventContext ctx, Reducer.Equip args) => Invoke(OnEquip, ctx, args);

        public event Action<ReducerEventContext, Reducer.GoToIsland> OnGoToIsland;

        /// <summary>
        /// Takes an island's seed as a uint, while Dock takes an island id as a ulong; the two
        /// numbers are not interchangeable.
        /// </summary>
        public void GoToIsland(uint seed) => conn.InternalCallReducer(new Reducer.GoToIsland(seed));

        public bool InvokeGoToIsland(ReducerEventContext ctx, Reducer.GoToIsland args) => Invoke(OnGoToIsland, ctx, args);

        public event Action<ReducerEventContext, Reducer.GrabFish> OnGrabFish;

        public void GrabFish(ulong fishId) => conn.InternalCallReducer(new Reducer.GrabFish(fishId));

        public bool InvokeGrabFish(ReducerEventContext ctx, Reducer.GrabFish args) => Invoke(OnGrabFish, ctx, args);

        public event Action<ReducerEventContext, Reducer.HitFish> OnHitFish;

        /// <summary>
        /// hits is a byte, so one call carries 0 to 255 hits. An int count cast down in unchecked
        /// code wraps, so 300 arrives as 44.
        /// </summary>
        public void HitFish(ulong fishId, ushort weaponItemId, byte hits) => conn.InternalCallReducer(new Reducer.HitFish(fishId, weaponItemId, hits));

        public bool InvokeHitFish(ReducerEventContext ctx, Reducer.HitFish args) => Invoke(OnHitFish, ctx, args);

        public event Action<ReducerEventContext, Reducer.HookFish> OnHookFish;

        public void HookFish(ushort spot) => conn.InternalCallReducer(new Reducer.HookFish(spot));

        public bool InvokeHookFish(ReducerEventContext ctx, Reducer.HookFish args) => Invoke(OnHookFish, ctx, args);

        public event Action<ReducerEventContext, Reducer.HookFishHere> OnHookFishHere;

        /// <summary>
        /// Has no arguments, so the Reducer record is built empty and the call names only the
        /// reducer.
        /// </summary>
        public void HookFishHere() => conn.InternalCallReducer(new Reducer.HookFishHere());

        public bool InvokeHookFishHere(ReducerEventContext ctx, Reducer.HookFishHere args) => Invoke(OnHookFishHere, ctx, args);

        public event Action<ReducerEventContext, Reducer.JoinWorld> OnJoinWorld;

        public void JoinWorld() => conn.InternalCallReducer(new Reducer.JoinWorld());

        public bool InvokeJoinWorld(ReducerEventContext ctx, Reducer.JoinWorld args) => Invoke(OnJoinWorld, ctx, args);

        public event Action<ReducerEventContext, Reducer.LandFish> OnLandFish;

        /// <summary>
        /// elapsedMs is a uint, so the longest time it can carry is 4,294,967,295 ms, about 49.7
        /// days.
        /// </summary>
        public void LandFish(ulong fishId, uint elapsedMs) => conn.InternalCallReducer(new Reducer.LandFish(fishId, elapsedMs));

        public bool InvokeLandFish(ReducerEventContext ctx, Reducer.LandFish args) => Invoke(OnLandFish, ctx, args);

        public event Action<ReducerEventContext, Reducer.LeaveWorld> OnLeaveWorld;

        public void LeaveWorld() => conn.InternalCallReducer(new Reducer.LeaveWorld());

        public bool InvokeLeaveWorld(ReducerEventContext ctx, Reducer.LeaveWorld args) => Invoke(OnLeaveWorld, ctx, args);

        public event Action<ReducerEventContext, Reducer.LinkLogin> OnLinkLogin;

        public void LinkLogin(string nonce, string provider, string subject) => conn.InternalCallReducer(new Reducer.LinkLogin(nonce, provider, subject));

        public bool InvokeLinkLogin(ReducerEventContext ctx, Reducer.LinkLogin args) => Invoke(OnLinkLogin, ctx, args);

        public event Action<ReducerEventContext, Reducer.LoseFish> OnLoseFish;

        public void LoseFish(ulong fishId) => conn.InternalCallReducer(new Reducer.LoseFish(fishId));

        public bool InvokeLoseFish(ReducerEventContext ctx, Reducer.LoseFish args) => Invoke(OnLoseFish, ctx, args);

        public event Action<ReducerEventContext, Reducer.RecordStoreEvent> OnRecordStoreEvent;

        /// <summary>
        /// The twelve parameters are eight strings, one ulong and three longs. Two strings or two
        /// longs swapped in the call would still compile.
        /// </summary>
        public void RecordStoreEvent(string notificationId, string source, string environment, string type, string subtype, ulong playerId, string productId, string transactionId, string originalTransactionId, long expiresMs, long revokedMs, long signedMs) => conn.InternalCallReducer(new Reducer.RecordStoreEvent(notificationId, source, environment, type, subtype, playerId, productId, transactionId, originalTransactionId, expiresMs, revokedMs, signedMs));

        public bool InvokeRecordStoreEvent(ReducerEventContext ctx, Reducer.RecordStoreEvent args) => Invoke(OnRecordStoreEvent, ctx, args);

        public event Action<ReducerEventContext, Reducer.RedeemLinkCode> OnRedeemLinkCode;

        public void RedeemLinkCode(string code) => conn.InternalCallReducer(new Reducer.RedeemLinkCode(code));

        public bool InvokeRedeemLinkCode(ReducerEventContext ctx, Reducer.RedeemLinkCode args) => Invoke(OnRedeemLinkCode, ctx, args);

        public event Action<ReducerEventContext, Reducer.RegisterPlayer> OnRegisterPlayer;

        public void RegisterPlayer(string name) => conn.InternalCallReducer(new Reducer.RegisterPlayer(name));

        public bool InvokeRegisterPlayer(ReducerEventContext ctx, Reducer.RegisterPlayer args) => Invoke(OnRegisterPlayer, ctx, args);

        public event Action<ReducerEventContext, Reducer.ReportDamage> OnReportDamage;

        public void ReportDamage(ulong fishId, int amount) => conn.InternalCallReducer(new Reducer.ReportDamage(fishId, amount));

        public bool InvokeReportDamage(ReducerEventContext ctx, Reducer.ReportDamage args) => Invoke(OnReportDamage, ctx, args);

        public event Action<ReducerEventContext, Reducer.Respawn> OnRespawn;

        public void Respawn() => conn.InternalCallReducer(new Reducer.Respawn());

        public bool InvokeRespawn(ReducerEventContext ctx, Reducer.Respawn args) => Invoke(OnRespawn, ctx, args);

        public event Action<ReducerEventContext, Reducer.SetSail> OnSetSail;

        public void SetSail() => conn.InternalCallReducer(new Reducer.SetSail());

        public bool InvokeSetSail(ReducerEventContext ctx, Reducer.SetSail args) => Invoke(OnSetSail, ctx, args);

        public event Action<ReducerEventContext, Reducer.SpinRoulette> OnSpinRoulette;

        /// <summary>
        /// betKind and betValue are single bytes, while the stake is a long, the same type
        /// AdminGrantCoins uses for coins.
        /// </summary>
        public void SpinRoulette(byte betKind, byte betValue, long coins) => conn.InternalCallReducer(new Reducer.SpinRoulette(betKind, betValue, coins));

        public bool InvokeSpinRoulette(ReducerEventContext ctx, Reducer.SpinRoulette args) => Invoke(OnSpinRoulette, ctx, args);

        public event Action<ReducerEventContext, Reducer.UpdateFishPose> OnUpdateFishPose;

        /// <summary>
        /// The pose is three float coordinates and a yaw, with the animation as one byte.
        /// </summary>
        public void UpdateFishPose(ulong fishId, float x, float y, float z, float yaw, byte anim) => conn.InternalCallReducer(new Reducer.UpdateFishPose(fishId, x, y, z, yaw, anim));

        public bool InvokeUpdateFishPose(ReducerEventContext ctx, Reducer.UpdateFishPose args) => Invoke(OnUpdateFishPose, ctx, args);

        public event Action<ReducerEventContext, Reducer.UpdatePresence> OnUpdatePresence;

        /// <summary>
        /// Eleven of the fifteen parameters are floats: position, yaw, pitch, velocity and lure
        /// position. Only their order keeps them apart. shotSeq is a ushort, so counting up past
        /// 65,535 in unchecked code wraps to 0.
        /// </summary>
        public void UpdatePresence(float x, float y, float z, float yaw, float pitch, float vx, float vy, float vz, byte anim, ushort heldItemId, float lureX, float lureY, float lureZ, byte tension, ushort shotSeq) => conn.InternalCallReducer(new Reducer.UpdatePresence(x, y, z, yaw, pitch, vx, vy, vz, anim, heldItemId, lureX, lureY, lureZ, tension, shotSeq));

        public bool InvokeUpdatePresence(ReducerEventContext ctx, Reducer.UpdatePresence args) => Invoke(OnUpdatePresence, ctx, args);
    }
}
