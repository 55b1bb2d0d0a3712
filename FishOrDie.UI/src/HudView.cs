using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Rules;

namespace FishOrDie.UI
{
    // The at-sea readout. Values come straight off the server. Vitals and transient prompts pop in
    // when they mean something.
    public class HudView : MonoBehaviour, IHud
    {
        Image _vignette, _connIcon;
        TMP_Text _interact, _prompt, _island, _islandSub, _roster;
        GameObject _interactPlate, _promptPlate, _rosterPlate, _weaponPlate;
        HudStatView _haul, _cover, _hp, _here, _weapon;
        ProgressBarView _tension, _stamina, _cast;
        GameObject _tensionGroup, _castGroup;

        /// <summary>
        /// Coins in flight toward the haul icon: each entry holds the coin's rect, the time its
        /// flight starts and its starting anchored position.
        /// </summary>
        readonly List<(RectTransform rt, float start, Vector2 from)> _coins
            = new List<(RectTransform, float, Vector2)>();

        RectTransform _crosshair, _top;
        DeathView _death;

        public const float PromptSeconds = 5f;
        /// <summary>
        /// Unscaled time after which Update clears the prompt; it is refreshed on every SetPrompt
        /// call.
        /// </summary>
        float _promptUntil;
        ShopView _shop;
        RouletteView _roulette;

        public static HudView I { get; private set; }

