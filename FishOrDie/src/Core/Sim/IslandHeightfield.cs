/*
 * Samples a seeded island heightfield and derives ground data from it, runs a pinned rope, and
 * builds sound effects as raw sample arrays. In IslandShape, Height is the base sample.
 * Normalised, IsLand, SlopeDeg and Splat all call it, so one Splat call costs five Height
 * evaluations. RopeSim keeps node positions and previous positions, and its velocities are implied
 * by their difference. Reset or ResetAlong should run before the first Step, because Step moves
 * the pins from the stored ends toward the new ones. Each substep of Step runs Integrate, pins the
 * ends, runs Constrain passes, then runs Floor. Every Synth method allocates and fills a fresh
 * buffer on each call.
 */
using System;
using FishOrDie.Rules;

namespace FishOrDie.Core.Sim
{
    /// <summary>
    /// The island's base shape over a 280 m square: a dome out to the shore
    /// radius, the seabed shelf beyond it, the knolls, surface noise, the
    /// biome's channels and the levelled pad, sampled at any world (x, z).
    /// </summary>
    public static class IslandShape
    {
        public const float SizeM = 280f;
        public const float SeaLevel = 0f;
        public const float SeabedM = -4f;
        /// <summary>
        /// Height's dome falls to zero at this radius, with zero slope there.
        /// </summary>
        public const float ShoreRadiusM = 40f;
        public const float SeabedRadiusM = 65f;
        /// <summary>
        /// With HeightRangeM, this sets the Normalised mapping: a height of -36 m gives 0 and +26 m
        /// gives 1.
        /// </summary>
        public const float FloorM = -36f;
        public const float HeightRangeM = 62f;
        /// <summary>
        /// Height takes its noise amplitude from the biome profile. In Splat this constant is the
        /// width of the sand-to-grass fade above SandTopM.
        /// </summary>
        public const float NoiseAmpM = 1.2f;
        public const float NoiseFreq = 0.05f;
        /// <summary>
        /// Over this distance outside the pad rectangle, the pad's levelling fades from full to
        /// none.
        /// </summary>
        public const float PadBlendM = 3f;
        /// <summary>
        /// Wet sand fades out between sea level and this height in Splat.
        /// </summary>
        public const float WetTopM = 0.3f;

