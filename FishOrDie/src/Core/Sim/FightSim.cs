using System;
using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    /// <summary>The fight: phases from soaking to landing, fish runs from the hooked fish's
    /// profile, weight-scaled stamina, tension break and line out. The client drives it with
    /// real elapsed time; the same calls with fixed dt make the simulation replayable.
    /// Deterministic given the seed.
    /// </summary>
    public sealed class FightSim
    {
        private readonly System.Random _rng;

        // Wait-for-a-bite window (3–10 s), scaled per cast at StartSoaking.
        public const float MinBiteWaitS = 3f;
        public const float MaxBiteWaitS = 10f;
        public const float ApproachS      = 0.5f;
        public const float NibbleS        = 0.5f;
        public const float HookAnswerTimeoutS = 3f;
        public const float ReelSpeed      = 3f;   // m/s of line in at full reel
        public const float StripSpeed     = 2f;   // m/s line-out
        public const float LandDistance   = 2f;
        public const float MaxLineOut     = 40f;
        public const float SnapAfterS     = 0.5f;
        public const float HooksetWindowS = 1f;

        public FightPhase Phase { get; private set; }
        public float Tension   { get; private set; }             // above 1 strains the line
        /// <summary>Stamina per kilogram of fish.</summary>
        public const float StaminaPerKg   = 2f;
        /// <summary>Tension factor at full reel over the bare pull.</summary>
        public const float ReelTensionMultiplier = 1.6f;
        public const float IdlePull   = 0.15f;
        public const float RunPullMin = 0.45f;
        public const float RunPullMax = 0.85f;
        public float Stamina   { get; private set; }
        public float MaxStamina { get; private set; }
        public float Stamina01 => MaxStamina > 0 ? System.Math.Max(0f, Stamina / MaxStamina) : 0f;
        public float LineOut   { get; private set; }
        public float HeadingRad { get; private set; }            // fish bearing off the cast axis
        /// <summary>Signed line feed rate this tick (m/s) — the sim's actual per-tick line-out
        /// change (reel takes, runs strip).</summary>
        public float LineRateMps { get; private set; }
        public bool  Running   { get; private set; }
        /// <summary>Time since the fish was hooked.</summary>
        public float ElapsedFightS { get; private set; }
        /// <summary>True once the hooked fish is spent: dead, or out of stamina.</summary>
        public bool Spent => Phase == FightPhase.Hooked && (Dead || Stamina <= 0f);
        /// <summary>Set by Kill: the fish no longer runs or tires, and the short-fight guard
        /// no longer holds it off.</summary>
        public bool Dead       { get; private set; }
        public float WeightKg  { get; private set; }
        public FishClass Class { get; private set; }             // the hooked fish's class
        /// <summary>The behaviour profile the client drew for the hooked fish (species data on the
        /// game path; the ForClass mapping otherwise).</summary>
        public FightProfile Profile { get; private set; }

        /// <summary>Rod-side load in newtons: the fish's pull force (weight^0.75·g·power in a run,
        /// 0.3 of that while resting, less for spent, dead or dead-weight fish), scaled by reel
        /// effort like the tension.</summary>
        public float LoadN      { get; private set; }
        /// <summary>LoadN as a fraction of the rod's rating, capped at 1.2; 0 for a rating
        /// that is not positive.</summary>
        public float RodLoad01(float rodRatedN)
            => rodRatedN > 0f ? Math.Min(1.2f, LoadN / rodRatedN) : 0f;

        /// <summary>Seconds the fight must at least run before a live fish can be landed
        /// (scales with weight).</summary>
        public float MinFightS { get; private set; }

        private readonly System.Collections.Generic.List<FightEvent> _events = new System.Collections.Generic.List<FightEvent>();
        public System.Collections.Generic.IReadOnlyList<FightEvent> Events => _events;

        private float _biteWait, _timer, _overTension, _runTimer, _headingTarget;
        private bool _reeledInHookset;

        public const float MaxHeadingRad = 1.4137167f; // ~81°
        private const float G = 9.81f;                 // gravity, m/s²

        public FightSim(int seed, float castDistance)
        {
            _rng = new System.Random(seed);
            // The cast distance is clamped to 2–40 m, so a zero or negative cast still leaves line
            // out.
            LineOut = Math.Min(MaxLineOut, Math.Max(2f, castDistance));
            StartSoaking(1f);
        }

        private double U() => _rng.NextDouble();

        /// <summary>biteWaitScale multiplies the drawn bite wait (floored at 0.1).</summary>
        public void StartSoaking(float biteWaitScale = 1f)
        {
            Phase = FightPhase.Soaking;
            // Example: a draw of 0.5 gives 3 + 7·0.5 = 6.5 s, and a scale of 0.5 makes that 3.25
            // s. A scale of zero or less is floored to 0.1, so the wait never collapses to
            // nothing.
            _biteWait = (float)(MinBiteWaitS + (MaxBiteWaitS - MinBiteWaitS) * U()) * Math.Max(0.1f, biteWaitScale);
            _timer = 0f;
            Tension = 0f;
            LoadN = 0f;
            Running = false;
        }

        public void ForceBite()
        {
            if (Phase == FightPhase.Soaking) _biteWait = 0f;
        }

        public void Hook(float weightKg, FishClass cls) => Hook(weightKg, cls, FightProfile.ForClass(cls));

        /// <summary>Hooks a fish with the behaviour profile the client drew for it; the
        /// two-argument overload uses the class's profile.</summary>
        public void Hook(float weightKg, FishClass cls, FightProfile profile)
        {
            Profile = profile;
            _events.Clear();
            // The weight is floored at 0.05 kg so that stamina, the fight minimum and the pull
            // maths never see zero.
            WeightKg = Math.Max(0.05f, weightKg);
            Class = cls;
            // Junk gets no stamina. That makes Running false and skips the stamina drain in
            // TickFight.
            MaxStamina = cls == FishClass.Junk ? 0f : WeightKg * StaminaPerKg;
            Stamina = MaxStamina;
            Dead = false;
            // The extra 0.05 s keeps the landing guard alive through the tick on which MinFightS
            // would otherwise just be reached.
            MinFightS = Economy.MinFightMs(Economy.KgToGrams(WeightKg)) / 1000f + 0.05f;
            Phase = FightPhase.Hooked;
            _timer = 0f;
            _overTension = 0f;
            _reeledInHookset = false;
            ElapsedFightS = 0f;
            HeadingRad = 0f;
            // The first bearing target falls within ±0.4π (±72°) of the cast axis.
            _headingTarget = (float)((U() - 0.5) * Math.PI * 0.8);
            LineRateMps = 0f;
            Running = MaxStamina > 0f; // junk never runs
            _runTimer = RunLength();
            _events.Add(FightEvent.Hooked);
            if (Running) _events.Add(FightEvent.RunStart);
        }

        public void HookFailed()
        {
            // Only a bite still waiting for an answer can be missed. Any other phase leaves the
            // sim untouched.
            if (Phase != FightPhase.WaitingForHook && Phase != FightPhase.Nibbling) return;
            _events.Add(FightEvent.GotAway);
            StartSoaking(1f);
        }

        /// <summary>Rod-help damage: stamina drained as a fraction of the fish's full stamina
        /// bar so it means the same at any weight. Called once per tick, dt-scaled.</summary>
        public void ApplyHelperDamage(float hpFractionLost)
        {
            if (Phase != FightPhase.Hooked || MaxStamina <= 0f) return;
            Stamina = Math.Max(0f, Stamina - hpFractionLost * MaxStamina);
        }

        public void Kill()
        {
            if (Phase != FightPhase.Hooked) return;
            Dead = true;
            Stamina = 0f;
            Running = false;
            // Keeps the early-reel check from voiding a killed fish.
            _reeledInHookset = true;
        }

        public void Tick(float dt, bool reeling) => Tick(dt, reeling ? 1f : 0f);

        /// <summary>dt is real elapsed seconds; reel01 is the reel effort, clamped to [0,1].</summary>
        public void Tick(float dt, float reel01)
        {
            // Events hold only what happened on this tick, so readers must collect them before the
            // next Tick. A dt of zero or less still clears them.
            _events.Clear();
            if (dt <= 0f) return;
            reel01 = reel01 < 0f ? 0f : reel01 > 1f ? 1f : reel01;
            bool reeling = reel01 > 0f;
            switch (Phase)
            {
                case FightPhase.Soaking:
                    Tension = reeling ? 0.1f : 0f;
                    if (reeling) LineOut = Math.Max(0f, LineOut - ReelSpeed * reel01 * dt);
                    _timer += dt;
                    // No bite comes while the line is reeled in to 2 m or less. The timer keeps
                    // running, so a bite follows as soon as line is let out.
                    if (_timer >= _biteWait && LineOut > LandDistance)
                    { Phase = FightPhase.Approaching; _timer = 0f; }
                    break;
                case FightPhase.Approaching:
                    _timer += dt;
                    if (_timer >= ApproachS) { Phase = FightPhase.Nibbling; _timer = 0f; _events.Add(FightEvent.Bite); }
                    break;
                case FightPhase.Nibbling:
                    Tension = 0.2f + 0.1f * (float)Math.Sin(_timer * 40f); // little tugs
                    _timer += dt;
                    if (_timer >= NibbleS) { Phase = FightPhase.WaitingForHook; _timer = 0f; }
                    break;
                case FightPhase.WaitingForHook:
                    _timer += dt;
                    if (_timer >= HookAnswerTimeoutS) HookFailed(); // sat on the bite too long
                    break;
                case FightPhase.Hooked:
                    TickFight(dt, reel01);
                    break;
            }
        }

        private void TickFight(float dt, float reel01)
        {
            bool reeling = reel01 > 0f;
            ElapsedFightS += dt;
            _timer += dt;

            if (Dead)
            {
                Running = false; // the fish just sinks
            }
            else if (MaxStamina > 0f && Stamina > 0f)
            {
                _runTimer -= dt;
                if (_runTimer <= 0f)
                {
                    // Each re-roll nudges the target by up to ±0.45π and clamps it to
                    // ±MaxHeadingRad.
                    _headingTarget = Math.Max(-MaxHeadingRad, Math.Min(MaxHeadingRad, _headingTarget + (float)((U() - 0.5) * Math.PI * 0.9)));
                    bool wasRunning = Running;
                    // After each run or rest the fish runs again with 75% odds. Otherwise it rests
                    // for 0.5–1.5 s.
                    Running = U() < 0.75;
                    _runTimer = Running ? RunLength() : (float)(0.5 + U() * 1.0);
                    if (Running && !wasRunning) _events.Add(FightEvent.RunStart);
                }
            }
            else if (Running)
            {
                Running = false;
                _events.Add(FightEvent.Spent);
            }

            // How hard the fish pulls within the run band, saturating at 1.
            float demand = Math.Min(WeightKg * Profile.Power / 10f, 1f);
            float pull = Running ? RunPullMin + (RunPullMax - RunPullMin) * demand : IdlePull;
            // At full reel the tension is pull·1.6, so a run pull above 0.625 exceeds 1 and
            // strains the line.
            Tension = pull * (1f + 0.6f * reel01);
            // Pull force in newtons: weight^0.75·g·power in a run, 0.3 of it at rest; dead,
            // dead-weight and spent fish drag a fixed share of their weight.
            float runForce = (float)Math.Pow(WeightKg, 0.75) * G * Profile.Power;
            float pullForce = Dead ? WeightKg * G * 0.05f
                : Profile.Style == FightStyle.DeadWeight ? WeightKg * G * 0.25f
                : Spent ? WeightKg * G * 0.1f
                : !Running ? runForce * 0.3f : runForce;
            LoadN = pullForce * (1f + 0.6f * reel01);
            // Any reel input during the fight, even late, counts toward the hookset check that
            // follows.
            if (reeling) _reeledInHookset = true;

            if (MaxStamina > 0f && !Dead)
            {
                // Tension above 0.4 drains stamina by the tension per second, and a run drains
                // another 0.5 per second. Slack below 0.2 recovers 0.3 per second.
                if (Tension > 0.4f) Stamina -= Tension * dt;
                if (Running) Stamina -= 0.5f * dt;
                if (Tension < 0.2f) Stamina = Math.Min(MaxStamina, Stamina + 0.3f * dt);
                if (Stamina < 0f) Stamina = 0f;
            }

            // No reel within the hookset window — the fish is lost.
            if (ElapsedFightS >= HooksetWindowS && !_reeledInHookset)
            { _events.Add(FightEvent.HookPulled); StartSoaking(1f); return; }

            // Fish drifts off the cast axis: the bearing turns toward its target, faster in a
            // run, slower on a long line.
            float turnRate = (Running ? (Profile.RunSpeedMps > 0f ? Profile.RunSpeedMps : StripSpeed) : 0.6f) * dt / Math.Max(1f, LineOut);
            float hd = _headingTarget - HeadingRad;
            HeadingRad += Math.Max(-turnRate, Math.Min(turnRate, hd));

            // Line out: reeling takes line in unless the tension is over the break edge; a
            // running fish under high tension strips line, half as fast against the reel.
            float prevOut = LineOut;
            // Over the break edge the reel cannot gain line, so only the snap timer decides the
            // outcome.
            if (reeling && Tension <= 1f) LineOut -= ReelSpeed * reel01 * dt;
            float strip = Profile.RunSpeedMps > 0f ? Profile.RunSpeedMps : StripSpeed;
            if (Running && Tension > 0.7f && !reeling) LineOut += strip * dt;           // bolts, unreeled
            if (Running && Tension > 0.7f && reeling) LineOut += strip * 0.5f * dt;     // drag cedes half to the fish
            LineOut = Math.Max(0f, Math.Min(MaxLineOut, LineOut));
            // Short-fight guard: a live fish can't be brought in before MinFightS.
            if (!Dead && ElapsedFightS < MinFightS && LineOut < LandDistance + 0.3f)
                LineOut = LandDistance + 0.3f;
            // This is measured after every clamp, so it reports the real change rather than the
            // commanded one.
            LineRateMps = (LineOut - prevOut) / dt;

            // The line snaps once tension stays over 1 for SnapAfterS; the overage bleeds off
            // at twice the rate while under.
            if (Tension > 1f) _overTension += dt; else _overTension = Math.Max(0f, _overTension - dt * 2f);
            if (_overTension >= SnapAfterS)
            {
                _events.Add(FightEvent.Snap);
                Phase = FightPhase.Lost;
                Tension = 0f;
                LoadN = 0f;
                return;
            }
            // The snap check runs first, so a line that snaps on the same tick is lost, not
            // landed.
            if (LineOut <= LandDistance)
            {
                Phase = FightPhase.Landed;
                Tension = 0f;
                LoadN = 0f;
                Running = false;
                _events.Add(FightEvent.Landed);
            }
        }

        private float RunLength()
        {
            // Drawn from the profile's run length range.
            return (float)(Profile.RunMinS + (Profile.RunMaxS - Profile.RunMinS) * U());
        }

        /// <summary>The fish's offset from the angler: the cast bearing turned by the heading,
        /// at the line-out range.</summary>
        public void FishOffset(float castDirX, float castDirZ, out float x, out float z)
        {
            // Atan2(x, z) measures the bearing from +z toward +x, which matches the Sin/Cos for
            // x/z below.
            double toward = Math.Atan2(castDirX, castDirZ) + HeadingRad;
            x = (float)(Math.Sin(toward) * LineOut);
            z = (float)(Math.Cos(toward) * LineOut);
        }
    }
}