        public void Build(UIManager ui)
        {
            // The static handles are set before any widget exists, so callers that reach the HUD
            // through them during Build see a half-built view.
            I = this;
            Hud.Current = this;

            var root = UIFactory.Rect(ui.Canvas.transform, "HUD");
            UIFactory.Stretch(root);
            // The whole HUD root is handed to the UI manager under the gameplay state.
            ui.Register(UIState.Gameplay, root.gameObject);

            // Damage vignette and crosshair.
            _vignette = UIFactory.Image(root, "DamageVignette", new Color(Theme.Buoy.r, Theme.Buoy.g, Theme.Buoy.b, 0f));
            UIFactory.Stretch(_vignette.rectTransform);   // bleeds past the safe areas, like a real one
            _crosshair = UIFactory.Anchor(
                UIFactory.Surface(root, "Crosshair", Theme.Paper, 3f, 1f, Theme.Ink).rectTransform,
                new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(6f, 6f));
            _crosshair.pivot = new Vector2(0.5f, 0.5f);

            var safe = UIFactory.SafeArea(root, "SafeArea");

            // ── Top band: stats at the left, compass in the middle, weapon and island at the right.
            _top = UIFactory.Rect(safe, "TopBand");
            _top.anchorMin = new Vector2(0f, 1f);
            _top.anchorMax = new Vector2(1f, 1f);
            _top.pivot = new Vector2(0.5f, 1f);
            // Pins the band to the top of the safe area and makes it 48 px tall.
            _top.offsetMin = new Vector2(0f, -48f);
            _top.offsetMax = Vector2.zero;

            var stats = UIFactory.HudPlate(_top, "Stats");
            UIFactory.Anchor(stats.rectTransform, new Vector2(0f, 1f), Vector2.zero, new Vector2(10f, 44f));
            UIFactory.Row(stats.rectTransform, 18f, TextAnchor.MiddleLeft, new RectOffset(14, 14, 8, 8));
            UIFactory.Hug(stats.rectTransform);
            _haul = UIFactory.HudStat(stats.transform, "Wallet", "Haul", "0", "coins", Accent.Rope);
            // Protection only shows when there is some.
            _cover = UIFactory.HudStat(stats.transform, "Cover", "Kept", "", "life-buoy", Accent.Water);
            // Starts hidden; Update shows it once the server reports protection other than
            // ServerPerks.None.
            _cover.gameObject.SetActive(false);
            _hp  = UIFactory.HudStat(stats.transform, "Hp", "Health", "100", "heart", Accent.Ink);
            _here = UIFactory.HudStat(stats.transform, "Here", "Here", "–", "users", Accent.Water);
            _connIcon = UIFactory.Icon(stats.transform, "ConnDot", "wifi", 16f, Theme.WaterD);

            BuildCompass(_top);

            var rightBand = UIFactory.Rect(_top, "Right");
            // TouchReserve is read only here and for the roster, so the right-side inset is fixed
            // when Build runs.
            UIFactory.Anchor(rightBand, new Vector2(1f, 1f), new Vector2(-TouchReserve, 0f), new Vector2(10f, 44f));
            UIFactory.Row(rightBand, 8f, TextAnchor.UpperRight, null).childControlHeight = false;
            UIFactory.Hug(rightBand);
            var weaponPlate = UIFactory.HudPlate(rightBand, "WeaponPlate");
            weaponPlate.rectTransform.sizeDelta = new Vector2(10f, 44f);
            UIFactory.Row(weaponPlate.rectTransform, 0f, TextAnchor.MiddleLeft, new RectOffset(14, 14, 8, 8));
            UIFactory.Hug(weaponPlate.rectTransform);
            _weapon = UIFactory.HudStat(weaponPlate.transform, "Weapon", "Rod", "", "anchor", Accent.Rope);
            _weaponPlate = weaponPlate.gameObject;
            var islandPlate = UIFactory.HudPlate(rightBand, "IslandPlate");
            islandPlate.rectTransform.sizeDelta = new Vector2(10f, 44f);
            var islandCol = islandPlate.rectTransform;
            UIFactory.Column(islandCol, 2f, TextAnchor.MiddleRight, new RectOffset(14, 14, 7, 7));
            UIFactory.Hug(islandCol);
            _islandSub = UIFactory.Caps(islandPlate.transform, "IslandLabel", "Island", 10f, Theme.Ink2D,
                TextAlignmentOptions.Right);
            _island = UIFactory.Display(islandPlate.transform, "Island", "", 16f, Theme.InkD,
                TextAlignmentOptions.Right);

            // ── Who else is on this island, under the right band. Only drawn when there's someone
            // else to name.
            var roster = UIFactory.HudPlate(safe, "RosterPlate");
            // The -54 px vertical offset puts the roster just below the 48 px top band.
            UIFactory.Anchor(roster.rectTransform, new Vector2(1f, 1f), new Vector2(-TouchReserve, -54f), new Vector2(10f, 10f));
            UIFactory.Column(roster.rectTransform, 0f, TextAnchor.UpperRight, new RectOffset(12, 12, 6, 6));
            UIFactory.Hug(roster.rectTransform);
            _roster = UIFactory.Text(roster.transform, "Roster", "", 12f, Theme.InkD, TextAlignmentOptions.TopRight, false);
            _roster.lineSpacing = 10f;
            _rosterPlate = roster.gameObject;
            _rosterPlate.SetActive(false);

            // ── Transient prompts: interact above centre, toasts near the bottom above the gauge.
            _interact = Plate(root, "Interact", new Vector2(0.5f, 0.5f), new Vector2(0f, 64f), out _interactPlate);
            // The interact plate hangs off the full-screen root, centred 64 px above the
            // crosshair. The prompt is anchored to the bottom of the safe area.
            _prompt = Plate(safe, "Prompt", new Vector2(0.5f, 0f), new Vector2(0f, 96f), out _promptPlate);

            // ── Tension/stamina gauge: hidden until a fish is on the line.
            var group = UIFactory.HudPlate(safe, "TensionGroup");
            // The group is 240×74 px, sitting 8 px above the bottom edge. The tension bar sits 10
            // px below its top and the stamina bar 44 px below it.
            UIFactory.Anchor(group.rectTransform, new Vector2(0.5f, 0f), new Vector2(0f, 8f), new Vector2(240f, 74f));
            group.rectTransform.pivot = new Vector2(0.5f, 0f);
            _tensionGroup = group.gameObject;
            _tension = UIFactory.ProgressBar(group.transform, "TensionBar", "Line tension",
                Accent.Water, new Vector2(212f, 31f), trackHeight: 14f, dark: true);
            UIFactory.Anchor((RectTransform)_tension.transform, new Vector2(0.5f, 1f), new Vector2(0f, -10f), new Vector2(212f, 31f));
            _stamina = UIFactory.ProgressBar(group.transform, "StaminaBar", "Fish stamina",
                Accent.Rope, new Vector2(212f, 25f), trackHeight: 8f, dark: true);
            UIFactory.Anchor((RectTransform)_stamina.transform, new Vector2(0.5f, 1f), new Vector2(0f, -44f), new Vector2(212f, 25f));
            _tensionGroup.SetActive(false);

            // ── Cast power bar: hidden until a cast is being charged.
            _cast = UIFactory.ProgressBar(root, "CastPower", null, Accent.Rope, new Vector2(10f, 80f),
                vertical: true, dark: true);
            // The vertical bar sits 34 px right of screen centre, beside the crosshair.
            UIFactory.Anchor((RectTransform)_cast.transform, new Vector2(0.5f, 0.5f), new Vector2(34f, 0f), new Vector2(10f, 80f));
            ((RectTransform)_cast.transform).pivot = new Vector2(0.5f, 0.5f);
            _castGroup = _cast.gameObject;
            _castGroup.SetActive(false);
        }