        /// <summary>Terrain height in metres at world (x, z).</summary>
        public static float Height(in IslandParams p, float x, float z)
        {
            // The radius used by every radial term below is the plain distance from the origin,
            // reshaped by WaterDepth for this seed, so the coast is not a circle.
            float r = WaterDepth.ProfileRadius(p.Seed, x, z, (float)Math.Sqrt(x * x + z * z));
            float t = Clamp01(r / ShoreRadiusM);
            // (1 - t²)² gives PeakM at the centre and 0 from the shore outward. For example, t =
            // 0.5 gives 0.75² = 0.5625 × PeakM.
            float dome = p.PeakM * (1f - t * t) * (1f - t * t);
            // Subtracts the depth WaterDepth gives for this radius, so the shelf adds to the dome
            // rather than replacing it.
            float shelf = -WaterDepth.AtRadius(r, WaterDepth.FalloffM);

            float kx = x - p.KnollX;
            float kz = z - p.KnollZ;
            // A Gaussian bump. At one sigma from its centre it reaches exp(-0.5) ≈ 0.61 of
            // KnollHeightM.
            float knoll = p.KnollHeightM * (float)Math.Exp(-(kx * kx + kz * kz) / (2f * p.KnollSigmaM * p.KnollSigmaM));
            // A second-knoll height of zero or less skips the second bump entirely.
            if (p.Knoll2HeightM > 0f)
            {
                float k2x = x - p.Knoll2X;
                float k2z = z - p.Knoll2Z;
                knoll += p.Knoll2HeightM * (float)Math.Exp(-(k2x * k2x + k2z * k2z) / (2f * p.Knoll2SigmaM * p.Knoll2SigmaM));
            }

            BiomeProfile bp = p.Profile;
            // Knolls fade out between r = 30 and 39 m, so they are gone before the 40 m shore.
            knoll *= 1f - SmoothStep(30f, 39f, r);
            // 1 - t is 1 at the centre. Noise is at full weight for r ≤ 6 m (t ≤ 0.15) and absent
            // for r ≥ 18 m (t ≥ 0.45).
            float inland = SmoothStep(0.55f, 0.85f, 1f - t);
            // Fbm's 0..1 output is remapped to -1..1, so the noise raises and lowers the surface
            // equally.
            float noise = (Fbm(x * NoiseFreq, z * NoiseFreq, 3, p.NoiseSeed) * 2f - 1f) * bp.NoiseAmpM * inland;
            float h = dome + shelf + knoll + noise;

            if (bp.ChannelDepthM > 0f)
            {
                // Low-frequency two-octave noise whose 0.5 contour traces the channel lines.
                float c = Fbm(x * 0.045f, z * 0.045f, 2, p.ChannelSeed);
                // band is 1 where the noise is within 0.02 of 0.5, falling to 0 at a distance of
                // 0.07. This gives thin winding valleys rather than blotches.
                float band = 1f - SmoothStep(0.02f, 0.07f, Math.Abs(c - 0.5f));
                float sx = x - p.SpawnCenterX;
                float sz = z - p.SpawnCenterZ;
                // The channel mask is zero within 8 m of the spawn centre, full past 14 m, and
                // fades out between r = 26 and 33 m. The spawn cove and the outer slope are never
                // cut.
                float mask = SmoothStep(8f, 14f, (float)Math.Sqrt(sx * sx + sz * sz)) * (1f - SmoothStep(26f, 33f, r));
                h -= bp.ChannelDepthM * band * mask;
            }

            // Level the pad: distance outside its rotated rectangle blends
            // the terrain toward the pad height.
            float dx = x - p.PadCenterX;
            // The pad blend is applied last, so it overrides the dome, knolls, noise and channels
            // on and near the pad.
            float dz = z - p.PadCenterZ;
            // Rotates the offset from the pad centre by the pad's yaw, so the rectangle test below
            // runs in the pad's own axes.
            double yaw = p.PadYawDeg * (Math.PI / 180.0);
            float cos = (float)Math.Cos(yaw);
            float sin = (float)Math.Sin(yaw);
            float lx = dx * cos - dz * sin;
            float lz = dx * sin + dz * cos;
            // ox and oz are how far the point lies past each half extent. Both are 0 inside the
            // rectangle, so outside measures the distance to its nearest edge or corner.
            float ox = Math.Max(Math.Abs(lx) - p.PadHalfW, 0f);
            float oz = Math.Max(Math.Abs(lz) - p.PadHalfD, 0f);
            float outside = (float)Math.Sqrt(ox * ox + oz * oz);
            // Inside the rectangle pad = 1, so h becomes PadHeightM exactly. At 1.5 m outside pad
            // = 0.5, a half-way blend, and from 3 m out the terrain is untouched.
            float pad = 1f - SmoothStep(0f, PadBlendM, outside);
            h += (p.PadHeightM - h) * pad;
            return h;
        }

        /// <summary>Height mapped from <see cref="FloorM"/>..+<see cref="HeightRangeM"/> to 0..1.</summary>
        public static float Normalised(in IslandParams p, float x, float z) =>
            Clamp01((Height(in p, x, z) - FloorM) / HeightRangeM);

        /// <summary>
        /// The test is strict, so a height of exactly 0 counts as water.
        /// </summary>
        public static bool IsLand(in IslandParams p, float x, float z) =>
            Height(in p, x, z) > SeaLevel;

        /// <summary>Slope in degrees from central differences one metre apart.</summary>
        public static float SlopeDeg(in IslandParams p, float x, float z)
        {
            // Each difference spans exactly 1 m, so it is already the gradient in metres per metre
            // along that axis.
            float gx = Height(in p, x + 0.5f, z) - Height(in p, x - 0.5f, z);
            float gz = Height(in p, x, z + 0.5f) - Height(in p, x, z - 0.5f);
            // The angle whose tangent is the gradient magnitude: a gradient of 1 gives 45°.
            return (float)(Math.Atan(Math.Sqrt(gx * gx + gz * gz)) * (180.0 / Math.PI));
        }

