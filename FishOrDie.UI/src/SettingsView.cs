/*
 * Builds the settings screen: a header with a back button, a store button, and three side-by-side
 * cards for controls, sound and device linking. Build must run first, because it registers the
 * panel with UIManager and creates the text fields that the handlers write to. Device linking goes
 * through Server(), which gets a game server from GameSession and moves the LinkCodeChanged and
 * LinkResult subscriptions onto it. OnCode and OnResult then write what the server reports into
 * the card. The sign-in line refreshes on every PlatformLogin.Changed, and OnDestroy removes both
 * kinds of subscription.
 */
using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// Outside the pause menu. The device switch lives here rather than in the
    /// menus.
    /// </summary>
    public class SettingsView : MonoBehaviour
    {
        UIManager _ui;
        TMP_Text _code, _linkStatus, _signIn;
        TMP_InputField _enter;
        /// <summary>
        /// The server whose link events this view is subscribed to. Server() compares against it to
        /// resubscribe when the session hands out a different instance, and OnDestroy uses it to
        /// unsubscribe.
        /// </summary>
        IGameServer _bound;

        public void Build(UIManager ui)
        {
            _ui = ui;
            var panel = UIFactory.Panel(ui.Canvas.transform, "SettingsPanel", Theme.Paper);
            UIFactory.Stretch(panel.rectTransform);
            ui.Register(UIState.Settings, panel.gameObject);
            var safe = UIFactory.SafeArea(panel.transform);

            var header = UIFactory.Rect(safe, "Header");
            header.anchorMin = new Vector2(0, 1); header.anchorMax = new Vector2(1, 1);
            // Pins the header to the top edge, full width and 36 units tall. The cards' top offset
            // of -46 in Card leaves room under it.
            header.pivot = new Vector2(.5f, 1); header.offsetMin = new Vector2(0, -36); header.offsetMax = Vector2.zero;
            UIFactory.Row(header, 10, TextAnchor.MiddleLeft);
            UIFactory.Size(UIFactory.IconButton(header, "Back", "chevron-left", () => ui.Open(UIState.Menu), 32, Tone.Ghost), 32, 32);
            UIFactory.Size(UIFactory.Display(header, "Title", "Settings", 24, Theme.Ink, TextAlignmentOptions.MidlineLeft), -1, 32);

            // Server() is called only for its side effects: it connects for the current mode and
            // rebinds the link events before the store opens on its Protection tab.
            var store = UIFactory.Button(safe, "Store", "Protection & doubloons",
                () => { Server(); _ui.Store?.Open(StoreView.Tab.Protection, UIState.Settings); },
                new Vector2(220, 34), Tone.Secondary, "life-buoy");
            // Anchor and pivot at (1,1) put the button's top-right corner at the safe area's
            // top-right corner, one unit down.
            UIFactory.Anchor(store.transform as RectTransform, new Vector2(1, 1), new Vector2(0, -1), new Vector2(220, 34));
            (store.transform as RectTransform).pivot = new Vector2(1, 1);

            var c1 = Card(safe, "Controls", UIFactory.CardTone.Paper, 0f, .34f, "Controls");
            UIFactory.Checkbox(c1, "LeftHanded", "Left-handed layout", GameSettings.LeftHanded, v => GameSettings.LeftHanded = v);
            UIFactory.Size(UIFactory.Text(c1, "LeftHandedHint", "Stick on the right, actions on the left.", 12, Theme.Ink2, TextAlignmentOptions.TopLeft), -1, 14);
            UIFactory.Switch(c1, "Haptics", "Haptics", GameSettings.Haptics, v => GameSettings.Haptics = v);
            UIFactory.Switch(c1, "InvertLook", "Invert look", GameSettings.InvertLook, v => GameSettings.InvertLook = v);
            // Sensitivity is not kept in GameSettings. It lives directly in PlayerPrefs under
            // "fod.sensitivity", defaults to 0.11 and ranges from .03 to .4.
            PauseView.Row(c1, "Look sensitivity", .03f, .4f,
                PlayerPrefs.GetFloat("fod.sensitivity", 0.11f),
                v => PlayerPrefs.SetFloat("fod.sensitivity", v), "Sensitivity");
            var c2 = Card(safe, "Sound", UIFactory.CardTone.Sunk, .34f, .67f, "Sound");
            PauseView.Row(c2, "Master volume", 0f, 1f, Mix.Master, v => Mix.Master = v);
            PauseView.Row(c2, "Effects", 0f, 1f, Mix.Sfx, v => Mix.Sfx = v);
            PauseView.Row(c2, "Sea & ambience", 0f, 1f, Mix.Ambient, v => Mix.Ambient = v);

            // The third card takes the last third of the width and is headed "Account", although
            // the object is named "Devices".
            BuildDevices(Card(safe, "Devices", UIFactory.CardTone.Paper, .67f, 1f, "Account"));
        }

        /// <summary>
        /// Signed in from the platform ⇒ nothing below really matters, but
        /// we do not hide it entirely: it still backs up outside that
        /// platform. Say which it is and do not leave the card blank.
        /// </summary>
        void BuildDevices(RectTransform card)
        {
            _signIn = UIFactory.Text(card, "SignIn", "", 12, Theme.Water, TextAlignmentOptions.TopLeft, true);
            _signIn.textWrappingMode = TextWrappingModes.Normal;
            UIFactory.Size(_signIn, -1, 30);

            var about = UIFactory.Text(card, "About", "Other devices: show a code here, type it on the other one. Both share one haul; nothing is lost.",
                12, Theme.Ink2, TextAlignmentOptions.TopLeft);
            about.textWrappingMode = TextWrappingModes.Normal;
            UIFactory.Size(about, -1, 46);
            UIFactory.Size(UIFactory.Button(card, "ShowCode", "Show my code", () => Server()?.CreateLinkCode(),
                new Vector2(180, 36), Tone.Secondary), -1, 36);
            _code = UIFactory.Mono(card, "Code", "", 26, Theme.Ink, TextAlignmentOptions.Left);
            UIFactory.Size(_code, -1, 30);

            var enter = UIFactory.Rect(card, "Enter");
            UIFactory.Row(enter, 8, TextAnchor.MiddleLeft).childForceExpandWidth = false;
            UIFactory.Size(enter, -1, 36);
            // Input is capped at six characters and limited to integer entry. Redeem still checks
            // the length, because a shorter code can be submitted.
            _enter = UIFactory.Input(enter, "CodeField", "6-digit code", new Vector2(130, 36));
            UIFactory.Size(_enter, 130, 36);
            _enter.characterLimit = 6;
            _enter.contentType = TMP_InputField.ContentType.IntegerNumber;
            UIFactory.Size(UIFactory.Button(enter, "Join", "Join", Redeem, new Vector2(64, 36), Tone.Primary), 64, 36);

            _linkStatus = UIFactory.Text(card, "LinkStatus", "", 12, Theme.Ink2, TextAlignmentOptions.TopLeft);
            _linkStatus.textWrappingMode = TextWrappingModes.Normal;
            UIFactory.Size(_linkStatus, -1, 28);

            // PlatformLogin.Changed is a static event, so OnDestroy must remove this handler or it
            // would keep referring to a destroyed view.
            PlatformLogin.Changed += ShowSignIn;
            ShowSignIn();
        }

        void ShowSignIn()
        {
            // Returns early until BuildDevices has created the sign-in text.
            if (_signIn == null) return;
            var s = GameSession.I;
            string p = PlatformLogin.ProviderName;
            bool on = s != null && s.NameFromPlatform;
            // Checked in order: no provider gives an empty line; signed in shows the display name,
            // plus a note when the provider is "gamecenter"; a pending login shows progress;
            // otherwise the user is told how to sign in.
            _signIn.text = PlatformLogin.Provider == null ? ""
                : on ? "Signed in with " + p + " as " + s.DisplayName + "."
                     + (PlatformLogin.Provider == "gamecenter" ? " Your Apple devices share this haul." : "")
                : PlatformLogin.Pending ? "Signing in to " + p + "…"
                : "Not signed in to " + p + ". Sign in from your device's settings to back up your haul.";
            // A status starting with "could not" is appended to whichever message was chosen
            // above.
            if (PlatformLogin.Status.StartsWith("could not"))
                _signIn.text += " " + PlatformLogin.Status;
            _signIn.color = on ? Theme.Water : Theme.Ink2;
        }

        void Redeem()
        {
            // Null text counts as empty. " 123456 " trims to "123456" and proceeds, while "12345"
            // shows the error and sends nothing.
            string code = (_enter.text ?? "").Trim();
            if (code.Length != 6) { _linkStatus.text = "A code is 6 digits."; return; }
            _linkStatus.text = "Joining…";
            // The answer arrives later through OnResult, which Server() has just bound to this
            // same server.
            Server()?.RedeemLinkCode(code);
        }

        IGameServer Server()
        {
            var s = GameSession.I;
            if (s == null) return null;
            // Offline mode has no server to link with, so it falls back to
            // MainMenuView.DefaultWorldMode.
            var mode = s.Mode == ServerMode.Offline ? MainMenuView.DefaultWorldMode : s.Mode;
            var g = s.ConnectFor(mode);
            // Rebinding only when the instance changes keeps exactly one subscription per handler,
            // so each event updates the card once.
            if (g != _bound)
            {
                if (_bound != null) { _bound.LinkCodeChanged -= OnCode; _bound.LinkResult -= OnResult; }
                _bound = g;
                if (g != null) { g.LinkCodeChanged += OnCode; g.LinkResult += OnResult; }
            }
            // Only a hint; the caller still issues its request on a server that is not yet Connected.
            if (g != null && g.State != ConnState.Connected) _linkStatus.text = "Connecting…";
            return g;
        }

        void OnCode(string code)
        {
            // Splits the code for readability; for example "123456" is shown as "123 456".
            _code.text = code.Substring(0, 3) + " " + code.Substring(3);
            _linkStatus.text = "Type this on your other device within 10 minutes.";
        }

        void OnResult(string message)
        {
            // A null or empty message means success, which also clears the field. Any other
            // message is shown as given and the typed code is kept.
            _linkStatus.text = string.IsNullOrEmpty(message) ? "Linked. Both devices share one haul now; nothing was lost." : message;
            if (string.IsNullOrEmpty(message)) _enter.text = "";
        }

        void OnDestroy()
        {
            PlatformLogin.Changed -= ShowSignIn;
            if (_bound != null) { _bound.LinkCodeChanged -= OnCode; _bound.LinkResult -= OnResult; }
        }

        /// <summary>
        /// x0 and x1 are fractions of the safe area's width. Inner edges get a 6-unit gap and outer
        /// edges stay flush; the middle card (.34–.67) is inset 6 on both sides. Returns the
        /// content rect, so callers add rows into its column.
        /// </summary>
        static RectTransform Card(RectTransform safe, string name, UIFactory.CardTone tone, float x0, float x1, string heading)
        {
            var card = UIFactory.Card(safe, name, tone, 20);
            card.anchorMin = new Vector2(x0, 0); card.anchorMax = new Vector2(x1, 1);
            card.offsetMin = new Vector2(x0 > 0 ? 6 : 0, 2); card.offsetMax = new Vector2(x1 < 1 ? -6 : 0, -46);
            var content = UIFactory.Rect(card, "Content"); UIFactory.Stretch(content, 0);
            var col = UIFactory.Column(content, 12, TextAnchor.UpperLeft, new RectOffset(18, 18, 16, 16));
            col.childForceExpandWidth = true;
            // Added before Build fills the card, so the heading is always the first row.
            UIFactory.Size(UIFactory.Caps(content, "Heading", heading, 11, Theme.Ink2, TextAlignmentOptions.Left), -1, 12);
            return content;
        }
    }
}