        // Room kept clear at the right edge while the touch controls are active.
        static float TouchReserve => TouchInput.Active ? 48f : 0f;

        /// <summary>
        /// Creates a hidden plate with one centred text. Setting the pivot's y to the anchor's y
        /// makes a bottom-anchored plate grow upward and a centre-anchored one grow evenly. Returns
        /// the text and hands back the plate object through the out parameter.
        /// </summary>
        static TMP_Text Plate(Transform parent, string name, Vector2 anchor, Vector2 pos, out GameObject plate)
        {
            var image = UIFactory.HudPlate(parent, name + "Plate");
            UIFactory.Anchor(image.rectTransform, anchor, pos, new Vector2(10f, 30f));
            image.rectTransform.pivot = new Vector2(0.5f, anchor.y);
            UIFactory.Row(image.rectTransform, 0f, TextAnchor.MiddleCenter, new RectOffset(14, 14, 7, 7));
            UIFactory.Hug(image.rectTransform);
            var t = UIFactory.Text(image.transform, name, "", 14f, Theme.Paper, TextAlignmentOptions.Center, true);
            plate = image.gameObject;
            plate.SetActive(false);
            return t;
        }

        /// <summary>
        /// Shared by the prompt and interact plates. A null or empty string hides the plate, and
        /// any other text shows it. Text and active state are only written when they change.
        /// </summary>
        static void SetPlate(TMP_Text t, GameObject plate, string text)
        {
            if (t == null) return;
            text ??= "";
            if (t.text != text) t.text = text;
            bool show = text.Length > 0;
            if (plate.activeSelf != show) plate.SetActive(show);
        }

        public void SetCastPower(bool visible, float power01)
        {
            if (_castGroup == null) return;
            // Hiding leaves the bar's last value in place. Only a visible bar takes the new power.
            if (_castGroup.activeSelf != visible) _castGroup.SetActive(visible);
            // Set immediately: easing toward the value reads as lag.
            if (visible) _cast.SetImmediate(power01);
        }

        void OnDestroy()
        {
            // Each static is cleared only while it still points at this instance, so a HUD
            // registered later is not unhooked by an older one's destruction.
            if (I == this) I = null;
            if (Hud.Current == (IHud)this) Hud.Current = null;
        }