        /// <summary>Blend weights of the four ground layers at (x, z); they sum to one.</summary>
        public static void Splat(in IslandParams p, float x, float z,
            out float sand, out float grass, out float rock, out float wet)
        {
            float h = Height(in p, x, z);
            float slope = SlopeDeg(in p, x, z);
            // n, in -1..1, jitters every threshold below, so layer borders wander instead of
            // following contour lines.
            float n = Fbm(x * 0.07f, z * 0.07f, 2, p.NoiseSeed + 7) * 2f - 1f;
            BiomeProfile bp = p.Profile;

            // The rock weight is the stronger of a slope test and a height test. The slope band is
            // 12° wide and the height band 2 m, both shifted by the noise.
            float r = Math.Max(
                SmoothStep(bp.RockSlopeDeg + n * 6f, bp.RockSlopeDeg + 12f + n * 6f, slope),
                SmoothStep(bp.RockHeightM + n, bp.RockHeightM + 2f + n, h));
            // Sand is only what rock leaves, and only below SandTopM, fading out over the next 1.2
            // m.
            float s = (1f - r) * (1f - SmoothStep(bp.SandTopM + n * 0.5f, bp.SandTopM + NoiseAmpM + n * 0.5f, h));
            // Wet is cut out of the sand near sea level and fades out over 0.3 m of height. After
            // s -= w, sand plus wet still equals the original sand share.
            float w = s * (1f - SmoothStep(0f, WetTopM, h + n * 0.15f));
            s -= w;
            // Grass takes whatever share the other three leave.
            float g = Math.Max(0f, 1f - r - s - w);

            float sum = r + s + w + g;
            if (sum <= 0f)
            {
                sand = 1f;
                grass = 0f;
                rock = 0f;
                wet = 0f;
                return;
            }
            // Dividing by the sum keeps the four weights summing to one despite rounding.
            sand = s / sum;
            grass = g / sum;
            rock = r / sum;
            wet = w / sum;
        }

        static float Hash(int x, int z, int seed)
        {
            // Mixes the lattice coordinates and the seed with multiplies and xor-shifts. Clearing
            // the sign bit and dividing by int.MaxValue gives a value in 0..1.
            int h = x * 374761393 + z * 668265263 + seed * 1274126177;
            h = (h ^ (h >> 13)) * 1274126177;
            return ((h ^ (h >> 16)) & int.MaxValue) / (float)int.MaxValue;
        }

        static float ValueNoise(float x, float z, int seed)
        {
            // Floor, not a cast, so negative coordinates land in the cell below. For example, -0.3
            // gives cell -1 with fx = 0.7.
            int ix = (int)Math.Floor(x);
            int iz = (int)Math.Floor(z);
            float fx = x - ix;
            float fz = z - iz;
            // The smoothstep fade has zero slope at cell edges, so the noise has no creases along
            // lattice lines.
            float ux = fx * fx * (3f - 2f * fx);
            float uz = fz * fz * (3f - 2f * fz);
            float v00 = Hash(ix, iz, seed);
            float v10 = Hash(ix + 1, iz, seed);
            float v01 = Hash(ix, iz + 1, seed);
            float v11 = Hash(ix + 1, iz + 1, seed);
            // Bilinear blend of the four corner hashes, using the faded weights.
            return Lerp(Lerp(v00, v10, ux), Lerp(v01, v11, ux), uz);
        }

        /// <summary>Fractal value noise in 0..1.</summary>
        public static float Fbm(float x, float z, int octaves, int seed)
        {
            float sum = 0f;
            float amp = 0.5f;
            float freq = 1f;
            float norm = 0f;
            // Each octave halves the amplitude and multiplies the frequency by 2.1. The per-octave
            // offsets stop every octave's lattice from lining up at the origin.
            for (int o = 0; o < octaves; o++)
            {
                sum += ValueNoise(x * freq + 17.3f * o, z * freq - 9.1f * o, seed) * amp;
                norm += amp;
                amp *= 0.5f;
                freq *= 2.1f;
            }
            // Dividing by the summed amplitudes keeps the result in 0..1: three octaves give norm
            // = 0.875. Zero octaves return 0.
            return norm > 0f ? sum / norm : 0f;
        }

        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;

        public static float SmoothStep(float edge0, float edge1, float v)
        {
            // Returns 0 at or below edge0 and 1 at or above edge1, with a cubic ease between.
            // Every fade in Height and Splat goes through it.
            float t = Clamp01((v - edge0) / (edge1 - edge0));
            return t * t * (3f - 2f * t);
        }
    }

