using System.Collections;
using UnityEngine;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using FishOrDie.Core.Sim.Launch;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Unattended fishing for test runs: walks to the nearest fishing spot, casts, forces a bite,
    /// plays the fight, then grabs or shoots the fish nearby. On with LaunchArgs.AutoFish or Enabled.
    /// </summary>
    public class AutoAngler : MonoBehaviour
    {
        public static bool Enabled;
        FishingController _fc;
        PlayerMotor _motor;
        WeaponController _weapons;
        PlayerLook _look;
        Coroutine _loop;

        void Awake()
        {
            _fc = GetComponent<FishingController>();
            _motor = GetComponent<PlayerMotor>();
            _weapons = GetComponent<WeaponController>();
            _look = GetComponent<PlayerLook>();
            if (LaunchArgs.AutoFish) Enabled = true;
        }

        void Update()
        {
            // The coroutine starts or stops the frame after Enabled changes.
            if (Enabled && _loop == null) _loop = StartCoroutine(Run());
            if (!Enabled && _loop != null)
            {
                StopCoroutine(_loop);
                _loop = null;
                // Releases the reel input left set by a loop that was stopped mid-fight.
                _fc.SetReeling(null);
            }
        }

        IEnumerator Run()
        {
            yield return new WaitForSeconds(0.5f);
            while (Enabled)
            {
                // Walk to water if we're dry.
                var spot = FishingSpot.Nearest(transform.position, 500f);
                if (spot != null && (new Vector3(spot.transform.position.x, 0, spot.transform.position.z)
                        - new Vector3(transform.position.x, 0, transform.position.z)).magnitude > 10f)
                {
                    var dir = new Vector3(spot.transform.position.x, 0, spot.transform.position.z)
                        - new Vector3(transform.position.x, 0, transform.position.z);
                    // Stand on dry ground facing the lure spot, or the first cast just
                    // scuffs against the shore.
                    var dry = spot.transform.position - dir.normalized * 3f;
                    // Standing height is at least 1 m plus 1.2 m of clearance, so a spot at sea
                    // level puts the player at y 2.2.
                    dry.y = Mathf.Max(1f, dry.y) + 1.2f;
                    _motor.Teleport(dry, Quaternion.LookRotation(dir.normalized, Vector3.up));
                    yield return new WaitForSeconds(0.3f);
                }
                if (_fc.Phase == CastPhase.Idle)
                {
                    // Aim past the spot and a little up so the cast carries out to it.
                    if (spot != null && _look != null)
                    {
                        var toSpot = new Vector3(spot.transform.position.x, 0, spot.transform.position.z)
                            - new Vector3(transform.position.x, 0, transform.position.z);
                        _look.AimAt(spot.transform.position + toSpot.normalized * 12f + Vector3.up * 2f);
                    }
                    _fc.BeginCharge();
                    yield return new WaitForSeconds(0.7f);
                    _fc.ReleaseCast();
                }
                var t = 0f;
                // Each wait is capped so a stuck phase cannot hang the loop: 10 s flying, 12 s
                // soaking, 20 s reeling in, 3 s landing.
                while (_fc.Phase == CastPhase.Flying && t < 10f) { t += Time.deltaTime; yield return null; }
                if (_fc.Phase == CastPhase.Soaking)
                {
                    yield return new WaitForSeconds(1.5f);
                    // Forcing the bite after 1.5 s keeps test runs from waiting on a random bite.
                    _fc.DebugForceBite();
                }
                t = 0f;
                while (_fc.Phase == CastPhase.Soaking && t < 12f) { t += Time.deltaTime; yield return null; }
                // Hold for the whole fight — reeling a fish takes a while at these bite weights.
                var decideIn = 0f; var reel = true;
                while (_fc.Phase == CastPhase.Fighting)
                {
                    var f = _fc.Fight;
                    decideIn -= Time.deltaTime;
                    // Only switch a few times a second — scripting it raw oscillates at 50 Hz.
                    // Reel while the tension is safe and stop when it nears the break; once stopped,
                    // wait until it has dropped well back before reeling again. Always reel in the
                    // first half second and once the fish is spent.
                    if (decideIn <= 0f)
                    {
                        // Decisions are made every 0.25 s, four times a second.
                        decideIn = 0.25f;
                        // While reeling, tension is rescaled by 1/1.6, and the test multiplies it
                        // back. Reeling therefore stops once raw tension reaches 0.95 and resumes
                        // once it falls below 0.95 again.
                        var tn = reel ? f.Tension / 1.6f : f.Tension;
                        reel = f.ElapsedFightS < 0.5f || f.Spent || tn * 1.6f < 0.95f;
                    }
                    _fc.SetReeling(reel);
                    yield return null;
                }
                _fc.SetReeling(null);
                // Back to soaking after the fight: reel the line in.
                if (_fc.Phase == CastPhase.Soaking) { _fc.SetReeling(true); t = 0f; while (_fc.Phase == CastPhase.Soaking && t < 20f) { t += Time.deltaTime; yield return null; } _fc.SetReeling(null); }
                if (_fc.Phase == CastPhase.Landing) { t = 0f; while (_fc.Phase == CastPhase.Landing && t < 3f) { t += Time.deltaTime; yield return null; } }
                yield return FightLandedFish();
                yield return new WaitForSeconds(2f);
            }
            _loop = null;
        }

        /// <summary>Grab the nearest grabbable fish or shoot the others, for up to about 30 s.
        /// Does nothing without a spawner or with fewer than two weapon slots.</summary>
        IEnumerator FightLandedFish()
        {
            if (_weapons == null || FishSpawner.I == null || _weapons.Slots.Count < 2) yield break;
            var server = GameSession.I != null ? GameSession.I.Server : null;
            float budget = 30f;
            while (budget > 0f && Enabled)
            {
                FishAgent target = null;
                // Only fish closer than 25 m are considered.
                var bd = 25f;
                foreach (var kv in FishSpawner.I.Agents)
                {
                    var f = kv.Value;
                    if (f == null || !f.gameObject.activeSelf || f.State == FishAgentState.Grabbed
                        || f.State == FishAgentState.Escaped) continue;
                    var d = Vector3.Distance(f.transform.position, transform.position);
                    if (d < bd) { bd = d; target = f; }
                }
                if (target == null) break;
                if (target.CanGrab)
                {
                    // Walk right up first — grabs are range-capped.
                    if (bd > 3f)
                    {
                        var t = target.transform.position;
                        var dir = t - transform.position; dir.y = 0;
                        var dry = t - dir.normalized * 1.5f; dry.y = transform.position.y;
                        _motor.Teleport(dry, Quaternion.LookRotation(dir.normalized, Vector3.up));
                        yield return null;
                    }
                    target.OnGrabRequested();
                    server?.GrabFish(target.FishId);
                    float w = 0f;
                    // Waits up to 2 s for the grabbed fish to disappear, charging that time
                    // against the 30 s budget.
                    while (target != null && target.gameObject.activeSelf && w < 2f) { w += Time.deltaTime; budget -= Time.deltaTime; yield return null; }
                }
                else
                {
                    // Swap from the rod to the weapon in slot 1 before shooting.
                    if (_weapons.HoldingRod) { _weapons.Equip(1); yield return null; }
                    _look?.AimAt(target.transform.position + Vector3.up * 0.12f);
                    // Clearing target makes the next pass pick the nearest fish again, so one that
                    // dies or moves is not chased.
                    if (_weapons.FireOnce()) { yield return new WaitForSeconds(0.22f); budget -= 0.22f; target = null; }
                    else
                    {
                        if (_weapons.Mag <= 0 && !_weapons.Reloading) _weapons.Reload();
                        yield return new WaitForSeconds(0.3f); budget -= 0.3f;
                    }
                }
            }
            // Puts the rod back so the next cast in Run can start.
            if (!_weapons.HoldingRod) _weapons.Equip(0);
        }
    }
}