        public void SetPrompt(string text)
        {
            SetPlate(_prompt, _promptPlate, text);
            // The timer is restarted even for empty text. Update then clears the plate 5 unscaled
            // seconds later, so a paused game does not freeze a toast on screen.
            _promptUntil = Time.unscaledTime + PromptSeconds;
        }

        public RectTransform InteractPlate =>
            _interactPlate != null ? (RectTransform)_interactPlate.transform : null;

        public void SetInteract(string text) => SetPlate(_interact, _interactPlate, text);
        public void SetWeapon(string text)
        {
            // Null or empty input falls back to "Rod". The name is stored before the null check,
            // so it is kept even if called before Build.
            _weaponName = string.IsNullOrEmpty(text) ? "Rod" : text;
            if (_weapon == null) return;
            _weapon.Label.text = _weaponName;
            bool rod = _weaponName == "Rod";
            _weapon.Icon.sprite = Shapes.Icon(rod ? "anchor" : "zap");
            // Any other name switches the icon to "zap" and leaves the ammo text for SetAmmo.
            if (rod) _weapon.Set(""); // Rod carries no ammo.
        }
        public void SetAmmo(string text)
        {
            if (_weapon == null) return;
            text ??= "";
            _weapon.Set(text);
            // Text that starts with a non-digit, such as a word instead of a count, is drawn in
            // the buoy warning tone. Digits and empty text use the rope tone. For example, "12" is
            // rope and "Reload" is buoy.
            _weapon.SetTone(text.Length > 0 && !char.IsDigit(text[0]) ? Theme.BuoyD : Theme.RopeD);
        }
        // The server declares the hit; this only dresses it.
        float _vignetteAlpha;

        public void Damage(float strength01)
        {
            // Each hit adds at least 0.35, capped at 1. For example, strength 1 from zero gives
            // 0.85, which Update draws at 0.85 × 0.35 ≈ 0.30 alpha and decays to zero in about
            // 0.53 s.
            _vignetteAlpha = Mathf.Clamp01(_vignetteAlpha + 0.35f + 0.5f * strength01);
        }

        public void BindDeath(DeathView death) => _death = death;

        public void BindHut(ShopView shop, RouletteView roulette)
        {
            _shop = shop;
            _roulette = roulette;
        }

        public void OpenRoulette()
        {
            if (_roulette != null) _roulette.Open();
        }
        /// <summary>
        /// The byte is cast straight to Vendor, and nothing happens when no shop has been bound.
        /// </summary>
        public void OpenShop(byte vendor) => _shop?.Open((Vendor)vendor);

        public void ShowDeath(long coinsLost, float respawnSeconds) => _death?.Show(coinsLost, respawnSeconds);
        public void HideDeath() => _death?.Hide();
        public void CoinBurst(long amount)
        {
            if (_haul == null) return;
            // One coin per 20 of the amount plus three, clamped to 3..12. For example, 100 gives 5
            // + 3 = 8 coins, while 500 gives 28 and is clamped to 12. Zero or negative amounts
            // give 3.
            int count = Mathf.Clamp((int)(amount / 20) + 3, 3, 12);
            // Coins are parented to the HUD root, which is the vignette's parent, so they draw
            // over the stats.
            var container = (RectTransform)_vignette.transform.parent;
            for (int i = 0; i < count; i++)
            {
                var c = UIFactory.Icon(container, "Coin", "coins", 16f, Theme.RopeD);
                var rt = c.rectTransform;
                // Each coin starts at a random offset within ±60 × ±40 px of screen centre.
                var start = new Vector2(Random.Range(-60f, 60f), Random.Range(-40f, 40f));
                UIFactory.Anchor(rt, new Vector2(0.5f, 0.5f), start, new Vector2(16f, 16f));
                rt.pivot = new Vector2(0.5f, 0.5f);
                // Start times are staggered 0.04 s apart, so the coins leave one after another
                // rather than as a clump.
                _coins.Add((rt, Time.time + i * 0.04f, start));
            }
            Gameplay.Fx.Popup(Vector3.zero, "", new Color(0, 0, 0, 0), 0.1f);
        }