    /// <summary>
    /// A Verlet line of nodes between two pinned ends, relaxed by distance
    /// constraints and optionally held above a floor.
    /// </summary>
    public sealed class RopeSim
    {
        /// <summary>
        /// 40 links, so 41 nodes.
        /// </summary>
        public const int DefaultSegments = 40;
        public const float MaxLength = 40f;
        /// <summary>
        /// The longest substep. Step splits a frame into pieces no longer than this.
        /// </summary>
        public const float MaxSubstepS = 1f / 120f;
        /// <summary>
        /// With 1/120 s substeps, one Step simulates at most 0.1 s.
        /// </summary>
        const int MaxSubsteps = 12;

        public int Count => _pos.Length;

        /// <summary>Position of node i.</summary>
        public System.Numerics.Vector3 this[int i] => _pos[i];

        /// <summary>
        /// _prev holds each node one substep ago, so the difference is the node's velocity times
        /// _lastSub.
        /// </summary>
        readonly System.Numerics.Vector3[] _pos;
        readonly System.Numerics.Vector3[] _prev;
        /// <summary>
        /// The pin positions at the end of the last Step or Reset, from which the next Step
        /// interpolates.
        /// </summary>
        System.Numerics.Vector3 _head, _tail;

        /// <summary>Target distance the line is held to; may ease with length-out.</summary>
        public float RestLength { get; set; } = 6f;

        /// <summary>Per-second velocity damping.</summary>
        public float DragPerS = 1.5f;

        /// <summary>Fraction of world gravity the line feels.</summary>
        public float GravityScale = 0.6f;

        /// <summary>Constraint passes per substep, alternating direction.</summary>
        public int Iterations = 16;

        /// <summary>
        /// Floor height at (x, z); inner nodes below it are lifted onto it
        /// each substep. Null means no floor.
        /// </summary>
        public System.Func<float, float, float> FloorAt;

        /// <summary>Per-second damping of a floored node's sideways motion.</summary>
        public float FloorDragPerS = 30f;

        /// <summary>Seconds the last substep simulated, for start-of-frame velocity.</summary>
        float _lastSub = MaxSubstepS;

        /// <param name="segments">Links; node count is <paramref name="segments"/> + 1.</param>
        public RopeSim(int segments = DefaultSegments)
        {
            // Any segment count below 1 still gives two nodes, both pinned.
            int n = Math.Max(2, segments + 1);
            _pos = new System.Numerics.Vector3[n];
            _prev = new System.Numerics.Vector3[n];
        }

        /// <summary>Lays the line taut from <paramref name="head"/> to <paramref name="tail"/>.</summary>
        public void Reset(System.Numerics.Vector3 head, System.Numerics.Vector3 tail) =>
            Reset(head, tail, System.Numerics.Vector3.Zero, System.Numerics.Vector3.Zero);

        /// <summary>
        /// Lays the line along the segment so the next Verlet step continues each node
        /// at its velocity; a throw's rope already has momentum to carry.
        /// </summary>
        public void Reset(System.Numerics.Vector3 head, System.Numerics.Vector3 tail,
            System.Numerics.Vector3 headVel, System.Numerics.Vector3 tailVel)
        {
            for (int i = 0; i < _pos.Length; i++)
            {
                float t = i / (float)(_pos.Length - 1);
                _pos[i] = System.Numerics.Vector3.Lerp(head, tail, t);
                // Setting _prev one MaxSubstepS behind along the interpolated velocity lets the
                // first Integrate carry that velocity. This pairs with _lastSub = MaxSubstepS
                // below.
                _prev[i] = _pos[i]
                    - System.Numerics.Vector3.Lerp(headVel, tailVel, t) * MaxSubstepS;
            }
            _head = head;
            _tail = tail;
            _lastSub = MaxSubstepS;
            // The rest length starts as the straight span, at least 0.5 m, so the line begins
            // taut.
            RestLength = Math.Max(0.5f, System.Numerics.Vector3.Distance(head, tail));
        }

