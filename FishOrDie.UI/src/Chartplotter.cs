/*
 * Draws a small world-space instrument on the boat: a scrolling depth sounder and a heading-up
 * radar. Update refreshes both together once per SampleS rather than every frame. Each sample
 * reads the floor depth under the boat, from ground height or else from WaterDepth using the
 * server's nearby island seeds. It then asks Angling whether the spot is fishable, writes the text
 * readouts, appends one sonar column and redraws the whole radar. Both screens are Color32 arrays
 * edited on the CPU and uploaded in full to their textures after each change.
 */
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>A fish finder on the bow. Sonar slides left like a graph under the boat, and
    /// arches appear only where the water can be fished at the boat's speed. Radar is top-down
    /// and heading-up, with rings every 1 km; it shows nearby islands, the home island and the
    /// boat, and names the nearest island.
    /// </summary>
    public class Chartplotter : MonoBehaviour
    {
        /// <summary>
        /// Radius of the radar disc in metres; against a 48-pixel disc radius it gives 0.0192 px
        /// per metre, so the 1 km ring sits 19.2 px from the centre.
        /// </summary>
        public const float RadarRangeM = 2500f;
        /// <summary>
        /// Seconds between samples; at about 8.3 samples a second the 128 sonar columns hold
        /// roughly 15.4 s of history.
        /// </summary>
        public const float SampleS = 0.12f;
        const int SonarW = 128, SonarH = 96, RadarPx = 96;
        const float MToFt = 3.28084f, MpsToKn = 1.94384f, MToMi = 0.0006213728f;

        BoatController _boat;
        Texture2D _sonar, _radar;
        Color32[] _sonarPx, _radarPx;
        TMP_Text _depth, _speed, _band, _nearest;
        /// <summary>
        /// Time.time at which the next sample is due.
        /// </summary>
        float _next;
        /// <summary>
        /// Columns still to draw for the current fish arch; 0 when none is in progress.
        /// </summary>
        int _archLeft;

        static readonly Color32 Screen = new(8, 20, 28, 255);
        static readonly Color32 WaterTop = new(10, 40, 62, 255);
        static readonly Color32 WaterDeep = new(6, 18, 34, 255);
        static readonly Color32 Bottom = new(221, 160, 42, 255);
        static readonly Color32 BottomDim = new(120, 82, 26, 255);
        static readonly Color32 Arch = new(53, 214, 239, 255);
        static readonly Color32 Ring = new(53, 120, 140, 255);
        static readonly Color32 Isle = new(240, 193, 88, 255);
        static readonly Color32 Home = new(237, 230, 210, 255);

        /// <summary>
        /// Null while there is no game session; DepthAt, IslandSeen and Radar all treat that as
        /// having no server data.
        /// </summary>
        static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        void Awake()
        {
            _boat = GetComponent<BoatController>();
            // Caching the method-group delegate once avoids making a new delegate on every depth
            // lookup.
            _seen = IslandSeen;
            // Point filtering keeps each sonar pixel sharp when the 128×96 texture is stretched
            // over its 214×168 slot; the radar uses bilinear instead.
            _sonar = new Texture2D(SonarW, SonarH, TextureFormat.RGBA32, false)
                { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
            _radar = new Texture2D(RadarPx, RadarPx, TextureFormat.RGBA32, false)
                { filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp };
            _sonarPx = new Color32[SonarW * SonarH];
            _radarPx = new Color32[RadarPx * RadarPx];
            // Only the right-hand column is written per sample, so the rest starts as deep water;
            // the radar array needs no fill because Radar rewrites every pixel.
            for (int i = 0; i < _sonarPx.Length; i++) _sonarPx[i] = WaterDeep;
            Build();
        }

        void OnDestroy()
        {
            // Textures made with new are not released with the GameObject, so they are destroyed
            // here.
            if (_sonar != null) Destroy(_sonar);
            if (_radar != null) Destroy(_radar);
        }

        void Build()
        {
            // Parents the canvas to the boat, so it moves and tilts with the hull.
            GameObject go = new("Chartplotter", typeof(RectTransform));
            go.layer = gameObject.layer;
            RectTransform root = (RectTransform)go.transform;
            root.SetParent(transform, false);
            root.localPosition = new Vector3(0.24f, 1.50f, -0.12f);
            root.localRotation = Quaternion.Euler(28f, 0f, 0f);
            root.sizeDelta = new Vector2(400f, 240f);
            // A 400×240 canvas at 0.001 scale spans 0.4 by 0.24 local units, tilted 28° about x.
            root.localScale = Vector3.one * 0.001f;
            go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;

            UIFactory.Stretch(UIFactory.Image(root, "Bezel",
                new Color32(22, 26, 28, 255)).rectTransform, 0f);
            RectTransform screen = UIFactory.Image(root, "Face", Screen).rectTransform;
            UIFactory.Stretch(screen, 10f);

            RawImage sonar = new GameObject("Sonar", typeof(RectTransform), typeof(RawImage))
                .GetComponent<RawImage>();
            sonar.transform.SetParent(screen, false);
            sonar.texture = _sonar;
            // Sonar is pinned to the lower-left corner of the face, 6 units in.
            UIFactory.Anchor(sonar.rectTransform, new Vector2(0f, 0f), new Vector2(6f, 6f), new Vector2(214f, 168f));
            sonar.rectTransform.pivot = Vector2.zero;

            RawImage radar = new GameObject("Radar", typeof(RectTransform), typeof(RawImage))
                .GetComponent<RawImage>();
            radar.transform.SetParent(screen, false);
            radar.texture = _radar;
            // Radar is pinned to the lower-right corner and raised 30 units, leaving the strip
            // beneath it for the nearest-island label.
            UIFactory.Anchor(radar.rectTransform, new Vector2(1f, 0f), new Vector2(-6f, 30f), new Vector2(144f, 144f));
            radar.rectTransform.pivot = new Vector2(1f, 0f);

            // Label anchors every text top-left; Speed and Nearest are re-anchored below so their
            // negative x offsets count from the right edge.
            _depth = Label(screen, "Depth", 30f, new Vector2(10f, -4f), new Vector2(210f, 34f),
                TextAlignmentOptions.TopLeft, Theme.InkD);
            _band = Label(screen, "Band", 13f, new Vector2(10f, -38f), new Vector2(210f, 18f),
                TextAlignmentOptions.TopLeft, Theme.WaterD);
            _speed = Label(screen, "Speed", 18f, new Vector2(-10f, -4f), new Vector2(150f, 24f),
                TextAlignmentOptions.TopRight, Theme.InkD);
            _nearest = Label(screen, "Nearest", 11f, new Vector2(-6f, 6f), new Vector2(150f, 22f),
                TextAlignmentOptions.BottomRight, Theme.RopeD);
            ((RectTransform)_speed.transform).anchorMin =
                ((RectTransform)_speed.transform).anchorMax = new Vector2(1f, 1f);
            ((RectTransform)_speed.transform).pivot = new Vector2(1f, 1f);
            ((RectTransform)_nearest.transform).anchorMin =
                ((RectTransform)_nearest.transform).anchorMax = new Vector2(1f, 0f);
            ((RectTransform)_nearest.transform).pivot = new Vector2(1f, 0f);
        }

        /// <summary>
        /// Makes a monospaced label that ignores raycasts, pinned by its top-left corner at pos
        /// with size box.
        /// </summary>
        static TMP_Text Label(RectTransform parent, string name, float size, Vector2 pos, Vector2 box,
            TextAlignmentOptions align, Color color)
        {
            TMP_Text t = UIFactory.Mono(parent, name, "", size, color, align);
            RectTransform r = t.rectTransform;
            r.anchorMin = r.anchorMax = new Vector2(0f, 1f);
            r.pivot = new Vector2(0f, 1f);
            r.anchoredPosition = pos;
            r.sizeDelta = box;
            t.raycastTarget = false;
            return t;
        }

        void Update()
        {
            // Sampling is throttled, so the sonar scroll rate and radar refresh do not depend on
            // frame rate.
            if (_boat == null || Time.time < _next) return;
            _next = Time.time + SampleS;

            Vector3 boat = transform.position;
            float depthM = DepthAt(boat);
            float speed = Angling.Speed(_boat.Velocity.x, _boat.Velocity.z);
            // Aground depth is 0, so Shallow only fills the band there.
            DepthBand band = depthM > 0f ? WaterDepth.Band(depthM) : DepthBand.Shallow;
            // Needs water under the keel and Angling's verdict for this speed and band; the result
            // drives both the FISH ON SCREEN tag and the sonar arches.
            bool fishable = depthM > 0f && Angling.Classify(true, speed, true, band, out _);

            // For example 10 m prints as "33 ft", and 5 m/s of speed prints as "9.7 kn".
            _depth.text = depthM > 0f ? $"{depthM * MToFt:0} ft" : "-- ft";
            _band.text = depthM <= 0f ? "AGROUND"
                : band.ToString().ToUpperInvariant() + (fishable ? "  ·  FISH ON SCREEN" : "");
            _speed.text = $"{speed * MpsToKn:0.0} kn";

            SonarColumn(depthM, fishable);
            Radar(boat);
        }

        /// <summary>The floor under the boat: from the ground where there is ground, otherwise
        /// from the depth estimator, which looks island seeds up among the server's nearby
        /// islands.</summary>
        WaterDepth.IslandSeed _seen;

        /// <summary>
        /// Where World finds ground under p, depth is surface minus ground, floored at 0 so land
        /// reads as aground; elsewhere WaterDepth estimates it, given the island lookup only while
        /// a server exists.
        /// </summary>
        float DepthAt(Vector3 p)
        {
            float surface = WaterSurface.HeightAt(p);
            if (World.TryGroundHeight(p, out float ground)) return Mathf.Max(0f, surface - ground);
            return WaterDepth.At(p.x, p.z, Server != null ? _seen : null);
        }

        /// <summary>
        /// Linear search of the server's nearby islands for the one in cell (cx, cz); null when
        /// there is no list or no match.
        /// </summary>
        uint? IslandSeen(int cx, int cz)
        {
            var all = Server?.NearbyIslands;
            if (all == null) return null;
            for (int i = 0; i < all.Count; i++)
                if (all[i].CellX == cx && all[i].CellZ == cz) return all[i].Seed;
            return null;
        }

        float _scaleM = 30f;  // the bottom of the sonar window, in metres, and how fast it moves to it

        /// <summary>
        /// Scrolls the sonar one column per sample. The window bottom eases 8% of the way toward
        /// 1.35× depth, never below 10 m: at 20 m depth the target is 27, so a window at 30 moves
        /// to 29.76.
        /// </summary>
        void SonarColumn(float depth, bool fishable)
        {
            // The screen scrolls horizontally: shift left one pixel, write the new right edge.
            _scaleM = Mathf.Lerp(_scaleM, Mathf.Max(10f, depth * 1.35f), 0.08f);
            // Rows are stored bottom-up in a row-major array; Array.Copy handles the overlapping
            // in-place shift.
            for (int y = 0; y < SonarH; y++)
                System.Array.Copy(_sonarPx, y * SonarW + 1, _sonarPx, y * SonarW, SonarW - 1);

            // Floor row counted up from the texture bottom: at 20 m depth in a 27 m window,
            // 20/27×95 rounds to 70, giving row 25; anything deeper than the window clamps to row
            // 0.
            int bottom = SonarH - 1 - Mathf.Clamp(Mathf.RoundToInt(depth / _scaleM * (SonarH - 1)), 0, SonarH - 1);

            // Arches sweep in as the boat crosses over a fish, and only when the fish are
            // catchable here.
            if (fishable && _archLeft <= 0 && Random.value < 0.07f) _archLeft = 5;
            // -1 means no arch in this column.
            int arch = -1;
            if (_archLeft > 0)
            {
                // Over counts 5, 4, 3, 2, 1, t runs 1/3, 2/3, 1, 2/3, 1/3, so the arch peaks in
                // the middle column.
                float t = 1f - Mathf.Abs(_archLeft - 3f) / 3f;   // apex in the middle of the pass
                // Halfway between 6 rows above the floor and the middle of the water column, plus
                // up to 3 rows: with the floor at row 24 the base is 44.75, giving rows 46, 47,
                // 48, 47, 46. The clamp keeps it above the floor band and low enough that arch+1
                // fits.
                arch = Mathf.Clamp(Mathf.RoundToInt(Mathf.Lerp(bottom + 6, (SonarH - 1 + bottom) * 0.5f, 0.5f) + 3f * t),
                    bottom + 3, SonarH - 3);
                _archLeft--;
            }

            for (int y = 0; y < SonarH; y++)
            {
                // Above the three floor rows the water shades from deep toward light near the
                // surface; the floor rows are bright and everything below them is dim.
                Color32 c = y > bottom + 2 ? Color32.Lerp(WaterDeep, WaterTop, (float)(y - bottom) / (SonarH - bottom))
                    : y >= bottom ? Bottom : BottomDim;
                // The arch is two rows thick and overwrites whatever lies there.
                if (arch >= 0 && (y == arch || y == arch + 1)) c = Arch;
                _sonarPx[y * SonarW + SonarW - 1] = c;
            }
            // Uploads the whole array; false skips mipmap updates, which these textures were
            // created without.
            _sonar.SetPixels32(_sonarPx);
            _sonar.Apply(false);
        }

        /// <summary>
        /// Redraws the radar from scratch: background first, then one blip per nearby island, then
        /// the boat. The same pass picks the label for the nearest island that is not home.
        /// </summary>
        void Radar(Vector3 boat)
        {
            const int n = RadarPx, c = n / 2;
            float pxPerM = c / RadarRangeM;

            // Background: range rings at 1 km and 2 km and a heading line, clear outside the disc.
            for (int i = 0; i < _radarPx.Length; i++)
            {
                // Pixel offsets from the centre, with y growing up the texture.
                int x = i % n - c, y = i / n - c;
                float d = Mathf.Sqrt(x * x + y * y);
                // Outside the disc is transparent; rings are pixels within 0.6 px of 19.2 and 38.4
                // px, and the heading line is the column above the centre.
                _radarPx[i] = d > c ? default
                    : Mathf.Abs(d - 1000f * pxPerM) < 0.6f || Mathf.Abs(d - 2000f * pxPerM) < 0.6f || x == 0 && y > 0 ? Ring
                    : Screen;
            }

            // Rotating world offsets by minus the yaw turns the boat's heading to +z, which maps
            // to up on the texture.
            Quaternion inv = Quaternion.Euler(0f, -_boat.Yaw, 0f);
            string nearest = ""; float best = float.MaxValue;
            var all = Server?.NearbyIslands;
            // Id of the home island, or 0 when none is set; that island gets the smaller, lighter
            // blip and is left out of the nearest search.
            ulong home = World.Home != null ? World.Home.IslandId : 0;
            if (all != null)
                for (int i = 0; i < all.Count; i++)
                {
                    IslandInfo isle = all[i];
                    Vector3 rel = new(isle.OriginX - boat.x, 0f, isle.OriginZ - boat.z);
                    float dist = rel.magnitude;
                    Vector3 screen = inv * rel;
                    // An island 1000 m dead ahead lands at (48, 67), on the 1 km ring; Blip clips
                    // blips beyond range, but those islands still count for nearest.
                    Blip(c + Mathf.RoundToInt(screen.x * pxPerM), c + Mathf.RoundToInt(screen.z * pxPerM),
                        isle.Id == home ? Home : Isle, isle.Id == home ? 3 : 4);
                    if (isle.Id != home && dist < best)
                    {
                        best = dist;
                        // The bearing uses the unrotated offset, so it is a compass direction
                        // rather than one relative to the bow; 1609 m prints as 1.0 mi.
                        nearest = $"{(string.IsNullOrEmpty(isle.Name) ? "ISLAND" : isle.Name.ToUpperInvariant())} " +
                                  $"{dist * MToMi:0.0} mi {Bearing(rel)}";
                    }
                }
            // Drawn last so the boat stays visible over any island blip at the centre.
            Blip(c, c, Arch, 2);  // the boat
            _radar.SetPixels32(_radarPx);
            _radar.Apply(false);
            _nearest.text = nearest;
        }

        /// <summary>
        /// Fills a disc of the given radius around (bx, by), skipping pixels off the texture or
        /// outside the radar circle.
        /// </summary>
        void Blip(int bx, int by, Color32 color, int radius)
        {
            const int n = RadarPx, c = n / 2;
            for (int dy = -radius; dy <= radius; dy++)
                for (int dx = -radius; dx <= radius; dx++)
                {
                    int x = bx + dx, y = by + dy;
                    if (dx * dx + dy * dy <= radius * radius && x >= 0 && y >= 0 && x < n && y < n
                        && (x - c) * (x - c) + (y - c) * (y - c) <= c * c)
                        _radarPx[y * n + x] = color;
                }
        }

        static string Bearing(Vector3 d)
        {
            // Compass angle measured clockwise from +z toward +x, wrapped into 0–360.
            float b = Mathf.Repeat(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 360f);
            // Each 45° sector is centred on its name: 350° gives 7.78, which rounds to 8 and wraps
            // to N; (1, 0, 1) gives 45° and NE.
            return new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW" }[Mathf.RoundToInt(b / 45f) % 8];
        }
    }
}
