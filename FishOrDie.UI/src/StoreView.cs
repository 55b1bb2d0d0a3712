/*
 * Builds and drives the store dialog, which has a Protection tab of two subscription tier cards, a
 * Doubloons tab of three pack cards, a note for platforms without a store, and a footer with a
 * status line and buttons. Build must run once before Open, Show or Refresh, because it creates
 * every element those methods touch. Open loads the platform catalogue, shows the dialog and picks
 * a tab, and Close returns to the state saved by Open. Refresh repaints prices, badges, button
 * labels, balance and status from PlatformStore and the current server. It runs on a tab switch,
 * on PlatformStore.Changed, and on PerksChanged from whichever server Bind has hooked while the
 * component is enabled.
 */
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// The minimal in-game store: two tabs, Protection and Doubloons. Everything it shows is a read of the
    /// server (subscription, balance) or of the platform store's catalogue (prices), so it has no fallback
    /// price of its own to drift from. Buying is then nothing but a request for the product id to the
    /// platform store.
    /// </summary>
    public class StoreView : MonoBehaviour
    {
        public enum Tab { Protection, Doubloons }

        /// <summary>The EULA link and the privacy policy, shown in the store's footer. The EULA is
        /// Apple's standard EULA, not a replacement agreement.</summary>
        public const string TermsUrl = "https://www.apple.com/legal/internet-services/itunes/dev/stdeula/";

        public const string PrivacyUrl = "https://game.example/privacy/";

        UIManager _ui;
        /// <summary>
        /// Gameplay is the default, so Close before any Open goes back to gameplay.
        /// </summary>
        UIState _returnTo = UIState.Gameplay;
        Tab _tab;

        TMP_Text _title, _status;
        Button _tabProtection, _tabDoubloons, _restore;
        RectTransform _protection, _doubloons, _unsupported;
        HudStatView _balance;
        /// <summary>
        /// Build fills these two arrays by index: two tier cards, and one pack card per index read
        /// from Store.Packs[0..2].
        /// </summary>
        readonly Tier[] _tiers = new Tier[2];
        readonly Pack[] _packs = new Pack[3];
        /// <summary>
        /// Keeps the server whose PerksChanged holds Refresh, so Bind can unhook that same server
        /// later.
        /// </summary>
        IGameServer _bound;

        public Tab Current => _tab;

        /// <summary>The status line, for tests.</summary>
        public string StatusText => _status != null ? _status.text : "";

        /// <summary>
        /// Null when there is no session. Callers then treat protection as none and show the
        /// balance as a dash.
        /// </summary>
        static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        /// <summary>The window frame and its tabs.</summary>
        public void Build(UIManager ui)
        {
            _ui = ui;

            // The title written here is replaced by Show on each tab change.
            var dialog = UIFactory.Dialog(ui.Canvas.transform, "StorePanel", "Protection", new Vector2(640f, 380f),
                out var body, out var foot, out _title);
            // Registering the dialog lets _ui.Open(UIState.Store) show it.
            ui.Register(UIState.Store, dialog.gameObject);

            // The close button and tabs go on body's parent, so they sit on the panel frame rather
            // than in the tab content.
            var panel = body.parent;
            UIFactory.Anchor((RectTransform)UIFactory.IconButton(panel, "Close", "x", Close, 32f, Tone.Ghost).transform,
                new Vector2(1f, 1f), new Vector2(-16f, -16f), new Vector2(32f, 32f));

            // Only two tabs, so a segmented control is more than is needed.
            var tabs = UIFactory.Rect(panel, "Tabs");
            UIFactory.Anchor(tabs, new Vector2(1f, 1f), new Vector2(-60f, -20f), new Vector2(240f, 34f));
            // A top-right pivot keeps the tab strip pinned to the corner, 60 points in from the
            // close button.
            tabs.pivot = new Vector2(1f, 1f);
            // With childControlWidth off, each tab keeps its own 112-point width.
            UIFactory.Row(tabs, 6f, TextAnchor.MiddleRight).childControlWidth = false;
            _tabProtection = TabButton(tabs, "TabProtection", "Protection", Tab.Protection);
            _tabDoubloons = TabButton(tabs, "TabDoubloons", "Doubloons", Tab.Doubloons);

            // Protection

            _protection = UIFactory.Rect(body, "Protection");
            // Both panes fill the whole body and overlap. Refresh activates at most one of them.
            UIFactory.Stretch(_protection, 0f);
            var intro = UIFactory.Text(_protection, "Lead", "Without it, a death takes every fish buck in your pockets. It covers every device on your account.",
                13f, Theme.Ink2, TextAlignmentOptions.TopLeft, false);
            intro.textWrappingMode = TextWrappingModes.Normal;
            var introRect = intro.rectTransform;
            introRect.anchorMin = new Vector2(0f, 1f);
            introRect.anchorMax = new Vector2(1f, 1f);
            introRect.pivot = new Vector2(0.5f, 1f);
            introRect.anchoredPosition = Vector2.zero;
            introRect.sizeDelta = new Vector2(0f, 34f);

            var tiers = UIFactory.Rect(_protection, "Tiers");
            tiers.anchorMin = Vector2.zero;
            tiers.anchorMax = Vector2.one;
            tiers.offsetMin = Vector2.zero;
            // Stops the card row 42 points below the top: 34 for the lead text plus an 8-point
            // gap.
            tiers.offsetMax = new Vector2(0f, -42f);
            var row = UIFactory.Row(tiers, 12f, TextAnchor.UpperLeft);
            row.childForceExpandWidth = true;

            // DeathLossPercent gives the share lost on death. The card shows its complement, so a
            // result of 25 would read "Keep 75%".
            _tiers[0] = TierCard(tiers, Store.ProductBasic, "Basic", Store.DeathLossPercent(ServerPerks.BasicProtection), "", Tone.Secondary);
            // Only Premium gets a bonus line. N0 adds group separators, so 5000 would read "5,000"
            // in an English culture.
            _tiers[1] = TierCard(tiers, Store.ProductPremium, "Premium", Store.DeathLossPercent(ServerPerks.PremiumProtection),
                "+" + string.Format("{0:N0}", Store.PremiumSignupDoubloons) + " fish bucks, once", Tone.Primary);

            // Doubloons

            _doubloons = UIFactory.Rect(body, "Doubloons");
            UIFactory.Stretch(_doubloons, 0f);
            var head = UIFactory.Text(_doubloons, "Lead", "Doubloons buy outfits from the old man. They never buy fish bucks or gear.", 13f, Theme.Ink2,
                TextAlignmentOptions.TopLeft, false);
            head.textWrappingMode = TextWrappingModes.Normal;
            var headRect = head.rectTransform;
            headRect.anchorMin = new Vector2(0f, 1f);
            headRect.anchorMax = new Vector2(1f, 1f);
            headRect.pivot = new Vector2(0.5f, 1f);
            headRect.offsetMin = new Vector2(0f, -34f);
            // Ends the lead 150 points short of the right edge to leave room for the balance stat.
            headRect.offsetMax = new Vector2(-150f, 0f);

            _balance = UIFactory.HudStat(_doubloons, "Balance", "You have", "0", "coins", Accent.Rope, 16f);
            // The pivot set next moves the anchored point to the stat's top-right corner, so it
            // hugs the pane's corner.
            UIFactory.Anchor((RectTransform)_balance.transform, new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(10f, 32f));
            ((RectTransform)_balance.transform).pivot = new Vector2(1f, 1f);

            var packs = UIFactory.Rect(_doubloons, "Packs");
            packs.anchorMin = Vector2.zero;
            packs.anchorMax = Vector2.one;
            packs.offsetMin = Vector2.zero;
            packs.offsetMax = new Vector2(0f, -42f);
            var packRow = UIFactory.Row(packs, 12f, TextAnchor.UpperLeft);
            packRow.childForceExpandWidth = true;

            for (var i = 0; i < _packs.Length; i++)
            {
                // Only the last pack is given the best-value badge.
                _packs[i] = PackCard(packs, Store.Packs[i], i == _packs.Length - 1);
            }

            // States

            _unsupported = UIFactory.Rect(body, "Unsupported");
            // Refresh shows this note in place of both tabs when PlatformStore.Supported is false.
            UIFactory.Stretch(_unsupported, 0f);
            UIFactory.Stretch(UIFactory.Prose(_unsupported, "Note",
                "The store is on the iPhone app. What you buy there is on your account everywhere: sign in with the same Game Center, "
                + "or link this device in Settings.").rectTransform, 0f);

            // Status and footer buttons, on one row.

            _status = UIFactory.Text(foot, "Status", "", 12f, Theme.Ink2, TextAlignmentOptions.MidlineLeft, false);
            _status.textWrappingMode = TextWrappingModes.Normal;
            UIFactory.Stretch(_status.rectTransform, 0f);
            // The right 300 points of the footer are left for the three buttons (92 + 76 + 84 =
            // 252 wide, plus spacing).
            _status.rectTransform.offsetMax = new Vector2(-300f, 0f);
            // ignoreLayout stops any layout group on the footer from placing the status text, so
            // it keeps the stretch set above.
            _status.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;

            // The Restore button is hidden by Refresh whenever the platform store is unsupported.
            _restore = UIFactory.Button(foot, "Restore", "Restore", PlatformStore.Restore, new Vector2(92f, 34f), Tone.Ghost);
            UIFactory.Button(foot, "Terms", "Terms", () => Application.OpenURL(TermsUrl), new Vector2(76f, 34f), Tone.Ghost);
            UIFactory.Button(foot, "Privacy", "Privacy", () => Application.OpenURL(PrivacyUrl), new Vector2(84f, 34f), Tone.Ghost);
        }

        /// <summary>
        /// Builds one tier card and returns the handles Refresh updates later. The price shows a
        /// dash until the catalogue has the product, and the button goes through OnTier with this
        /// card's id.
        /// </summary>
        Tier TierCard(RectTransform parent, string id, string name, int lossPercent, string extra, Tone tone)
        {
            var card = UIFactory.Rect(UIFactory.Card(parent, name), "Content");
            UIFactory.Stretch(card, 0f);
            var col = UIFactory.Column(card, 2f, TextAnchor.UpperLeft, new RectOffset(16, 16, 14, 12));
            col.childForceExpandWidth = true;

            var head = UIFactory.Rect(card, "Head");
            UIFactory.Size(head, h: 18f);
            var title = UIFactory.Caps(head, "Name", name, 13f, Theme.Ink2, TextAlignmentOptions.Left);
            UIFactory.Stretch(title.rectTransform, 0f);

            // The badge sits on the right, the title keeps the width.
            var badge = UIFactory.Badge(head, "Active", "Active", Accent.Water);
            UIFactory.Anchor(badge, new Vector2(1f, 0.5f), Vector2.zero, badge.sizeDelta);
            badge.pivot = new Vector2(1f, 0.5f);

            // The tier's percent is fixed at build time, so a change in the loss rules needs a
            // rebuild.
            var kept = UIFactory.Display(card, "Keep", $"Keep {100 - lossPercent}%", 30f, Theme.Ink, TextAlignmentOptions.Left);
            UIFactory.Size(kept, h: 32f);
            var keptSub = UIFactory.Text(card, "Of", "of your pocket when you die", 13f, Theme.Ink2, TextAlignmentOptions.Left, false);
            UIFactory.Size(keptSub, h: 16f);

            // For Basic the extra text is empty, but the row keeps its 18-point height so both
            // cards line up.
            var bonus = UIFactory.Text(card, "Bonus", extra, 13f, Theme.Ink, TextAlignmentOptions.Left, true);
            UIFactory.Size(bonus, h: 18f);

            var price = UIFactory.Mono(card, "Price", "–", 15f, Theme.Rope, TextAlignmentOptions.Left);
            UIFactory.Size(price, h: 22f);

            var buy = UIFactory.Button(card, "Buy", "Subscribe", () => OnTier(id), new Vector2(10f, 34f), tone);
            UIFactory.Size(buy, h: 34f);

            return new Tier { Id = id, Price = price, Buy = buy, Active = badge };
        }

        /// <summary>
        /// Builds one pack card. Its buy button always sends a purchase request for the id, with no
        /// manage path as tiers have.
        /// </summary>
        Pack PackCard(RectTransform parent, string id, bool best)
        {
            var card = UIFactory.Rect(UIFactory.Card(parent, "Pack_" + Store.DoubloonsIn(id)), "Content");
            UIFactory.Stretch(card, 0f);
            var col = UIFactory.Column(card, 2f, TextAnchor.UpperLeft, new RectOffset(16, 16, 14, 12));
            col.childForceExpandWidth = true;

            // The best-value badge keeps its own row so it cannot collide with the amount;
            // the heading holds a fixed height whether or not the badge is there.
            var head = UIFactory.Rect(card, "Head");
            // The fixed 22-point head is there even without a badge, so the amounts line up across
            // all cards.
            UIFactory.Size(head, h: 22f);
            if (best)
            {
                var badge = UIFactory.Badge(head, "Best", "Best value", Accent.Rope);
                UIFactory.Anchor(badge, new Vector2(0f, 0.5f), Vector2.zero, badge.sizeDelta);
                badge.pivot = new Vector2(0f, 0.5f);
            }

            var amount = UIFactory.Mono(card, "Amount", Store.DoubloonsIn(id).ToString("N0"), 30f, Theme.Ink, TextAlignmentOptions.Left);
            UIFactory.Size(amount, h: 40f);
            var label = UIFactory.Caps(card, "Label", "Doubloons", 13f, Theme.Ink2, TextAlignmentOptions.Left);
            UIFactory.Size(label, h: 16f);

            var price = UIFactory.Mono(card, "Price", "–", 15f, Theme.Rope, TextAlignmentOptions.Left);
            UIFactory.Size(price, h: 22f);

            var buy = UIFactory.Button(card, "Buy", "Buy", () => PlatformStore.Buy(id), new Vector2(10f, 34f), Tone.Secondary);
            UIFactory.Size(buy, h: 34f);

            return new Pack { Id = id, Price = price, Buy = buy };
        }

        public void Open(Tab tab, UIState returnTo)
        {
            _returnTo = returnTo;

            // Loads the catalogue before showing the dialog. Prices that arrive later repaint
            // through PlatformStore.Changed.
            PlatformStore.Load();
            _ui.Open(UIState.Store);
            Show(tab);
        }

        public void Close()
        {
            _ui.Open(_returnTo);
        }

        public void Show(Tab tab)
        {
            _tab = tab;
            // The title follows the tab, and Refresh then shows the matching pane.
            _title.text = tab == Tab.Protection ? "Protection" : "Doubloons";
            TabLook(_tabProtection, tab == Tab.Protection);
            TabLook(_tabDoubloons, tab == Tab.Doubloons);
            Refresh();
        }

        Button TabButton(RectTransform parent, string name, string label, Tab tab)
        {
            // Each button captures its tab, so a click re-runs Show and repaints.
            var button = UIFactory.Button(parent, name, label, () => Show(tab), new Vector2(112f, 34f), Tone.Ghost);
            // The active tab carries a water underline.
            var underline = UIFactory.Image(button.transform, "Underline", Theme.Water, raycast: false);
            UIFactory.Anchor(underline.rectTransform, new Vector2(0.5f, 0.5f), new Vector2(0f, -16f), new Vector2(80f, 3f));
            return button;
        }

        static void TabLook(Button button, bool on)
        {
            // Finds the underline by the child name given in TabButton, so renaming it there
            // breaks this lookup.
            button.transform.Find("Underline").gameObject.SetActive(on);
            UIFactory.SetLabelColor(button, on ? Theme.Ink : Theme.Ink2);
        }

        void OnTier(string id)
        {
            var server = Server;
            // Any held protection, whether this tier or the other, opens the platform's
            // subscription management instead of a new purchase. With no server, the tap counts as
            // unsubscribed and buys.
            if (server != null && server.Protection != ServerPerks.None)
            {
                PlatformStore.Manage();
            }
            else
            {
                PlatformStore.Buy(id);
            }
        }

        void OnEnable()
        {
            // Subscribes while enabled. The Refresh at the end catches any change made while the
            // view was disabled.
            PlatformStore.Changed += Refresh;
            Bind(Server);
            // ServerChanged is hooked only if a session exists at enable time. A session created
            // later is not picked up until the next enable.
            if (GameSession.I != null)
            {
                GameSession.I.ServerChanged += Bind;
            }

            Refresh();
        }

        void OnDisable()
        {
            PlatformStore.Changed -= Refresh;
            if (GameSession.I != null)
            {
                GameSession.I.ServerChanged -= Bind;
            }

            // Binding to null drops the PerksChanged hook on the last server.
            Bind(null);
        }

        void Bind(IGameServer s)
        {
            // The old server is unhooked before the new one is hooked, so at most one server holds
            // Refresh. Re-binding the same server leaves exactly one handler.
            if (_bound != null)
            {
                _bound.PerksChanged -= Refresh;
            }

            _bound = s;

            if (s != null)
            {
                s.PerksChanged += Refresh;
            }
        }

        /// <summary>Repaints from current state: the tier rows and which have a price, buy state, Doubloons, status.</summary>
        public void Refresh()
        {
            // _protection is null until Build has run, so a Refresh from OnEnable or an event
            // before that does nothing.
            if (_protection == null)
            {
                return;
            }

            var supported = PlatformStore.Supported;
            _unsupported.gameObject.SetActive(!supported);
            // An unsupported store hides both panes and Restore, and shows only the note.
            _protection.gameObject.SetActive(supported && _tab == Tab.Protection);
            _doubloons.gameObject.SetActive(supported && _tab == Tab.Doubloons);
            _restore.gameObject.SetActive(supported);

            var server = Server;
            var tier = server != null ? server.Protection : ServerPerks.None;
            var busy = PlatformStore.Busy;

            for (var i = 0; i < _tiers.Length; i++)
            {
                var row = _tiers[i];
                var has = PlatformStore.TryGet(row.Id, out var product);
                // A missing period defaults to monthly, so a product with price P and no period
                // reads "P / month".
                row.Price.text = has ? product.Price + " / " + (string.IsNullOrEmpty(product.Period) ? "month" : product.Period) : "–";

                // With no server, tier is None, and the badge shows only on a card whose id maps
                // to None.
                var thisTier = Store.TierOf(row.Id) == tier;
                row.Active.gameObject.SetActive(thisTier);

                // Before a subscription the button signs up, a subscription already held renews or
                // manages it, and the other tier is a switch.
                UIFactory.LabelOf(row.Buy).text = tier == ServerPerks.None ? "Subscribe" : thisTier ? "Manage" : "Switch";
                // When a tier is held, the button leads to Manage and works without a catalogue
                // entry. Before that, it needs the product. Busy disables it either way.
                row.Buy.interactable = !busy && (has || tier != ServerPerks.None);
            }

            for (var i = 0; i < _packs.Length; i++)
            {
                var row = _packs[i];
                var has = PlatformStore.TryGet(row.Id, out var product);
                row.Price.text = has ? product.Price : "–";
                // A pack button needs its catalogue entry and an idle store.
                row.Buy.interactable = has && !busy;
            }

            _balance.Set(server != null ? server.Doubloons.ToString("N0") : "–");
            _status.text = PlatformStore.Status;
        }

        /// <summary>
        /// A value-type handle. Refresh copies it out of the array but only changes the objects it
        /// references, so the copy is enough.
        /// </summary>
        struct Tier
        {
            public string Id;
            public TMP_Text Price;
            public Button Buy;
            public RectTransform Active;
        }

        struct Pack
        {
            public string Id;
            public TMP_Text Price;
            public Button Buy;
        }
    }
}