        /// <summary>
        /// Lays the nodes along a polyline, uniformly by length; the point count may
        /// differ from the node count and the shape is kept whatever it is.
        /// </summary>
        public void ResetAlong(System.Numerics.Vector3[] pts, int count)
        {
            // Fewer than two points leave the rope unchanged.
            if (count < 2) return;
            float total = 0f;
            // Total polyline length, which is spread evenly over the nodes.
            for (int i = 1; i < count; i++)
                total += System.Numerics.Vector3.Distance(pts[i - 1], pts[i]);
            int last = _pos.Length - 1;
            int seg = 1;
            float walked = 0f;
            for (int i = 0; i <= last; i++)
            {
                // Arc length for node i. With total 10 m and last = 40, node 20 sits 5 m along.
                float want = total * i / last;
                // walked is the length up to the start of segment seg. Since want only grows, seg
                // only moves forward, and the whole walk is a single pass over the points.
                while (seg < count - 1
                    && walked + System.Numerics.Vector3.Distance(pts[seg - 1], pts[seg]) < want)
                {
                    walked += System.Numerics.Vector3.Distance(pts[seg - 1], pts[seg]);
                    seg++;
                }
                float l = System.Numerics.Vector3.Distance(pts[seg - 1], pts[seg]);
                // Math.Min guards against rounding pushing want past the segment's end. A
                // zero-length segment just yields its end point.
                _pos[i] = l > 1e-6f
                    ? System.Numerics.Vector3.Lerp(pts[seg - 1], pts[seg],
                        Math.Min(1f, (want - walked) / l))
                    : pts[seg];
                // _prev equals _pos, so the laid-out rope starts at rest.
                _prev[i] = _pos[i];
            }
            // The end nodes are set exactly on the polyline ends, whatever rounding the walk left.
            _pos[0] = pts[0];
            _pos[last] = pts[count - 1];
            _prev[0] = _pos[0];
            _prev[last] = _pos[last];
            _head = _pos[0];
            _tail = _pos[last];
            _lastSub = MaxSubstepS;
            // The rest length is the path length, not the straight span, so the first Step keeps
            // the laid shape rather than pulling it taut.
            RestLength = Math.Max(0.5f, total);
        }

        /// <summary>Eases <see cref="RestLength"/> toward <paramref name="target"/> at <paramref name="rateMps"/>.</summary>
        public void EaseLength(float target, float dt, float rateMps)
        {
            float d = target - RestLength;
            float max = rateMps * dt;
            // Moves at most rateMps × dt and snaps once within reach. For example, rest 6, target
            // 10, rate 2 and dt 0.5 give 7.
            RestLength = Math.Abs(d) <= max ? target : RestLength + Math.Sign(d) * max;
        }

        /// <summary>Advances the line <paramref name="dt"/> seconds between pins moving head → tail.</summary>
        public void Step(float dt, System.Numerics.Vector3 head,
            System.Numerics.Vector3 tail, System.Numerics.Vector3 gravity)
        {
            // A zero or negative dt changes nothing, not even the stored pins.
            if (dt <= 0f) return;
            // Substeps are ceil(dt × 120), clamped to 1..12. dt = 1/60 gives 2 substeps of 1/120
            // s. dt = 0.25 gives 12 substeps of 1/120 s, simulating only 0.1 s.
            int sub = Math.Min(MaxSubsteps,
                Math.Max(1, (int)Math.Ceiling(dt / MaxSubstepS)));
            // Capped at MaxSubsteps substeps' worth, so a long frame cannot fling the line.
            float h = Math.Min(dt, MaxSubsteps * MaxSubstepS) / sub;
            // The target length of each link. All links share RestLength equally.
            float segLen = RestLength / (_pos.Length - 1);
            var h0 = _head;
            var t0 = _tail;
            for (int k = 1; k <= sub; k++)
            {
                // Pins move in even steps from last frame's ends to the new ones, so a fast hand
                // move is spread across the substeps instead of snapping.
                var headK = System.Numerics.Vector3.Lerp(h0, head, (float)k / sub);
                var tailK = System.Numerics.Vector3.Lerp(t0, tail, (float)k / sub);
                // Integrate leaves the ends alone, and they are then set to this substep's pins
                // before constraining.
                Integrate(h, gravity);
                _pos[0] = headK;
                _pos[_pos.Length - 1] = tailK;
                for (int i = 0; i < Iterations; i++)
                    Constrain(segLen, headK, tailK, (i & 1) == 1);
                // The floor runs after the constraints, so each substep ends with inner nodes on
                // or above it.
                if (FloorAt != null) Floor(h);
                // Integrate needs the previous substep's length to turn the stored displacement
                // back into velocity.
                _lastSub = h;
            }
            _head = head;
            _tail = tail;
        }