        public void SetTension(bool visible, float tension01, float stamina01)
        {
            if (_tensionGroup == null) return;
            // While hidden, neither bar is updated.
            if (_tensionGroup.activeSelf != visible) _tensionGroup.SetActive(visible);
            if (!visible) return;

            _tension.SetImmediate(tension01);
            // Danger is shown, not dialogued: the bar warms from water-blue to rope and pulses red.
            float danger = tension01 < 0.85f ? 0f : 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 18f);
            // Below 0.6 the bar is water, below 0.85 rope, and above that buoy flashing up to
            // halfway toward white. For example, 0.9 pulses between buoy and a pale buoy.
            _tension.SetColor(tension01 < 0.6f ? Theme.WaterD
                : tension01 < 0.85f ? Theme.RopeD
                : Color.Lerp(Theme.BuoyD, Color.white, 0.5f * danger));
            // The same pulse swells the bar by up to 5%.
            _tension.transform.localScale = Vector3.one * (1f + 0.05f * danger);
            _stamina.SetImmediate(stamina01);
        }

        // ── Compass ──────────────────────────────────────────────────────────────────────────────

        // A heading tape: ticks and cardinal letters slide under a fixed needle.
        const float CompassWidth = 180f;   // world px visible
        /// <summary>
        /// At 1.6 px per degree, the 180 px tape spans about 112° of heading.
        /// </summary>
        const float CompassPxPerDeg = 1.6f;

        static readonly string[] Points = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
        /// <summary>
        /// One text per entry in Points, at 45° steps starting from N at 0°.
        /// </summary>
        readonly TMP_Text[] _points = new TMP_Text[8];
        /// <summary>
        /// 24 ticks at 15° steps cover the full 360°.
        /// </summary>
        readonly RectTransform[] _ticks = new RectTransform[24];
        TMP_Text _heading;
        /// <summary>
        /// -1 never matches a rounded heading, so the first UpdateCompass always writes the
        /// readout.
        /// </summary>
        int _shownHeading = -1;

        void BuildCompass(RectTransform top)
        {
            var plate = UIFactory.HudPlate(top, "Compass");
            UIFactory.Anchor(plate.rectTransform, new Vector2(0.5f, 1f), Vector2.zero,
                new Vector2(CompassWidth, 44f));
            plate.rectTransform.pivot = new Vector2(0.5f, 1f);

            // Everything in here slides, and is masked to the tape's own box.
            var tape = UIFactory.Rect(plate.transform, "Tape");
            UIFactory.Anchor(tape, new Vector2(0.5f, 1f), new Vector2(0f, -7f),
                new Vector2(CompassWidth - 12f, 22f));
            tape.pivot = new Vector2(0.5f, 1f);
            // RectMask2D clips the sliding letters and ticks to the tape rect.
            tape.gameObject.AddComponent<RectMask2D>();

            // Heading ticks every 15°; those on a letter's bearing stay hidden.
            for (int i = 0; i < _ticks.Length; i++)
            {
                // Every third tick (0°, 45°, 90°, and so on) lies on a letter's bearing. Those
                // ticks get zero height and UpdateCompass keeps them inactive.
                bool major = i % 3 == 0;
                var t = UIFactory.Image(tape, "Tick", major ? Theme.InkD : Theme.Ink2D).rectTransform;
                UIFactory.Anchor(t, new Vector2(0.5f, 0f), Vector2.zero, new Vector2(1.5f, major ? 0f : 5f));
                _ticks[i] = t;
            }
            // Cardinal letters; N in the water colour.
            for (int i = 0; i < _points.Length; i++)
            {
                // Even indices are the four cardinals and are drawn larger at 16 pt. The
                // intercardinals use 12 pt.
                _points[i] = UIFactory.Display(tape, Points[i], Points[i],
                    i % 2 == 0 ? 16f : 12f,
                    i == 0 ? Theme.WaterD : Theme.InkD,
                    TextAlignmentOptions.Center);
                UIFactory.Anchor(_points[i].rectTransform, new Vector2(0.5f, 0.5f), Vector2.zero,
                    new Vector2(30f, 22f));
            }

            // The needle: a short mark at the top centre.
            var mark = UIFactory.Image(plate.transform, "Mark", Theme.WaterD).rectTransform;
            UIFactory.Anchor(mark, new Vector2(0.5f, 1f), new Vector2(0f, -1f), new Vector2(3f, 6f));
            mark.pivot = new Vector2(0.5f, 1f);

            _heading = UIFactory.Mono(plate.transform, "Heading", "000°", 11f, Theme.InkD, TextAlignmentOptions.Center);
            UIFactory.Anchor(_heading.rectTransform, new Vector2(0.5f, 0f), new Vector2(0f, 3f),
                new Vector2(60f, 14f));
        }

