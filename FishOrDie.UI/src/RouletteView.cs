/*
 * Builds a roulette betting panel entirely in code, with a wallet line, a rendered view of the
 * active table, a chip picker, a Spin button and a betting grid of number buttons, edge dots and
 * outside bets. The player picks a chip and a bet, and Spin sends them to the current game server.
 * A five-second timeout guards the request. When the server reports an outcome for the local
 * player, a delayed reveal sets the banner, plays a sound and re-enables Spin. Server event
 * subscriptions follow GameSession's current server through Bind and Unbind. SafeAreaFitter
 * stretches its RectTransform over the canvas and insets it by the screen safe area, converted to
 * canvas units and never smaller than fixed minimum margins.
 */
namespace FishOrDie.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using FishOrDie.Core.Net;
    using FishOrDie.Gameplay;
    using FishOrDie.Rules;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class RouletteView : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Chip values offered as buttons; the default Chip of 50 is among them, so one button is
        /// highlighted right after Build.
        /// </summary>
        private static readonly long[] Chips = { 10, 50, 100, 500 };
        /// <summary>
        /// Colour of an unselected edge dot; PlaceBet restores it on every dot that is not the
        /// current bet.
        /// </summary>
        private static readonly Color EdgeIdle = new(1f, 1f, 1f, 0.55f);

        private UIManager _ui;

        private TMP_Text _wallet;
        private TMP_Text _betLabel;
        private TMP_Text _banner;
        private TMP_Text _message;

        private RawImage _tableView;
        /// <summary>
        /// Table whose view texture is currently shown; OnDisable hides that view and forgets it.
        /// </summary>
        private RouletteTable _shown;

        private Button _spinButton;

        /// <summary>
        /// Server whose events are subscribed; Unbind must remove the handlers from this same
        /// instance, not from whatever Server returns now.
        /// </summary>
        private IGameServer _bound;
        /// <summary>
        /// Running Reveal coroutine, or null; Revealing is derived from it.
        /// </summary>
        private Coroutine _reveal;
        private readonly List<(Button, long)> _chipButtons = new();
        /// <summary>
        /// Every grid button with the bet it places, so PlaceBet can mark exactly the matching one
        /// as selected.
        /// </summary>
        private readonly List<(Button, BetKind, byte)> _betButtons = new();
        /// <summary>
        /// Dot images of the edge bets, resized and recoloured by PlaceBet.
        /// </summary>
        private readonly List<(Image, BetKind, byte)> _edgeBets = new();

        /// <summary>
        /// Unscaled time after which Update clears the message line.
        /// </summary>
        private float _messageUntil;

        public long Chip { get; private set; } = 50;

        /// <summary>
        /// Null until the first PlaceBet; Spin refuses to send while it is null.
        /// </summary>
        public BetKind? Bet { get; private set; }
        public byte BetValue { get; private set; }

        public bool Revealing => _reveal != null;
        public RouletteOutcome? LastOutcome { get; private set; }
        /// <summary>
        /// True from the SpinRoulette request until an outcome, an economy error or the timeout
        /// clears it.
        /// </summary>
        public bool AwaitingSpin { get; private set; }

        private static IGameServer Server =>
            GameSession.I != null ? GameSession.I.Server : null;

        /// <summary>
        /// Must run before Open, which uses _ui and _tableView. The dialog's body and footer are
        /// hidden, and every control is parented to their shared parent and placed by centre from
        /// its top-left corner.
        /// </summary>
        public void Build(UIManager ui)
        {
            _ui = ui;
            var card = UIFactory.Dialog(ui.Canvas.transform, "RoulettePanel", "Roulette",
                new Vector2(780, 350), out RectTransform body, out RectTransform footer, out _);
            ui.Register(UIState.Roulette, card.gameObject);
            Transform p = body.parent;
            body.gameObject.SetActive(false);
            footer.gameObject.SetActive(false);

            UIFactory.Anchor((RectTransform)UIFactory.IconButton(p, "Close", "x", () => _ui.Close(), 32).transform,
                new Vector2(1, 1), new Vector2(-16, -16), new Vector2(32, 32));

            _wallet = UIFactory.Mono(p, "Wallet", "", 12, Theme.Ink2, TextAlignmentOptions.Right);
            UIFactory.Anchor(_wallet.rectTransform,
                new Vector2(1, 1), new Vector2(-60, -28), new Vector2(420, 20));

            var viewGo = new GameObject("TableView", typeof(RectTransform), typeof(RawImage));
            viewGo.transform.SetParent(p, false);
            _tableView = viewGo.GetComponent<RawImage>();
            _tableView.raycastTarget = false;
            Place(_tableView.rectTransform, new Vector2(119, -124), new Vector2(190, 104));

            _banner = UIFactory.Text(p, "Banner", "", 12, Theme.Ink, TextAlignmentOptions.Center, true);
            _banner.textWrappingMode = TextWrappingModes.NoWrap;
            Place(_banner.rectTransform, new Vector2(119, -186), new Vector2(190, 18));

            Place(UIFactory.Caps(p, "ChipLabel", "Chip", 11, Theme.Ink2,
                TextAlignmentOptions.Center).rectTransform,
                new Vector2(119, -205), new Vector2(190, 14));

            // Chips are centred on x = 119: (i - 1.5) * 48 gives offsets -72, -24, 24 and 72.
            for (int i = 0; i < Chips.Length; i++)
            {
                long chip = Chips[i];
                var b = UIFactory.Button(p, $"Chip{chip}", chip.ToString(), () => SelectChip(chip),
                    new Vector2(44, 32), Tone.Secondary);
                Mono(b, 13);
                Place(b.GetComponent<RectTransform>(),
                    new Vector2(119 + (i - 1.5f) * 48, -230), new Vector2(44, 32));
                _chipButtons.Add((b, chip));
            }

            _betLabel = UIFactory.Text(p, "BetLabel", "Pick a bet", 12, Theme.Ink2,
                TextAlignmentOptions.Center, false);
            _betLabel.textWrappingMode = TextWrappingModes.NoWrap;
            Place(_betLabel.rectTransform, new Vector2(119, -262), new Vector2(190, 28));

            _spinButton = UIFactory.Button(p, "Spin", "Spin", Spin,
                new Vector2(190, 50), Tone.Primary, "rotate-ccw");
            Place(_spinButton.GetComponent<RectTransform>(), new Vector2(119, -302), new Vector2(190, 50));

            _message = UIFactory.Text(p, "Message", "", 12, Theme.Buoy, TextAlignmentOptions.Center, true);
            Place(_message.rectTransform, new Vector2(119, -337), new Vector2(190, 16));

            float xEdge = 230;
            float topRow = -98;
            float wStep = 38, hStep = 34;

            // Zero spans all three rows: its height is three cells, and its centre, topRow - 1.5 *
            // hStep = -149, is the middle row's centre.
            BetButton(p, "0", BetKind.Straight, 0,
                new Vector2(xEdge + wStep * 0.5f, topRow - hStep * 1.5f),
                new Vector2(wStep - 4, hStep * 3 - 4), Theme.Water, Color.white);

            // Number n sits in column (n-1)/3 and row (n-1)%3, with row 0 lowest. For example, 5
            // is column 1, row 1, so x = 230 + 38 * 2.5 = 325 and y = -98 - 34 * 1.5 = -149.
            for (int n = 1; n <= 36; n++)
            {
                int col = (n - 1) / 3;
                int row = (n - 1) % 3;
                float x = xEdge + wStep * (1.5f + col);
                float y = topRow - hStep * (2.5f - row);
                Color bg = Roulette.IsRed(n) ? Theme.Buoy : Theme.Ink;
                BetButton(p, n.ToString(), BetKind.Straight, (byte)n,
                    new Vector2(x, y), new Vector2(wStep - 4, hStep - 4), bg, Color.white);
            }

            for (int n = 1; n <= 36; n++)
            {
                int col = (n - 1) / 3;
                int row = (n - 1) % 3;
                float x = xEdge + wStep * (1.5f + col);
                float y = topRow - hStep * (2.5f - row);

                // Edge bets are named by their lowest number: SplitUp joins n with n+1 in the same
                // column of three, SplitAcross joins n with n+3 in the next column, and Corner covers n,
                // n+1, n+3 and n+4; Describe relies on the same encoding.
                if (row < 2)
                    EdgeBet(p, BetKind.SplitUp, (byte)n, new Vector2(x, y + hStep * 0.5f));

                // Column 11 holds 34 to 36 and has no next column, so it gets no across split; row
                // 2 likewise has no n+1 above it.
                if (col < 11)
                    EdgeBet(p, BetKind.SplitAcross, (byte)n, new Vector2(x + wStep * 0.5f, y));

                if (row < 2 && col < 11)
                    EdgeBet(p, BetKind.Corner, (byte)n,
                        new Vector2(x + wStep * 0.5f, y + hStep * 0.5f));
            }

            // Street n covers 3n+1 to 3n+3, with its dot on the grid's bottom edge (topRow - 3 *
            // hStep = -200) under column n. Six line n sits on the same edge between columns n and
            // n+1; the last column has no neighbour, so there are only 11.
            for (int n = 0; n < 12; n++)
            {
                EdgeBet(p, BetKind.Street, (byte)n,
                    new Vector2(xEdge + wStep * (1.5f + n), topRow - hStep * 3));

                if (n < 11)
                    EdgeBet(p, BetKind.SixLine, (byte)n,
                        new Vector2(xEdge + wStep * (2 + n), topRow - hStep * 3));
            }

            // Fixed text; it does not read Roulette.Multiple, unlike the bet label.
            Place(UIFactory.Text(p, "Odds",
                "Number 35:1 · split 17:1 · street 11:1 · corner 8:1 · six line 5:1 · dozen, column 2:1 · the rest 1:1",
                10, Theme.Ink2, TextAlignmentOptions.Center, false).rectTransform,
                new Vector2(xEdge + wStep * 7, topRow - hStep * 5.5f), new Vector2(wStep * 14, 14));

            // Column bets stand right of grid column 11. Value r matches the row index, so value 0
            // is the bottom row, which starts at 1.
            float rightX = xEdge + wStep * 13.5f;
            for (int r = 0; r < 3; r++)
            {
                float y = topRow - hStep * (2.5f - r);
                BetButton(p, "2:1", BetKind.Column, (byte)r,
                    new Vector2(rightX, y), new Vector2(wStep - 4, hStep - 4), Theme.SurfaceCard, Theme.Ink);
            }

            string[] dozens = { "1st 12", "2nd 12", "3rd 12" };
            // Each dozen spans four grid columns: the centre 3 + 4d is the midpoint of column
            // centres 1.5 + 4d and 4.5 + 4d.
            for (int d = 0; d < 3; d++)
            {
                BetButton(p, dozens[d], BetKind.Dozen, (byte)d,
                    new Vector2(xEdge + wStep * (3 + 4 * d), topRow - hStep * 3.6f),
                    new Vector2(wStep * 4 - 4, hStep - 4), Theme.SurfaceCard, Theme.Ink);
            }

            var (black, blackInk) = (Theme.Ink, Theme.Paper);
            var redInk = Color.white;

            (string Label, BetKind Kind, Color C, Color Fg)[] low = {
                ("1-18",  BetKind.Low,    Theme.SurfaceCard, Theme.Ink),
                ("Even",  BetKind.Even,   Theme.SurfaceCard, Theme.Ink),
                ("Red",   BetKind.Red,    Theme.Buoy,        redInk),
                ("Black", BetKind.Black,  black,             blackInk),
                ("Odd",   BetKind.Odd,    Theme.SurfaceCard, Theme.Ink),
                ("19-36", BetKind.High,   Theme.SurfaceCard, Theme.Ink),
            };
            // Outside bets are two cells wide in a row below the dozens. Each passes value 0,
            // since the kind alone names the bet.
            for (int i = 0; i < low.Length; i++)
            {
                var (label, kind, color, fg) = low[i];
                BetButton(p, label, kind, 0,
                    new Vector2(xEdge + wStep * (2 + 2 * i), topRow - hStep * 4.7f),
                    new Vector2(wStep * 2 - 4, hStep - 4), color, fg);
            }

            // Highlights the default chip; the bet label keeps its "Pick a bet" text until a bet
            // is placed.
            RefreshChips();
        }

        /// <summary>
        /// Does nothing when the button has no label.
        /// </summary>
        private static void Mono(Button b, float size)
        {
            var l = UIFactory.LabelOf(b);
            if (l == null)
                return;
            l.font = Theme.Mono;
            l.fontSize = size;
            l.characterSpacing = Theme.TrackingMono;
        }

        /// <summary>
        /// Anchors to the parent's top-left, so centre.y is negative downwards. The pivot is
        /// centred and anchoredPosition is set after it so that centre is the control's middle.
        /// </summary>
        private static void Place(RectTransform rt, Vector2 centre, Vector2 size)
        {
            UIFactory.Anchor(rt, new Vector2(0, 1), centre, size);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = centre;
        }

        /// <summary>
        /// Buttons on the card colour use the Secondary tone; coloured ones use Ghost with an
        /// explicit fill. Labels starting with a digit, such as numbers, "2:1", "1st 12" and
        /// "1-18", get the mono font.
        /// </summary>
        private Button BetButton(Transform parent, string label, BetKind kind, byte value,
            Vector2 pos, Vector2 size, Color color, Color fg)
        {
            var b = UIFactory.Button(parent, $"Bet_{kind}_{value}", label,
                () => PlaceBet(kind, value), size,
                color == Theme.SurfaceCard ? Tone.Secondary : Tone.Ghost);
            Place(b.GetComponent<RectTransform>(), pos, size);
            UIFactory.SetFill(b, color);
            UIFactory.SetLabelColor(b, fg);
            if (char.IsDigit(label[0]))
                Mono(b, 13);
            _betButtons.Add((b, kind, value));
            return b;
        }

        /// <summary>
        /// Subscribes to ServerChanged so a server swap while the panel is enabled rebinds the
        /// wallet, outcome and error handlers.
        /// </summary>
        private void OnEnable()
        {
            Bind(Server);

            if (GameSession.I != null)
                GameSession.I.ServerChanged += Bind;

            RefreshWallet();
        }

        /// <summary>
        /// Unhooks everything that OnEnable and Open set up and stops showing the table view.
        /// </summary>
        private void OnDisable()
        {
            if (GameSession.I != null)
                GameSession.I.ServerChanged -= Bind;

            Unbind();

            if (_shown != null)
                _shown.HideView();
            _shown = null;
        }

        /// <summary>
        /// Always unbinds first, so handlers are never attached twice. A null server leaves the
        /// view unbound.
        /// </summary>
        private void Bind(IGameServer s)
        {
            Unbind();
            _bound = s;
            if (s == null)
                return;

            s.RouletteResolved += OnResolved;
            s.WalletChanged += OnWallet;
            s.EconomyError += OnError;
        }

        private void Unbind()
        {
            if (_bound == null)
                return;

            _bound.RouletteResolved -= OnResolved;
            _bound.WalletChanged -= OnWallet;
            _bound.EconomyError -= OnError;
            _bound = null;
        }

        /// <summary>
        /// Compares instances, catching a server swap that happened without a ServerChanged call
        /// reaching this view.
        /// </summary>
        private void EnsureBound()
        {
            if (_bound != Server)
                Bind(Server);
        }

        public void Open()
        {
            EnsureBound();
            _ui.Open(UIState.Roulette);

            // With no active table, the image loses its texture and turns transparent. The view is
            // taken from the main camera's position, or from the table's own position when there
            // is no main camera.
            _shown = RouletteTable.Active;
            var cam = Camera.main;
            _tableView.texture = _shown != null
                ? _shown.ShowView(cam != null ? cam.transform.position : _shown.transform.position)
                : null;
            _tableView.color = _shown != null ? Color.white : Color.clear;

            Say("");
            RefreshWallet();
        }

        public void SelectChip(long chip)
        {
            Chip = chip;
            RefreshChips();
            RefreshBetLabel();
        }

        /// <summary>
        /// Grid buttons and edge dots share one (kind, value) key, so at most one of each is
        /// marked. The chosen dot grows from 8 to 14 units and takes the Rope colour.
        /// </summary>
        public void PlaceBet(BetKind kind, byte value)
        {
            Bet = kind;
            BetValue = value;
            foreach (var (b, k, v) in _betButtons)
                UIFactory.SetSelected(b, k == kind && v == value);

            foreach (var (c, k, v) in _edgeBets)
            {
                bool on = k == kind && v == value;
                c.color = on ? Theme.Rope : EdgeIdle;
                c.rectTransform.sizeDelta = on ? new Vector2(14, 14) : new Vector2(8, 8);
            }

            RefreshBetLabel();
        }

        private void EdgeBet(Transform parent, BetKind kind, byte value, Vector2 pos)
        {
            var dot = UIFactory.Image(parent, $"Bet_{kind}_{value}", Color.clear, true);
            Place(dot.rectTransform, pos, new Vector2(18, 18));

            var mark = UIFactory.Surface(dot.rectTransform, "Dot", EdgeIdle, 7, 2, Theme.Ink, false);
            UIFactory.Anchor(mark.rectTransform, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(8, 8));
            mark.rectTransform.pivot = new Vector2(0.5f, 0.5f);

            var button = dot.gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
            button.onClick.AddListener(() => PlaceBet(kind, value));

            _edgeBets.Add((mark, kind, value));
        }

        private static string Describe(BetKind kind, byte value)
        {
            switch (kind)
            {
                case BetKind.SplitUp:  return $"split {value}/{value + 1}";
                case BetKind.SplitAcross:   return $"split {value}/{value + 3}";
                case BetKind.Street: return $"street {3 * value + 1}–{3 * value + 3}";
                case BetKind.Corner: return $"corner {value}/{value + 1}/{value + 3}/{value + 4}";
                case BetKind.SixLine:return $"six line {3 * value + 1}–{3 * value + 6}";
                case BetKind.Straight: return "straight on " + value;
                case BetKind.Dozen:  return (value == 0 ? "1st" : value == 1 ? "2nd" : "3rd") + " dozen";
                case BetKind.Column: return "column " + (value + 1);
                default: return kind.ToString().ToLowerInvariant();
            }
        }

        private void RefreshBetLabel()
        {
            if (_betLabel == null)
                return;
            // Reads as the chip, the bet and the payout multiple from Roulette.Multiple, for
            // example "50 on split 5/6 · pays …:1".
            _betLabel.text = Bet.HasValue
                ? $"{Chip} on {Describe(Bet.Value, BetValue)} · pays {Roulette.Multiple(Bet.Value)}:1"
                : "Pick a bet";
        }

        private void RefreshChips()
        {
            foreach (var (b, chip) in _chipButtons)
                UIFactory.SetFill(b, chip == Chip ? Theme.Rope : Theme.SurfaceCard);
        }

        private void RefreshWallet()
        {
            var server = Server;
            if (_wallet != null)
            {
                // Shows the coin balance with thousands separators and the table limits, or
                // nothing when there is no server.
                _wallet.text = server != null
                    ? $"{server.Coins:N0} · MIN {Limits.RouletteMinBet} · MAX {Limits.RouletteMaxBet:N0}"
                    : "";
            }
        }

        /// <summary>
        /// Checks run in order: a server exists, a bet is chosen, no spin or reveal is in progress,
        /// and the balance covers the chip. Only then is the request sent.
        /// </summary>
        public void Spin()
        {
            EnsureBound();

            var server = Server;
            if (server == null)
                return;

            if (!Bet.HasValue)
            {
                Say("pick a bet first");
                return;
            }

            if (Revealing || AwaitingSpin)
            {
                Say("the wheel is still spinning");
                return;
            }

            if (server.Coins < Chip)
            {
                Say("not enough fish");
                return;
            }

            // AwaitingSpin is set before the request, so OnError and OnResolved will act on any
            // answer to it. Spin stays disabled until the reveal ends, an error arrives or the
            // timeout fires.
            AwaitingSpin = true;
            _spinButton.interactable = false;
            _banner.text = "";
            // The bet kind travels as its byte value, together with the grid value and the chip.
            server.SpinRoulette((byte)Bet.Value, BetValue, Chip);
            Say("");

            StartCoroutine(SpinTimeout());
        }

        /// <summary>
        /// Counts unscaled time, so a paused time scale does not stretch the five seconds. It ends
        /// quietly once AwaitingSpin is cleared elsewhere.
        /// </summary>
        private IEnumerator SpinTimeout()
        {
            float waited = 0f;
            while (AwaitingSpin && waited < 5f)
            {
                waited += Time.unscaledDeltaTime;
                yield return null;
            }
            if (AwaitingSpin)
            {
                AwaitingSpin = false;
                _spinButton.interactable = true;
                Say("no answer from the table");
            }
        }

        /// <summary>
        /// Errors that arrive while no spin is pending are ignored, so only the spin's own failure
        /// re-enables the button.
        /// </summary>
        private void OnError(string reason)
        {
            if (!AwaitingSpin)
                return;
            AwaitingSpin = false;
            _spinButton.interactable = true;
            Say(reason);
        }

        private void OnWallet(long balance, long delta, WalletReason r)
        {
            RefreshWallet();
        }

        /// <summary>
        /// Ignores outcomes for other players. A new outcome replaces any reveal still waiting, and
        /// the Spin button stays disabled until that reveal finishes.
        /// </summary>
        private void OnResolved(RouletteOutcome o)
        {
            var server = Server;
            if (server == null || o.PlayerId != server.LocalPlayerId)
                return;

            LastOutcome = o;
            AwaitingSpin = false;

            if (_reveal != null)
                StopCoroutine(_reveal);
            _reveal = StartCoroutine(Reveal(o));
        }

        /// <summary>
        /// After 3.2 seconds, net is payout minus stake. For example, a stake of 50 with a payout
        /// of 1,800 shows "You take 1,750". A payout of 0 shows that the table keeps the 50.
        /// </summary>
        private IEnumerator Reveal(RouletteOutcome o)
        {
            yield return new WaitForSeconds(3.2f);

            string colour = o.Number == 0
                ? "green"
                : Roulette.IsRed(o.Number) ? "red" : "black";
            long net = o.Payout - o.BetCoins;

            if (_banner != null)
            {
                _banner.text = o.Payout > 0
                    ? $"{o.Number} {colour}. You take {net:N0}."
                    : $"{o.Number} {colour}. The table keeps {o.BetCoins:N0}.";
            }

            if (o.Payout > 0)
            {
                Hud.Coins(net);
                Sfx.Play("bing", 0.8f, 1f);
            }
            else
                Sfx.Play("snap", 0.4f, 0.8f);

            RefreshWallet();
            _spinButton.interactable = true;
            // Clearing the handle makes Revealing false, so Spin accepts a new bet.
            _reveal = null;
        }

        /// <summary>
        /// Each call, even with empty text, resets the four-second lifetime of the message line.
        /// </summary>
        private void Say(string text)
        {
            if (_message == null)
                return;
            _message.text = text;
            _messageUntil = Time.unscaledTime + 4f;
        }

        /// <summary>
        /// Clears the message once its lifetime has passed, using unscaled time like Say.
        /// </summary>
        private void Update()
        {
            if (_message != null && _message.text.Length > 0
                && Time.unscaledTime > _messageUntil)
                _message.text = "";
        }
    }

    /// <summary>
    /// Keeps its RectTransform filling the root canvas, inset by the screen safe area.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class SafeAreaFitter : MonoBehaviour
    {
        /// <summary>
        /// Minimum insets in canvas units: x is left, y is right, z is top and w is bottom, as
        /// Apply reads them.
        /// </summary>
        public static readonly Vector4 Min = new(44, 24, 10, 21);

        /// <summary>
        /// Last safe area and canvas size applied; Update compares against them to decide whether
        /// to run Apply again.
        /// </summary>
        private Rect _applied;
        private Vector2 _size;
        private RectTransform _rt;
        private RectTransform _canvas;

        private void OnEnable()
        {
            _rt = (RectTransform)transform;
            var c = GetComponentInParent<Canvas>();
            // Uses the root canvas, because its rect matches the whole screen in canvas units.
            _canvas = c != null ? (RectTransform)c.rootCanvas.transform : null;
            Apply();
        }

        /// <summary>
        /// Re-applies when the safe area changes, such as on rotation, or when the canvas is
        /// resized.
        /// </summary>
        private void Update()
        {
            if (Screen.safeArea != _applied
                || (_canvas != null && _canvas.rect.size != _size))
                Apply();
        }

        private void Apply()
        {
            // Stored before the null-canvas return, so Update does not call Apply every frame when
            // there is no canvas.
            _applied = Screen.safeArea;
            if (_canvas == null)
                return;

            _size = _canvas.rect.size;
            // Clamped to 1 to avoid dividing by zero. The factors convert pixels to canvas units:
            // a 2400-pixel-wide screen on a 1920-unit canvas gives sw = 0.8, so a 132-pixel left
            // inset becomes 105.6.
            float w = Mathf.Max(1, Screen.width);
            float h = Mathf.Max(1, Screen.height);
            float sw = _size.x / w;
            float sh = _size.y / h;

            float l = _applied.xMin * sw;
            float r = (w - _applied.xMax) * sw;
            float b = _applied.yMin * sh;
            float t = (h - _applied.yMax) * sh;

            _rt.anchorMin = Vector2.zero;
            _rt.anchorMax = Vector2.one;
            // Each side takes the larger of its safe inset and its minimum; a bottom inset of 0
            // becomes 21. offsetMax is negated because it measures inward from the top-right
            // corner.
            _rt.offsetMin = new Vector2(Mathf.Max(l, Min.x), Mathf.Max(b, Min.w));
            _rt.offsetMax = new Vector2(-Mathf.Max(r, Min.y), -Mathf.Max(t, Min.z));
        }
    }
}