        void Integrate(float dt, System.Numerics.Vector3 gravity)
        {
            // dt / _lastSub rescales the last substep's displacement to this substep's length. The
            // second factor is the drag, clamped at 0. With DragPerS 1.5 and dt 1/120, it keeps
            // 0.9875.
            float drag = dt / _lastSub * Math.Max(0f, 1f - DragPerS * dt);
            // Verlet position form: the gravity displacement per substep is g × scale × dt².
            var grav = gravity * (GravityScale * dt * dt);
            for (int i = 1; i < _pos.Length - 1; i++)
            {
                // _prev takes the current position before the move, so the next step sees this
                // step's displacement.
                var v = (_pos[i] - _prev[i]) * drag;
                _prev[i] = _pos[i];
                _pos[i] += v + grav;
            }
        }

        void Constrain(float segLen, System.Numerics.Vector3 head,
            System.Numerics.Vector3 tail, bool backwards)
        {
            int last = _pos.Length - 1;
            for (int step = 0; step < last; step++)
            {
                // Backwards passes walk links from the tail end.
                int i = backwards ? last - 1 - step : step;
                var d = _pos[i + 1] - _pos[i];
                float len = d.Length();
                // Coincident nodes have no direction to push along and are left as they are.
                if (len < 1e-5f) continue;
                // diff is the fractional error. It is positive when the link is stretched, which
                // pulls the nodes together.
                float diff = (len - segLen) / len;
                // A link touching a pin moves only its free node, by the full error. When both
                // ends are pins (a two-node rope), the link is skipped. Free links split the error
                // half to each node.
                bool pinA = i == 0, pinB = i + 1 == last;
                if (pinA && pinB) continue;
                if (pinA) _pos[i + 1] -= d * diff;
                else if (pinB) _pos[i] += d * diff;
                else
                {
                    var half = d * (0.5f * diff);
                    _pos[i] += half;
                    _pos[i + 1] -= half;
                }
            }
            // Re-pins the ends after every pass.
            _pos[0] = head;
            _pos[last] = tail;
        }

        void Floor(float dt)
        {
            // With FloorDragPerS 30 and dt = 1/120, 0.75 of the sideways motion is kept. At dt ≥
            // 1/30 it stops dead.
            float keep = Math.Max(0f, 1f - FloorDragPerS * dt);
            for (int i = 1; i < _pos.Length - 1; i++)
            {
                float f = FloorAt(_pos[i].X, _pos[i].Z);
                if (_pos[i].Y >= f) continue;
                // Setting both Y values lifts the node and cancels its vertical velocity.
                _pos[i].Y = f;
                _prev[i].Y = f;
                // Rewriting _prev scales the sideways velocity by keep, without moving the node.
                _prev[i].X = _pos[i].X - (_pos[i].X - _prev[i].X) * keep;
                _prev[i].Z = _pos[i].Z - (_pos[i].Z - _prev[i].Z) * keep;
            }
        }

        /// <summary>0 slack …1 at (or stretched past) rest length.</summary>
        public float Tautness(System.Numerics.Vector3 head, System.Numerics.Vector3 tail)
        {
            float span = System.Numerics.Vector3.Distance(head, tail);
            // Span over rest, clamped to 0..1: span 3 with rest 6 gives 0.5. It uses the given
            // ends, not the node positions, and a rest length of zero or less counts as fully
            // taut.
            return RestLength > 0f ? Math.Max(0f, Math.Min(1f, span / RestLength)) : 1f;
        }
    }

    /// <summary>
    /// Sound effects computed in code: each call returns a mono waveform at
    /// <see cref="SampleRate"/>, ready to be wrapped in a clip.
    /// </summary>
    public static class Synth
    {
        /// <summary>
        /// Every buffer holds seconds × 22050 samples, truncated.
        /// </summary>
        public const int SampleRate = 22050;

        const double Tau = 2 * Math.PI;

        static float[] Buffer(float seconds) =>
            new float[(int)(seconds * SampleRate)];

