using FishOrDie.Core;
using FishOrDie.Core.Net;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    ///   Co-op NPCs, all plain Interactables.
    ///
    ///   The Old Man: skin shopkeeper. Idle sway and a cycling complaint
    ///   in a speech bubble.
    ///
    ///   The Roulette table: server-authoritative betting. The outcome
    ///   comes from the server — this class never invents one. The wheel
    ///   is a modelled child or built in code as a fallback, the spin
    ///   eases out onto the server's pocket, and a settled table keeps the
    ///   last outcome and number.
    ///
    ///   The vending machine: a cyan glow with a small local chance per
    ///   frame to flicker.
    /// </summary>
    public class OldManNpc : Interactable
    {
        static readonly string[] Lines = {
            "skins for fish. no refunds.",
            "the gold one? took me forty years.",
            "you look like a tourist.",
            "that redfish owes me money.",
            "hazmat suit's for the tarpon. trust me.",
        };

        Transform _body, _head;
        FodCharacter _figure;
        TextMeshPro _bubble;
        float _talkUntil, _nextLine;
        int _line;

        public override string Prompt => InteractionProbe.Key + "talk to the old man";

        void Start()
        {
            _body = transform.Find("Body");
            _head = transform.Find("Head");
            // The figure is optional. Without one, Update sways the Body and Head transforms
            // directly; either may be missing.
            _figure = GetComponentInChildren<FodCharacter>();       // the modelled creature, if one exists
            if (_figure) _figure.Play("Sway", 0.15f);
            var go = new GameObject("Bubble");
            go.transform.SetParent(transform, false);
            go.transform.localPosition = new Vector3(0f, 2.7f, 0f);
            _bubble = go.AddComponent<TextMeshPro>();
            _bubble.alignment = TextAlignmentOptions.Center;
            _bubble.fontSize = 2.2f;
            _bubble.color = new Color(0.95f, 0.93f, 0.85f);
            _bubble.outlineWidth = 0.2f; _bubble.outlineColor = new Color32(0, 0, 0, 200);
            _bubble.rectTransform.sizeDelta = new Vector2(5f, 1.2f);
            _bubble.text = Lines[0];
            // The first line shows for a fixed 6 s; later lines wait a random 7–12 s.
            _nextLine = Time.time + 6f;
        }

        void Update()
        {
            // Idle: a modelled creature gets its authored sway; a bare rig sways procedurally.
            if (_figure)
            {
                // A _talkUntil of zero means no talk pose is active, so the sway is restarted only
                // once, after a talk finishes.
                if (Time.time >= _talkUntil && _talkUntil > 0f)
                {
                    _figure.Play("Sway", 0.15f);
                    _talkUntil = 0f;
                }
            }
            else
            {
                float sway = Mathf.Sin(Time.time * 0.9f) * 3f;
                if (_body) _body.localRotation = Quaternion.Euler(0f, 0f, sway);
                if (_head) _head.localRotation = Quaternion.Euler(
                    Mathf.Sin(Time.time * 0.6f) * 6f, Mathf.Sin(Time.time * 0.35f) * 25f, sway);
            }
            if (Time.time >= _nextLine)
            {
                // The index starts at 0 and the first advance moves it to 1, so each line is shown
                // in order and the list wraps around.
                _line = (_line + 1) % Lines.Length;
                _bubble.text = Lines[_line];
                _nextLine = Time.time + Random.Range(7f, 12f);
                // The talk window is set only when Play reports success, so a figure without a
                // Talk clip keeps its sway.
                if (_figure && _figure.Play("Talk", 0.15f))   // pose + speak in time for the duration
                    _talkUntil = Time.time + 1.6f;
            }
            if (Camera.main != null && _bubble != null)
                _bubble.transform.rotation = Quaternion.LookRotation(_bubble.transform.position - Camera.main.transform.position);
        }

        public override void Interact(PlayerAvatar player) => Hud.OpenShop(Vendor.OldMan);
    }

    public class RouletteTable : Interactable
    {
        public const float RevealS = 3.2f;    // seconds from click to settle

        Transform _wheel, _ball;
        float _wheelAngle;
        Camera _viewCam;          // renders the wheel into a RenderTexture for the bet UI
        RenderTexture _viewRt;

        public override string Prompt => InteractionProbe.Key + "roulette   (bet fish, win fish)";
        public bool Spinning { get; private set; }
        public RouletteOutcome? LastOutcome { get; private set; }
        public int DisplayedNumber { get; private set; } = -1;
        public static RouletteTable Active { get; private set; }

        /// <summary>
        ///   Render the wheel for the bet UI. The wheel keeps ticking — the camera just
        ///   looks down at it from the viewer's side of the table.
        /// </summary>
        public RenderTexture ShowView(Vector3 viewer)
        {
            if (_viewCam == null)
            {
                // The render texture and camera are created on first use and reused after that;
                // the texture is released in OnDestroy.
                _viewRt = new RenderTexture(380, 240, 16) { name = "RouletteView" };
                _viewCam = new GameObject("TableCam").AddComponent<Camera>();
                _viewCam.transform.SetParent(transform, false);
                _viewCam.targetTexture = _viewRt;
                _viewCam.fieldOfView = 30f;
                _viewCam.nearClipPlane = 0.05f;
                // Exclude every viewmodel/UI layer — hands, gun, held spray — which all render
                // near-camera within a few metres and otherwise occupy the whole frame.
                _viewCam.cullingMask = ~LayerMask.GetMask("ViewModel", "UI");
            }
            Vector3 center = _wheel != null ? _wheel.position : transform.position;
            float wheelR = 0.85f;
            var wr = _wheel != null ? _wheel.GetComponent<Renderer>() : null;
            // The wheel radius comes from the renderer's world bounds when available, falling back
            // to 0.85 for a wheel without a renderer.
            if (wr != null) wheelR = Mathf.Max(wr.bounds.extents.x, wr.bounds.extents.z);
            Vector3 outward = Vector3.ProjectOnPlane(viewer - center, Vector3.up);
            // When the viewer stands directly over the centre, the flattened direction is near
            // zero, so the table's forward is used instead.
            if (outward.sqrMagnitude < 0.0001f) outward = transform.forward;
            // Half of the 30-degree field of view is 15 degrees. Distance r/tan(15°) fits the
            // radius into the half-frame, and 1.1 adds margin: r = 0.85 gives about 3.49.
            float dist = wheelR / Mathf.Tan(15f * Mathf.Deg2Rad) * 1.1f;   // wheel fills the frame
            const float elevation = 50f * Mathf.Deg2Rad;                   // looking down at it
            // The camera sits on a 50-degree elevation arc, offset horizontally by dist·cos and
            // vertically by dist·sin.
            _viewCam.transform.position = center + outward.normalized * (dist * Mathf.Cos(elevation))
                                               + Vector3.up * (dist * Mathf.Sin(elevation));
            _viewCam.transform.LookAt(center);
            _viewCam.enabled = true;
            return _viewRt;
        }

        public void HideView() { if (_viewCam != null) _viewCam.enabled = false; }

        static IGameServer Server => GameSession.I == null ? null : GameSession.I.Server;

        void Start()
        {
            BuildWheel();
            // The binding is made now for the current server and remade whenever the session swaps
            // servers.
            Bind(Server);
            if (GameSession.I != null) GameSession.I.ServerChanged += Bind;
        }

        void OnDestroy()
        {
            if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
            // The binding is undone here because the server can outlive the table and would
            // otherwise call back into a destroyed object.
            if (_bound != null) _bound.RouletteResolved -= OnResolved;
            if (_viewRt != null) { _viewRt.Release(); Destroy(_viewRt); }
            if (Active == this) Active = null;
        }

        /// <summary>
        ///   Swap the resolved-event binding without ever stacking it.
        /// </summary>
        void Bind(IGameServer s)
        {
            // The previous server is unsubscribed before switching, so rebinding the same server
            // never adds the handler twice.
            if (_bound != null) _bound.RouletteResolved -= OnResolved;
            _bound = s;
            if (s != null) s.RouletteResolved += OnResolved;
        }

        IGameServer _bound;

        static Transform FindDeep(Transform t, string name)
        {
            // The search includes inactive children and skips the root itself, so a table named
            // "Wheel" cannot match itself.
            foreach (var x in t.GetComponentsInChildren<Transform>(true))
                if (x != t && x.name == name) return x;
            return null;
        }

        void BuildWheel()
        {
            // The deck ships the wheel + ball as a modelled asset child ("Wheel");
            // the programmatic red cylinder is the fallback for a bare table only.
            var deck = FindDeep(transform, "Wheel");
            if (deck != null)
            {
                _wheel = deck;
                _ball = deck.Find("Ball");   // the spin/settle code drives it when it exists
                return;
            }
            float topY = 0.5f;
            var parentR = GetComponent<Renderer>();
            // The wheel is placed on the table's top surface, with the world-space bounds top
            // converted into local height.
            if (parentR != null) topY = transform.InverseTransformPoint(parentR.bounds.max).y;

            // The wheel: a disc with numbered pockets in red/black/green and a white ball.
            // The server's outcome is played out by Spin.
            var wheel = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            wheel.name = "Wheel";
            Destroy(wheel.GetComponent<Collider>());
            wheel.transform.SetParent(transform, false);
            wheel.transform.localPosition = new Vector3(0f, topY + 0.04f, 0f);
            wheel.transform.localScale = new Vector3(0.78f, 0.03f, 0.78f);
            wheel.GetComponent<Renderer>().sharedMaterial = Mats.Clone("FishBase", new Color(0.55f, 0.08f, 0.08f));
            for (int k = 0; k < Roulette.WheelOrder.Length; k++)       // interleaved, like a real pocket track
            {
                var pocket = GameObject.CreatePrimitive(PrimitiveType.Cube);
                pocket.name = "P" + Roulette.WheelOrder[k];
                Destroy(pocket.GetComponent<Collider>());
                pocket.transform.SetParent(wheel.transform, false);
                // Pockets are spaced evenly by their index in WheelOrder. Spin derives its target
                // angle from the same index, so the two formulas must stay in step.
                float a = k / (float)Roulette.WheelOrder.Length * Mathf.PI * 2f;
                // These positions are in the cylinder's local space, which is scaled (0.78, 0.03,
                // 0.78), so heights such as 1.2 are very small in world units.
                pocket.transform.localPosition = new Vector3(Mathf.Sin(a) * 0.42f, 1.2f, Mathf.Cos(a) * 0.42f);
                pocket.transform.localRotation = Quaternion.Euler(0f, a * Mathf.Rad2Deg, 0f);
                pocket.transform.localScale = new Vector3(0.06f, 0.6f, 0.12f);
                int n = Roulette.WheelOrder[k];
                Color c = n == 0 ? new Color(0.1f, 0.5f, 0.2f)
                        : Roulette.IsRed(n) ? new Color(0.85f, 0.12f, 0.12f)
                        : new Color(0.08f, 0.08f, 0.1f);
                pocket.GetComponent<Renderer>().sharedMaterial = Mats.Clone("FishBase", c);
            }
            var ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            ball.name = "Ball";
            Destroy(ball.GetComponent<Collider>());
            ball.transform.SetParent(wheel.transform, false);
            // The large local Y scale cancels the wheel's flat 0.03 Y scale, so the ball comes out
            // roughly round.
            ball.transform.localScale = new Vector3(0.06f, 1.6f, 0.06f);
            ball.transform.localPosition = new Vector3(0f, 1.5f, 0.46f);
            ball.GetComponent<Renderer>().sharedMaterial = Mats.Get("Flash");
            _wheel = wheel.transform;
            _ball = ball.transform;
        }

        public override void Interact(PlayerAvatar player)
        {
            // Active tells the HUD which table the roulette UI refers to; OnDestroy clears it if
            // this table goes away.
            Active = this;
            Hud.OpenRoulette();
        }

        void OnResolved(RouletteOutcome o)
        {
            LastOutcome = o;
            // A new outcome during a spin cancels the old coroutine, which never reaches its end,
            // so the new spin restarts the state and _spin is replaced.
            if (_spin != null) { StopCoroutine(_spin); }
            _spin = StartCoroutine(Spin(o));
        }

        /// <summary>
        ///   The reveal. Wheel rotation is presentation only — the server
        ///   already decided the pocket; the ball's orbit eases toward the
        ///   winning angle and settles there.
        /// </summary>
        System.Collections.IEnumerator Spin(RouletteOutcome o)
        {
            Spinning = true;
            DisplayedNumber = -1;
            Sfx.PlayAt("reel", transform.position, 0.5f, 1.4f);
            float t = 0f;
            float startWheel = _wheelAngle;
            float wheelTurns = 360f * 3f;
            // The target angle uses the same index-to-angle mapping as BuildWheel's pockets. Index
            // 9 of 37 gives about 87.6 degrees.
            float pocketAngle = Roulette.PocketIndex(o.Number) / (float)Roulette.WheelOrder.Length * 360f;
            // ball comes from the other way, on a fast lane, and bleeds out
            float ballStart = 0f;
            float ballTurns = -360f * 5f;
            while (t < RevealS)
            {
                t += Time.deltaTime;
                float n = Mathf.Clamp01(t / RevealS);
                float e = 1f - Mathf.Pow(1f - n, 3f);   // ease-out-cubic: starts fast, settles
                _wheelAngle = startWheel + wheelTurns * e;
                if (_wheel != null) _wheel.localRotation = Quaternion.Euler(0f, _wheelAngle, 0f);
                if (_ball != null)
                {
                    // ball races opposite, bleeding from its fast lane at the rim down to a dead
                    // stop over its winning pocket.
                    float ba = (Mathf.LerpAngle(ballStart, pocketAngle, e) + ballTurns * (1f - e)) * Mathf.Deg2Rad;
                    float r = Mathf.Lerp(0.46f, 0.42f, e);   // rim, then the rim of the pockets
                    _ball.localPosition = new Vector3(
                        Mathf.Sin(ba) * r,
                        1.5f + Mathf.Abs(Mathf.Sin(t * 20f)) * 0.3f * (1f - e),
                        Mathf.Cos(ba) * r);
                }
                yield return null;
            }
            // The loop ends when t reaches RevealS, and at that point e is exactly 1, so the last
            // frame matches the settled pose.
            DisplayedNumber = o.Number;     // settled: show the result
            Spinning = false;
            var label = o.Number == 0 ? "GREEN" : Roulette.IsRed(o.Number) ? "RED" : "BLACK";
            string who = Server != null && o.PlayerId == Server.LocalPlayerId ? "you" : NameOf(o.PlayerId);
            var p = transform.position + Vector3.up * 1.6f;
            Fx.Popup(p, $"{o.Number} {label}", o.Number == 0 ? Color.green
                     : Roulette.IsRed(o.Number) ? new Color(1f, 0.3f, 0.3f) : Color.white, 5f);
            Fx.Popup(p + Vector3.up * 0.5f,
                o.Payout > 0 ? $"{who} +{o.Payout - o.BetCoins} fish" : $"{who} -{o.BetCoins} fish",
                o.Payout > 0 ? new Color(1f, 0.8f, 0.2f) : new Color(0.8f, 0.8f, 0.8f), 3.5f);
            Sfx.PlayAt(o.Payout > 0 ? "bing" : "snap", transform.position, o.Payout > 0 ? 0.9f : 0.4f);
            _spin = null;
        }

        static string NameOf(ulong pid)
        {
            var s = Server;
            // A player who cannot be found, or one with an empty name, is shown as "someone".
            if (s != null && s.TryGetPlayer(pid, out var wp) && !string.IsNullOrEmpty(wp.Name)) return wp.Name;
            return "someone";
        }

        Coroutine _spin;
    }

    public class VendingMachine : Interactable
    {
        Light _glow;

        public override string Prompt => InteractionProbe.Key + "vending machine   guns & ammo";

        void Start()
        {
            Transform front = null;
            foreach (var x in GetComponentsInChildren<Transform>(true))
                if (x != transform && x.name == "Front") { front = x; break; }
            var go = new GameObject("Glow");
            go.transform.SetParent(transform, false);
            // The glow sits 0.4 in front of a "Front" child when there is one; otherwise it uses a
            // fixed local offset.
            go.transform.localPosition = front != null
                ? transform.InverseTransformPoint(front.position) + new Vector3(0f, 0f, 0.4f)
                : new Vector3(0f, 0.1f, 0.9f);
            _glow = go.AddComponent<Light>();
            _glow.type = LightType.Point;
            _glow.color = new Color(0.3f, 0.9f, 1f);
            _glow.range = 3.5f; _glow.intensity = 1.2f;
        }

        void Update()
        {
            if (_glow == null) return;
            // A random dip of -0.6, with a 1% chance per frame, lands on top of the ±0.15 pulse.
            // It is rolled locally, so players see different flickers.
            _glow.intensity = 1.1f + Mathf.Sin(Time.time * 5f) * 0.15f
                              + (Random.value < 0.01f ? -0.6f : 0f);   // occasional flicker, local only
        }

        public override void Interact(PlayerAvatar player)
        {
            Sfx.PlayAt("coin", transform.position, 0.6f, 0.8f);
            Hud.OpenShop(Vendor.Machine);
        }
    }
}
