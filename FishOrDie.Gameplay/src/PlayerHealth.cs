using System.Collections;
using UnityEngine;
using FishOrDie.Core;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Rules;
using UI = UnityEngine.UI;

namespace FishOrDie.Gameplay
{
    // Health, damage in, death. Fish land hits here; the server's word on HP and respawn is
    // applied here.
    public class PlayerHealth : MonoBehaviour
    {
        public static PlayerHealth Local { get; private set; }

        static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        IGameServer _bound;

        public int Hp { get; private set; } = FishCombat.PlayerMaxHp;
        public bool Alive { get; private set; } = true;

        PlayerMotor _motor;
        PlayerLook _look;
        Coroutine _respawnRoutine;

        void Awake()
        {
            Local = this;
            _motor = GetComponent<PlayerMotor>();
            _look = GetComponent<PlayerLook>();
        }

        void Start()
        {
            Bind(Server);
            // Rebinding on ServerChanged moves the HP and death events to whichever server the
            // session switches to.
            if (GameSession.I != null) GameSession.I.ServerChanged += Bind;
            if (Server != null) Hp = Server.Hp;
        }

        void OnDestroy()
        {
            if (Local == this) Local = null;
            if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
            Unbind();
        }

        void Bind(IGameServer s)
        {
            // Unbinding first keeps each handler subscribed once even if Bind is called again with
            // the same server.
            Unbind();
            _bound = s;
            if (s == null) return;
            s.HpChanged += OnHpChanged;
            s.PlayerDied += OnPlayerDied;
            s.PlayerRespawned += OnPlayerRespawned;
        }

        void Unbind()
        {
            if (_bound == null) return;
            _bound.HpChanged -= OnHpChanged;
            _bound.PlayerDied -= OnPlayerDied;
            _bound.PlayerRespawned -= OnPlayerRespawned;
            _bound = null;
        }

        // Called when a fish lands its attack on the local player.
        public void Hurt(FishAgent fish, int amount)
        {
            // Zero or negative damage is ignored, and so is any hit after death.
            if (!Alive || amount <= 0) return;
            Debug.Log($"[FOD] bitten by fish {fish.FishId} ({fish.Def.Name}, {(fish.IsLocal ? "mine" : "remote")}) for {amount}");
            Hp = Mathf.Max(0, Hp - amount);
            // A 25-point bite gives the full damage flash; smaller bites scale it down.
            Hud.Damage(Mathf.Clamp01(amount / 25f));
            CameraShake.Add(0.35f);
            Sfx.Play("hurt", 0.8f, 1f);

            // The server decides the real HP + death; the client's local number just drives the bar.
            Server?.TakeDamage(fish.FishId, amount);
        }

        void OnHpChanged(ulong playerId, int hp)
        {
            if (Server == null || playerId != Server.LocalPlayerId) return;
            Hp = hp;
        }

        void OnPlayerDied(ulong playerId, long coinsLost)
        {
            // A repeated death notice while already dead is ignored, so the respawn routine isn't
            // restarted.
            if (Server == null || playerId != Server.LocalPlayerId || !Alive) return;
            Alive = false;
            Hp = 0;
            Sfx.Play("death", 1f, 1f);
            CameraShake.Add(1f);
            if (_motor != null) _motor.Frozen = true;
            if (_look != null) _look.Frozen = true;
            GetComponent<FishingController>()?.Abort(LoseReason.Cancelled); // dying at the rod
            GetComponent<WeaponController>()?.SetEnabled(false);

            // The death screen shows for 5s, then a respawn is asked for until the server
            // answers or 30s more have passed.
            const float delay = 5f;
            Hud.Death(coinsLost, delay);
            if (_respawnRoutine != null) StopCoroutine(_respawnRoutine);
            _respawnRoutine = StartCoroutine(RespawnAfter(delay));
        }

        // Asks the server once a second until we're actually respawned; gives up after 30s
        // so a dead client doesn't keep asking forever.
        IEnumerator RespawnAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            float t = 0f;
            while (!Alive && t < 30f)
            {
                Server?.Respawn();
                float wait = 0f;
                // t only advances inside the wait, so about 30 requests are sent at most, and the
                // loop ends as soon as a respawn arrives.
                while (!Alive && wait < 1f) { wait += Time.deltaTime; t += Time.deltaTime; yield return null; }
            }
            _respawnRoutine = null;
        }

        void OnPlayerRespawned(ulong playerId)
        {
            if (Server == null || playerId != Server.LocalPlayerId) return;
            Alive = true;
            Hp = FishCombat.PlayerMaxHp;
            // Players are spread across four spawn points by id, e.g. id 6 takes point 2.
            int i = (int)(Server.LocalPlayerId % IslandParams.SpawnCount);
            var spawn = SpawnPoint.Get(World.Current ?? World.Home, i);
            // Without a spawn point the player respawns where they died, but still unfrozen.
            if (spawn != null && _motor != null) _motor.Teleport(spawn.transform.position, spawn.transform.rotation);
            if (_motor != null) _motor.Frozen = false;
            if (_look != null) _look.Frozen = false;
            GetComponent<WeaponController>()?.SetEnabled(true);
            Hud.DeathHide();
        }
    }
}