        public static float[] Sea(int seed = 9)
        {
            // Noise passes through two one-pole low-pass filters in series, giving a soft rumble.
            // Two slow sines, at 6 s and 2.3 s periods, swell its loudness.
            float[] a = Buffer(6.5f);
            var rng = new System.Random(seed);
            float x = 0, y = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                float n = (float)(rng.NextDouble() * 2 - 1);
                x += (n - x) * 0.05f;
                y += (x - y) * 0.08f;
                double swell = .55 + .30 * Math.Sin(Tau * t / 6)
                             + .15 * Math.Sin(Tau * t / 2.3 + 1);
                a[i] = y * (float)swell * 2.2f;
            }
            // The last half second is crossfaded into the first, and that first half second is then
            // cut, so the 6 s clip loops without a click at the seam.
            int fade = SampleRate / 2;
            for (int i = 0; i < fade; i++)
            {
                float w = (float)i / fade;
                int j = a.Length - fade + i;
                // w rises from 0 to 1, so the final sample is almost a[fade - 1], the sample just
                // before a[fade], where the returned array starts.
                a[j] = a[j] * (1 - w) + a[i] * w;
            }

            // 143325 - 11025 leaves 132300 samples, exactly 6 s.
            return a[fade..];
        }

        public static float[] Step(int seed = 3)
        {
            float[] a = Buffer(0.09f);
            var rng = new System.Random(seed);
            float y = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                float n = (float)(rng.NextDouble() * 2 - 1);
                y += (n - y) * 0.25f;
                // 1 - exp(-400t) is a sharp attack, and exp(-45t) a quick decay, within 90 ms.
                a[i] = y * (float)(Math.Exp(-45f * t) * (1 - Math.Exp(-400f * t))) * 1.4f;
            }