        void UpdateCompass()
        {
            var avatar = PlayerAvatar.Local;
            if (avatar == null || _heading == null) return;
            // Repeat folds the avatar's yaw into [0, 360) before it is compared with bearings.
            float heading = Mathf.Repeat(avatar.transform.eulerAngles.y, 360f);

            // Items more than 104 px from the needle are hidden, which at 1.6 px/° is about 65°
            // either side.
            float cull = CompassWidth / 2f + 14f;
            for (int i = 0; i < _points.Length; i++)
            {
                // DeltaAngle gives the signed shortest turn from heading to bearing, in -180..180,
                // so positions wrap correctly. For example, heading 350 puts N at +10° × 1.6 = 16
                // px right of the needle.
                float x = Mathf.DeltaAngle(heading, i * 45f) * CompassPxPerDeg;
                _points[i].rectTransform.anchoredPosition = new Vector2(x, 1f);
                _points[i].enabled = Mathf.Abs(x) < cull;
            }
            for (int i = 0; i < _ticks.Length; i++)
            {
                float x = Mathf.DeltaAngle(heading, i * 15f) * CompassPxPerDeg;
                _ticks[i].anchoredPosition = new Vector2(x, 0f);
                // Major ticks stay off regardless of position.
                _ticks[i].gameObject.SetActive(i % 3 != 0 && Mathf.Abs(x) < cull);
            }
            // A heading of 359.6 rounds to 360, which the modulo turns back into 0, so the readout
            // never shows 360°.
            int shown = Mathf.RoundToInt(heading) % 360;
            if (shown != _shownHeading)
            {
                _shownHeading = shown;
                _heading.text = shown.ToString("000") + "°";
            }
        }

        string _weaponName = "Rod";

