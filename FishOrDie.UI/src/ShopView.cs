/*
 * Builds a shop dialog once and redraws its item rows from the game server whenever gear, wallet
 * or perks change. While enabled, it subscribes to the session's current server and follows
 * ServerChanged to rebind; Bind always unbinds first, so handlers never stack. Open sets the
 * vendor and shows the dialog. Refresh then destroys every row and rebuilds one per visible
 * catalogue item, giving each a badge or a price and button. Purchases are only requests: success
 * shows up as a later server event that triggers a redraw, and failures arrive as EconomyError
 * text in the toast.
 */
using System.Collections.Generic;
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    public class ShopView : MonoBehaviour
    {
        private UIManager _ui;
        private Vendor _vendor = Vendor.Machine;
        private TMP_Text _title, _message;
        private HudStatView _wallet, _doubloons;
        private ToastView _toast;
        private Transform _rows;
        /// <summary>
        /// The server whose events are currently subscribed, kept so Unbind detaches from that same
        /// instance even after GameSession has moved to a new server.
        /// </summary>
        private IGameServer _bound;

        public Vendor Vendor => _vendor;

        /// <summary>
        /// Null whenever there is no session or no server, so every caller checks before use.
        /// </summary>
        private static IGameServer Server => GameSession.I != null ? GameSession.I.Server : null;

        public void Build(UIManager ui)
        {
            _ui = ui;

            // The factory hands back the content root, the button strip and the title; the root's
            // parent is the dialog card, which holds the close button and wallet stats.
            var panel = UIFactory.Dialog(ui.Canvas.transform, "ShopPanel", "", new Vector2(600, 350), out var root, out var buttons, out _title);
            ui.Register(UIState.Shop, panel.gameObject);
            var card = root.parent;
            buttons.gameObject.SetActive(false); // rows carry their own buy buttons
            // Insets the content's lower-left corner 24 px from the card's left edge and 20 px
            // from its bottom.
            root.offsetMin = new Vector2(24, 20);

            UIFactory.Anchor(UIFactory.IconButton(card, "Close", "x", () => _ui.Close(),
                box: 32, tone: Tone.Ghost).transform as RectTransform, new Vector2(1, 1), new Vector2(-16, -16), new Vector2(32, 32));

            _wallet = UIFactory.HudStat(card, "Wallet", "You have", "0", "coins", Accent.Rope, valueSize: 16, dark: false);
            UIFactory.Anchor(_wallet.transform as RectTransform, new Vector2(1, 1), new Vector2(-60, -22), new Vector2(10, 32));

            _doubloons = UIFactory.HudStat(card, "Doubloons", "Doubloons", "0", "coins", Accent.Rope, valueSize: 16, dark: false);
            // Sits 120 px left of the wallet stat; Refresh shows it only for the old man.
            UIFactory.Anchor(_doubloons.transform as RectTransform, new Vector2(1, 1), new Vector2(-180, -22), new Vector2(10, 32));

            var rows = UIFactory.Rect(root, "Rows");
            UIFactory.Stretch(rows, 0);
            // Stacks rows 6 px apart and stretches each row to the full column width.
            UIFactory.Column(rows, gap: 6).childForceExpandWidth = true;
            _rows = rows;

            _toast = UIFactory.Toast(panel.transform, "Message", new Vector2(0, -14));
            _message = _toast.Text;
        }

        void OnEnable()
        {
            // Binds to the present server before listening for changes, then draws once so the
            // rows are correct even if no event ever arrives.
            Bind(Server);
            if (GameSession.I != null) GameSession.I.ServerChanged += Bind;
            Refresh();
        }
        void OnDisable()
        {
            if (GameSession.I != null) GameSession.I.ServerChanged -= Bind;
            // Runs after the ServerChanged unsubscribe, so a disabled view is left with no server
            // handlers at all.
            Unbind();
        }

        private void Bind(IGameServer s)
        {
            // Detaching first means rebinding, even to the same server, never doubles the
            // handlers.
            Unbind();
            _bound = s;
            if (s == null) return;
            s.GearChanged += OnGear;
            s.WalletChanged += OnWallet;
            s.EconomyError += OnError;
            s.PerksChanged += Refresh;
        }
        private void Unbind()
        {
            if (_bound == null) return;
            _bound.GearChanged -= OnGear;
            _bound.WalletChanged -= OnWallet;
            _bound.EconomyError -= OnError;
            _bound.PerksChanged -= Refresh;
            _bound = null;
        }

        /// <summary>
        /// Event arguments are ignored; every change rebuilds the whole list from the server's
        /// current state.
        /// </summary>
        private void OnGear(IReadOnlyList<GearItem> g) { Refresh(); }
        private void OnWallet(long balance, long delta, FishOrDie.Core.Net.WalletReason r) { Refresh(); }
        private void OnError(string reason) { Say(reason); }

        // If the session reconnected while the shop was open anyway.
        private void EnsureBound() { if (_bound != Server) Bind(Server); }

        // ---------------- drive ----------------

        public void Open(Vendor vendor) { EnsureBound(); _vendor = vendor; _ui.Open(UIState.Shop); Say(""); Refresh(); }

        /// <summary>
        /// Unknown ids and a missing server return silently. The coin check is only a local
        /// pre-check before the request. For example, price 500 with 320 coins shows the shortfall
        /// message and sends nothing.
        /// </summary>
        public void Buy(ushort itemId)
        {
            EnsureBound();
            var s = Server; if (s == null) return;
            if (!Shop.TryGet(itemId, out var it)) return;
            // N0 formats with the current culture's group separators, e.g. 1500 becomes "1,500"
            // under English settings.
            if (s.Coins < it.Price) { Say($"not enough fish — {it.Name} costs {it.Price:N0}"); return; }
            s.Buy(itemId);
            Say($"buying {it.Name}…");
        }

        public void Equip(ushort itemId)
        {
            EnsureBound();
            var s = Server; if (s == null) return;
            // Ownership is not checked here; Refresh only offers Wear for owned skins. The sound
            // plays at once, whatever the server later answers.
            s.Equip(itemId);
            Sfx.Play("coin", 0.5f, 1.2f);
        }

        void Say(string text)
        {
            // Messages sent before Build creates the toast are dropped.
            if (_toast == null) return;
            // Uppercases only the first character, e.g. "buying Rod…" becomes "Buying Rod…"; an
            // empty string is left alone.
            if (text.Length > 0) text = char.ToUpperInvariant(text[0]) + text.Substring(1);
            // The alert style is chosen by keywords in the text; any other text, including the
            // empty string Open sends, uses the info style.
            if (text.StartsWith("not enough") || text.Contains("fail") || text.Contains("can't") || text.Contains("cannot"))
                _toast.Show(text, Theme.Buoy, "triangle-alert");
            else
                _toast.Show(text, Theme.Water, "info");
        }

        // ---------------- view ----------------

        public void Refresh()
        {
            // Does nothing until Build has created the rows container.
            if (_rows == null || (!gameObject.activeInHierarchy && _title == null)) return;
            var s = Server;

            _title.text = _vendor == Vendor.Machine ? "Vending machine" : "The old man";
            _wallet.Set(s != null ? s.Coins.ToString("N0") : "–");
            _doubloons.gameObject.SetActive(_vendor == Vendor.OldMan);
            _doubloons.Set(s != null ? s.Doubloons.ToString("N0") : "–");

            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // the loop; walking the indices backwards visits each old row once.
            for (int i = _rows.childCount - 1; i >= 0; i--) Destroy(_rows.GetChild(i).gameObject);
            if (s == null) return;

            // Ownership and equipped state are collected once into sets, so each row's lookup is
            // constant time.
            var owned = new HashSet<ushort>();
            var worn = new HashSet<ushort>();
            foreach (var g in s.Gear)
            {
                owned.Add(g.ItemId);
                if (g.Equipped) worn.Add(g.ItemId);
            }

            foreach (var item in Shop.All)
            {
                long doubloonPrice = Store.DoubloonPrice(item.Id);
                bool doubloon = doubloonPrice > 0;
                // An item with a doubloon price is shown at the old man whatever its own vendor;
                // any other item appears only at its own vendor.
                if (item.Vendor != _vendor && !(doubloon && _vendor == Vendor.OldMan)) continue;

                var row = UIFactory.Card(_rows, "Row_" + item.Id, UIFactory.CardTone.Sunk, 12);
                UIFactory.Size(row, -1, 38);

                var nm = UIFactory.Text(row, "Name", item.Name, 15, Theme.Ink, TextAlignmentOptions.MidlineLeft, strong: true);
                UIFactory.Anchor(nm.rectTransform, new Vector2(0, .5f), new Vector2(14, 0), new Vector2(150, 30));
                nm.rectTransform.pivot = new Vector2(0, .5f);

                var detailText = Detail(item);
                // Details containing digits use the 11 pt monospaced face so stats line up;
                // plain-word details use 12 pt regular text.
                var dl = detailText.IndexOfAny("0123456789".ToCharArray()) >= 0
                    ? UIFactory.Mono(row, "Detail", detailText, 11, Theme.Ink2, TextAlignmentOptions.MidlineLeft)
                    : UIFactory.Text(row, "Detail", detailText, 12, Theme.Ink2, TextAlignmentOptions.MidlineLeft, false);
                UIFactory.Anchor(dl.rectTransform, new Vector2(0, .5f), new Vector2(170, 0), new Vector2(200, 30));
                dl.rectTransform.pivot = new Vector2(0, .5f);

                bool has = owned.Contains(item.Id);
                bool wear = worn.Contains(item.Id);

                // A null act leaves the button doing nothing, because the click handler invokes it
                // with ?.
                System.Action act = null;
                string official = null;                            // a badge in place of a button
                Accent officialColor = Accent.Ink;
                string label = "Buy";

                // For skins: a worn one shows a badge and an owned one offers Wear. A doubloon
                // skin is bought directly if the balance covers it, otherwise offered as Get into
                // the doubloon store where supported. If neither applies, it keeps a Buy button
                // with no action, and other skins buy with coins.
                if (item.Slot == Slot.Skin)
                {
                    if (wear) { official = "Wearing"; officialColor = Accent.Water; }
                    else if (has) { label = "Wear"; ushort id = item.Id; act = () => Equip(id); }
                    else if (doubloon)
                    {
                        ushort id = item.Id;
                        // This calls the captured server directly, skipping Buy's coin check,
                        // since the doubloon balance was already compared above.
                        if (s.Doubloons >= doubloonPrice) act = () => { s.BuyWithDoubloons(id); Say($"buying {item.Name}…"); };
                        else if (PlatformStore.Supported) { label = "Get"; act = () => _ui.Store?.Open(StoreView.Tab.Doubloons, UIState.Shop); }
                    }
                    else { ushort id = item.Id; act = () => Buy(id); }
                }
                else
                {
                    // Owned non-skin items take the badge with the default Ink accent and no
                    // action.
                    if (has) official = "Owned";
                    else { ushort id = item.Id; act = () => Buy(id); }
                }

                var strip = UIFactory.Rect(row, "Action");
                UIFactory.Anchor(strip, new Vector2(1, .5f), new Vector2(-6, 0), new Vector2(170, 30));
                strip.pivot = new Vector2(1, .5f);
                UIFactory.Row(strip, 10, TextAnchor.MiddleRight, null).childControlWidth = true;

                if (official != null)
                {
                    UIFactory.Badge(strip, "Status", official, officialColor);
                }
                else
                {
                    if (label == "Buy" || label == "Get")
                    {
                        // Doubloon items show their doubloon price with a " dbl" suffix in place
                        // of the coin price.
                        string coin = doubloon ? doubloonPrice.ToString("N0") + " dbl" : item.Price.ToString("N0");
                        UIFactory.Size(UIFactory.Mono(strip, "Price", coin, 13, Theme.Rope, TextAlignmentOptions.MidlineRight), -1, 30);
                    }
                    var btn = UIFactory.Button(strip, "Button", label, () => act?.Invoke(), new Vector2(74, 30),
                        label == "Buy" ? Tone.Primary : Tone.Ghost);
                    UIFactory.Size(btn, 74, 30);
                    if (label == "Buy")
                    {
                        // A doubloon Buy is disabled when no action was assigned; a coin Buy is
                        // disabled when the price exceeds the balance, e.g. 500 against 499 coins.
                        // Get and Wear buttons are never disabled here.
                        if (doubloon ? act == null : item.Price > s.Coins) btn.interactable = false;
                    }
                }
            }
        }

        /// <summary>
        /// The checks run in order, so weapons win first, melee before ranged. For example, damage
        /// 12, 6 pellets, 60 rpm and a mag of 2 gives "12 dmg × 6 · 60 rpm · mag 2". Doubloon skins
        /// hit the doubloon line before the plain "outfit" one, and an item matching nothing
        /// returns an empty string.
        /// </summary>
        private static string Detail(ItemDef item)
        {
            if (Weapons.TryGet(item.Id, out var w) && w.Melee)
                return $"{w.Damage} dmg  ·  {w.Rpm} swings/min  ·  knocks a fish flat";
            if (Weapons.TryGet(item.Id, out w))
                return $"{w.Damage} dmg × {w.Pellets}  ·  {w.Rpm} rpm  ·  mag {w.Mag}";
            if (Store.DoubloonPrice(item.Id) > 0) return "outfit  ·  doubloons";
            if (Skins.IsSkin(item.Id)) return "outfit";
            if (item.Id == Shop.TrollingRigId) return "boat troll  ·  deep  ·  2–7 m/s";
            return "";
        }
    }
}