            return a;
        }

        public static float[] Splash(int seed = 1)
        {
            float[] a = Buffer(0.6f);
            var rng = new System.Random(seed);
            float y = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                float n = (float)(rng.NextDouble() * 2 - 1);
                y += (n - y) * 0.18f;
                // A slower attack (90) and decay (7) than Step, over 0.6 s.
                a[i] = y * (float)(Math.Exp(-7f * t) * (1 - Math.Exp(-90f * t))) * 1.6f;
            }

            return a;
        }

        public static float[] Bite()
        {
            float[] a = Buffer(0.35f);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                // Pitch glides linearly from 118 Hz to 42 Hz. Accumulating phase keeps the glide
                // continuous.
                double hz = 118 - 76 * (t / 0.35);
                p += Tau * hz / SampleRate;
                a[i] = (float)(Math.Sin(p) * Math.Exp(-16 * t)) * 0.9f;
            }

            return a;
        }

        public static float[] Nibble()
        {
            float[] a = Buffer(0.12f);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                p += Tau * 160 / SampleRate;
                // A 160 Hz tone decaying at exp(-30t).
                a[i] = (float)(Math.Sin(p) * Math.Exp(-30 * t)) * 0.35f;
            }

            return a;
        }

        public static float[] Cast(int seed = 2)
        {
            float[] a = Buffer(0.5f);
            var rng = new System.Random(seed);
            float y = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                float n = (float)(rng.NextDouble() * 2 - 1);
                // The filter coefficient rises from 0.05 to 0.25 over the 0.5 s, so the noise
                // brightens. The half-sine window is zero at both ends.
                y += (n - y) * (0.05f + 0.40f * t);
                float win = (float)Math.Sin(Math.PI * t / 0.5);
                a[i] = y * win * 0.7f;
            }

            return a;
        }

        public static float[] Snap()
        {
            float[] a = Buffer(0.12f);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float e = i / (float)SampleRate;
                p += Tau * 900 / SampleRate;
                // A full-scale crack of about 44 samples (2 ms) over a 900 Hz tone.
                float crack = e < 0.002f ? 1f : 0f;
                a[i] = crack * 0.9f + (float)(Math.Sin(p) * Math.Exp(-45 * e)) * 0.50f;
            }

            return a;
        }

        public static float[] Land()
        {
            float[] a = Buffer(0.3f);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float e = i / (float)SampleRate;
                p += Tau * 70 / SampleRate;
                // A 70 Hz thud decaying at exp(-12t).
                a[i] = (float)(Math.Sin(p) * Math.Exp(-12 * e)) * 0.8f;
            }

            return a;
        }

        public static float[] ReelLoop()
        {
            float[] l = Buffer(0.22f);
            for (int i = 0; i < l.Length; i++)
            {
                // A 3 ms click every 55 ms. 0.22 s holds exactly four periods.
                float t = (i / (float)SampleRate) % 0.055f;
                float click = t < 0.003f ? 1f : 0f;
                l[i] = click * 0.35f;
            }

            return l;
        }

        public static float[] LineHum()
        {
            float[] h = Buffer(1f);
            for (int i = 0; i < h.Length; i++)
            {
                double t = Tau * i / SampleRate;
                // t is already in radians per second, so the factor 14 is a 14 Hz throb between
                // 0.5 and 1 on a 220 Hz tone with 660 Hz and 1100 Hz overtones. One second holds
                // whole cycles of each.
                double thrum = .75 + .25 * Math.Sin(t * 14);

                double s = Math.Sin(t * 220) + .4 * Math.Sin(t * 660)
                          + .2 * Math.Sin(t * 1100);
                h[i] = (float)(s * thrum * 0.18);
            }

            return h;
        }

        /// <summary>"Got one!" / "Dead!": a bell of two notes a fifth apart.</summary>
        public static float[] Bing()
        {
            // 13230 samples, 0.6 s, in integer arithmetic.
            const int n = SampleRate * 6 / 10;
            float[] b = new float[n];
            double p1 = 0, p2 = 0;
            for (int i = 0; i < n; i++)
            {
                float t = i / (float)SampleRate;
                p1 += Tau * 880 / SampleRate;        // A5
                p2 += Tau * 1320 / SampleRate;       // E6
                double v = (Math.Sin(p1) + .6 * Math.Sin(p2)) * Math.Exp(-5 * t);
                b[i] = (float)v * 0.45f;
            }

            return b;
        }

        public static float[] Coin()
        {
            float[] c = Buffer(0.08f);                   // 80 ms
            double p = 0;                                // sine 2000 Hz
            for (int i = 0; i < c.Length; i++)
            {
                float t = i / (float)SampleRate;
                p += Tau * 2000 / SampleRate;
                c[i] = (float)(Math.Sin(p) * Math.Exp(-40 * t)) * 0.5f;
            }

            return c;
        }

        /// <summary>
        /// A shot: a burst of seeded noise over a thump at
        /// <paramref name="thumpHz"/>, both decaying fast.
        /// </summary>
        public static float[] Shot(float lengthS, float thumpHz, int seed)
        {
            float[] a = Buffer(lengthS);
            var rng = new System.Random(seed);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                float n = (float)(rng.NextDouble() * 2 - 1);
                p += Tau * thumpHz / SampleRate;
                // A noise burst decaying at exp(-35t) over a thump decaying at exp(-25t).
                a[i] = n * (float)Math.Exp(-35 * t) * 0.8f
                     + (float)(Math.Sin(p) * Math.Exp(-25 * t)) * 0.7f;
            }

            return a;
        }

        public static float[] Hurt()
        {
            float[] a = Buffer(0.09f);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                p += Tau * 200 / SampleRate;
                // The sign of the sine gives a 200 Hz square wave.
                a[i] = (float)((Math.Sin(p) > 0 ? 1 : -1)
                    * Math.Exp(-20 * t)) * 0.5f;
            }

            return a;
        }

        public static float[] Death()
        {
            float[] a = Buffer(0.8f);
            double p = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                // Frequency falls linearly from 300 Hz to 60 Hz. The wrapped phase becomes a
                // sawtooth in -1..1, faded linearly to silence at 0.8 s.
                p += Tau * (300 - 240 * (t / 0.8)) / SampleRate;
                double saw = 2 * ((p / Tau) % 1) - 1;
                a[i] = (float)(saw * (1 - t / 0.8)) * 0.5f;
            }

            return a;
        }

        public static float[] Flop(int seed = 5)
        {
            float[] a = Buffer(0.09f);
            var rng = new System.Random(seed);
            float y = 0;
            for (int i = 0; i < a.Length; i++)
            {
                float t = i / (float)SampleRate;
                float n = (float)(rng.NextDouble() * 2 - 1);
                y += (n - y) * 0.3f;
                // A short filtered noise burst decaying at exp(-40t).
                a[i] = (float)(y * Math.Exp(-40 * t)) * 1.2f;
            }

            return a;
        }
    }
}