        void Update()
        {
            UpdateCompass();
            // Make sure the local boat carries a chartplotter.
            var boat = BoatController.Local;
            if (boat != null && boat.GetComponent<Chartplotter>() == null) boat.gameObject.AddComponent<Chartplotter>();
            if (_promptPlate != null && _promptPlate.activeSelf && Time.unscaledTime > _promptUntil)
                SetPlate(_prompt, _promptPlate, "");

            if (_vignette != null)
            {
                // The fade uses scaled deltaTime, unlike the unscaled prompt timer, so the
                // vignette holds while time scale is zero.
                _vignetteAlpha = Mathf.MoveTowards(_vignetteAlpha, 0f, Time.deltaTime * 1.6f);
                var vc = _vignette.color;
                vc.a = _vignetteAlpha * 0.35f;
                _vignette.color = vc;
            }

            if (_coins.Count > 0)
            {
                // Coins fly to the haul stat's icon, or to the stat itself if it has none. The
                // target's world-space centre is recomputed every frame, so layout changes are
                // followed.
                var target = (RectTransform)(_haul.Icon != null ? _haul.Icon.transform : _haul.transform);
                var p = target.transform.TransformPoint(target.rect.center);
                // Iterating backwards lets finished coins be removed by index without skipping
                // entries.
                for (int i = _coins.Count - 1; i >= 0; i--)
                {
                    var (rt, start, from) = _coins[i];
                    // Each flight lasts 0.55 s of scaled time. Before a coin's staggered start, t
                    // clamps to 0 and the coin waits at its spawn point.
                    float t = Mathf.Clamp01((Time.time - start) / 0.55f);
                    if (t >= 1f)
                    {
                        Destroy(rt.gameObject);
                        _coins.RemoveAt(i);
                        continue;
                    }
                    // The target point is converted into the coin's parent space so it can be
                    // compared with anchored positions.
                    var dest = (Vector2)rt.parent.InverseTransformPoint(p);
                    rt.anchoredPosition = Vector2.LerpUnclamped(from, dest, Theme.EaseOut(t));
                }
            }
            var session = GameSession.I;
            var server = session != null ? session.Server : null;
            if (server == null) return;

            _hp.Set(server.Hp.ToString());
            // 30 health or less switches the value to the warning tone.
            _hp.SetTone(server.Hp <= 30 ? Theme.BuoyD : Theme.InkD);
            // "N0" formats coins with group separators and no decimals.
            _haul.Set(server.Coins.ToString("N0"));
            byte cover = server.Protection;
            if (_cover.gameObject.activeSelf != (cover != ServerPerks.None)) _cover.gameObject.SetActive(cover != ServerPerks.None);
            // Shows the share kept on death. For example, if DeathLossPercent returns 40, the stat
            // reads "60%".
            if (cover != ServerPerks.None) _cover.Set((100 - Store.DeathLossPercent(cover)) + "%");

            if (server.Island is { } isl)
            {
                // At sea, the island name reads as the one the player came from. Otherwise the
                // sublabel shows the island's seed.
                _islandSub.text = server.AtSea ? "At sea, from" : "Island · seed " + isl.Seed;
                _island.text = isl.Name;

                // The crowd on this island, everyone on it but you.
                var sb = new StringBuilder();
                int here = 0;
                foreach (var p in server.Players)
                {
                    // Players on another island or out at sea are skipped.
                    if (p.IslandId != isl.Id || p.AtSea) continue;
                    // The local player counts toward the head count, but the following check keeps
                    // them out of the roster. For example, three players ashore including you
                    // shows "3 / capacity" and lists two names.
                    here++;
                    if (p.PlayerId == server.LocalPlayerId) continue;
                    if (sb.Length > 0) sb.Append('\n');
                    sb.Append(p.Name);
                    // Disconnected players get an "away" tag in TextMeshPro rich text, coloured by
                    // converting Ink2D to a hex string.
                    if (!p.Connected) sb.Append("  <color=#").Append(ColorUtility.ToHtmlStringRGB(Theme.Ink2D))
                      .Append(">away</color>");
                }
                _here.Set($"{here} / {isl.Capacity}");
                SetRoster(sb.ToString());
            }
            else
            {
                _island.text = "—";
                _islandSub.text = "Island";
                _here.Set("–");
                SetRoster("");
            }

            // Connected is water, connecting is rope, and any other state is buoy.
            _connIcon.color = server.State == ConnState.Connected ? Theme.WaterD
                : server.State == ConnState.Connecting ? Theme.RopeD : Theme.BuoyD;
        }

        /// <summary>
        /// Same pattern as SetPlate, for the roster plate. Unlike SetPlate it takes no null and
        /// does not check that the text exists.
        /// </summary>
        void SetRoster(string text)
        {
            if (_roster.text != text) _roster.text = text;
            bool show = text.Length > 0;
            if (_rosterPlate.activeSelf != show) _rosterPlate.SetActive(show);
        }
    }
}
