using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// Title screen, built from UIFactory so it follows the theme. Name, seed,
    /// the join row and link settings in a column, the server switch and the
    /// connection status at the bottom.
    /// </summary>
    public class MainMenuView : MonoBehaviour
    {
        private TMP_InputField _name;
        private TMP_InputField _seed;
        private TMP_Text _status;
        private TMP_Text _modeLabel;
        private GameObject _join;
        private GameObject _update;
        private GameObject _xbox;
        private GameObject _elsewhere;
        private Button _identity;
        private TMP_Text _identityName;
        private TMP_Text _identityLine;
        private TMP_Text _initial;
        private UIManager _ui;
        private GameSession _session;
        private ServerMode _worldMode;
        private float _autoTimer = 0.5f;
        private bool _autoDone;
        private const string PlayedKey = "fod.played";

        /// <summary>
        /// What the worlds menu starts on: the cloud on phones and in cloud-only
        /// builds, the local server otherwise.
        /// </summary>
        internal static ServerMode DefaultWorldMode =>
            Application.isMobilePlatform || ServerFactory.CloudOnly
                ? ServerMode.Cloud
                : ServerMode.Local;

        private void PlayLobbyMusic()
        {
            var clip = Resources.Load<AudioClip>("Audio/Music/lobby");
            // With no lobby clip in Resources the menu stays silent rather than failing.
            if (clip == null) return;
            // Plain source rather than a Music instance: the main menu is a UI
            // moment, not the pond.
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = true;
            source.spatialBlend = 0f;
            // Scaled once by the ambient mix when the menu is built; a later mix change does not
            // reach this source.
            source.volume = 0.7f * Mix.Ambient;
            source.Play();
        }

        public void Build(UIManager ui)
        {
            _session = GameSession.Ensure();
            _ui = ui;
            // Auto and Offline are not switch positions, so they resolve to the platform default;
            // any other mode from the session is kept as the switch's starting value.
            _worldMode = _session.Mode == ServerMode.Auto || _session.Mode == ServerMode.Offline ? DefaultWorldMode : _session.Mode;
            PlayLobbyMusic();

            var panel = UIFactory.Panel(ui.Canvas.transform, "MenuPanel", Theme.PaperD);
            UIFactory.Stretch(panel.rectTransform);
            ui.Register(UIState.Menu, panel.gameObject);

            var safe = UIFactory.SafeArea(panel.transform);
            // The play column sits on the right edge of the screen.
            var column = UIFactory.Rect(safe, "Column");
            // Anchored at the right edge, middle height, 380 wide; the height comes from Hug so
            // the column grows with its rows.
            UIFactory.Anchor(column, new Vector2(1f, 0.5f), Vector2.zero, new Vector2(380f, 0));
            var columnLayout = UIFactory.Column(column, 12f);
            columnLayout.childControlWidth = true;
            UIFactory.Hug(column, false);

            var brand = UIFactory.Wordmark(column, "Title", 54f);
            UIFactory.Size(brand, h: 96f);
            UIFactory.Size(UIFactory.Text(column, "Subtitle", "Catch the fish before it catches you.",
                15f, Theme.Ink2D, TextAlignmentOptions.Left), h: 20f);

            var fields = UIFactory.Rect(column, "Fields");
            var fieldsLayout = UIFactory.Row(fields, 10f);
            fieldsLayout.childForceExpandHeight = false;
            UIFactory.Size(fields, h: 48f);

            _xbox = UIFactory.Icon(fields, "XboxProfile", "gamepad-2", 24f, Theme.WaterD).gameObject;
            UIFactory.Size(_xbox.GetComponent<Image>(), 24f, 40f);
            _xbox.SetActive(false);

            _name = UIFactory.Input(fields, "NameField", "Your name", new Vector2(220, 40), 15f);
            UIFactory.Size(_name, 220f, 40f);
            _name.text = _session.DisplayName;
            // The name is pushed to the session when editing ends, and again from the field when a
            // door is pressed while there is no chip.
            _name.onEndEdit.AddListener(v => _session.SetDisplayName(v));
            if (Controls.IsXbox)
            {
                // On the console the field does not open a keyboard just by
                // being selected.
                _name.shouldActivateOnSelect = false;
            }
            // A launcher sign-in turns the name field into the profile chip
            // right away.
            if (PlatformLogin.Provider != null) BuildIdentity(fields);
            _seed = UIFactory.Input(fields, "SeedField", "Island seed", new Vector2(150, 40), 15f);
            UIFactory.Size(_seed, 150f, 40f);
            if (LaunchArgs.Seed.HasValue) _seed.text = LaunchArgs.Seed.Value.ToString();
            // Beside the chip it matches the chip's 48; beside a typed name it
            // stays 40.
            if (_identity != null) UIFactory.Size(_seed, 150f, 48f);

            var elsewhere = UIFactory.Button(column, "ElsewhereButton", "Played on another device?",
                () => ui.Open(UIState.Settings), new Vector2(220, 26), Tone.Ghost, "users", 13f);
            UIFactory.Size(elsewhere, 220f, 26f);
            UIFactory.SetLabelColor(elsewhere, Theme.WaterD);
            LeftAlign(elsewhere);
            _elsewhere = elsewhere.gameObject;
            // Shown until the first visit; after that settings stays the way there.
            _elsewhere.SetActive(PlayerPrefs.GetInt(PlayedKey, 0) == 0);

            var actions = UIFactory.Rect(column, "Actions");
            UIFactory.Row(actions, 10f);
            UIFactory.Size(actions, h: 58f);

            // Doors, in order: Join (the world that has your character), then
            // Solo. Update takes Join's place when the game requires it.
            var join = UIFactory.Button(actions, "JoinWorldButton", "Join the world", OnJoinWorld,
                new Vector2(210, 54), Tone.Primary, "users");
            UIFactory.Size(join, 210f, 54f);
            _join = join.gameObject;

            var update = UIFactory.Button(actions, "UpdateButton", "Update",
                () => Application.OpenURL(GameSession.UpdateUrl),
                new Vector2(210, 54), Tone.Danger, "arrow-down-to-line");
            UIFactory.Size(update, 210f, 54f);
            _update = update.gameObject;
            // Hidden at start; Update swaps it with Join whenever the session's UpdateRequired
            // changes.
            _update.SetActive(false);

            UIFactory.Size(UIFactory.Button(actions, "OfflineButton", "Solo", OnOffline,
                new Vector2(150, 54), Tone.Secondary, "play"), 150f, 54f);

            var extras = UIFactory.Rect(column, "Extras");
            UIFactory.Row(extras, 4f);
            UIFactory.Size(extras, h: 34f);
            var settings = UIFactory.Button(extras, "SettingsButton", "Settings",
                () => ui.Open(UIState.Settings), new Vector2(110, 34), Tone.Ghost, "settings");
            UIFactory.Size(settings, 110f, 34f);
            UIFactory.SetLabelColor(settings, Theme.Ink2D);
            LeftAlign(settings);

            var toggle = UIFactory.Button(safe, "ModeButton", "", OnMode,
                new Vector2(300, 30), Tone.Ghost, "wifi");
            UIFactory.Anchor(toggle.transform as RectTransform, new Vector2(0, 0), new Vector2(0, 18), new Vector2(300, 30));
            UIFactory.SetLabelColor(toggle, Theme.Ink2D);
            LeftAlign(toggle);
            _modeLabel = UIFactory.LabelOf(toggle);
            // The mode switch is a desktop affordance; phones and cloud-only
            // builds have one server kind and keep it out of the menu.
            if (Application.isMobilePlatform || ServerFactory.CloudOnly)
                toggle.gameObject.SetActive(false);
            // Runs even when the switch is hidden, so _modeLabel always matches _worldMode.
            RefreshMode();

            // Phones and the console get no quit button.
            var quit = UIFactory.Button(extras, "QuitButton", "Quit", () => Application.Quit(),
                new Vector2(80, 34), Tone.Ghost);
            UIFactory.Size(quit, 80f, 34f);
            UIFactory.SetLabelColor(quit, Theme.Ink2D);
            LeftAlign(quit);
            if (Application.isMobilePlatform || Controls.IsXbox)
                quit.gameObject.SetActive(false);

            // Connection status in the bottom-left corner.
            _status = UIFactory.Mono(safe, "Status", "", 11f, Theme.Ink2D,
                TextAlignmentOptions.BottomLeft);
            UIFactory.Anchor(_status.rectTransform, new Vector2(0, 0), Vector2.zero, new Vector2(420, 16));
        }

        /// <summary>
        /// Where the name field was: a chip that holds your name, shows where
        /// it came from, and opens Settings. On the console, with a profile
        /// name, it opens the profile picker instead.
        /// </summary>
        private void BuildIdentity(RectTransform fields)
        {
            _identity = UIFactory.Button(fields, "IdentityChip", "", OnIdentity,
                new Vector2(220, 48), Tone.Secondary);
            UIFactory.Size(_identity, 220f, 48f);

            var face = _identity.transform.Find("Face/Content");
            var layout = face.GetComponent<HorizontalLayoutGroup>();
            layout.childAlignment = TextAnchor.MiddleLeft;
            layout.padding = new RectOffset(8, 10, 0, 0);
            layout.spacing = 8;
            layout.childControlWidth = true;
            layout.childForceExpandWidth = false;
            // The stock label goes so the avatar and the two text lines own the button face.
            Object.Destroy(face.Find("Label").gameObject);

            // The player's mark, reduced: a round Water chip with their first
            // letter.
            var avatar = UIFactory.Surface(face, "Avatar", Theme.Water, 15f);
            UIFactory.Size(avatar, 30f, 30f);
            _initial = UIFactory.Text(avatar.transform, "Initial", "",
                17f, Theme.Paper, TextAlignmentOptions.Center);
            _initial.font = Theme.Display;
            UIFactory.Stretch(_initial.rectTransform, 0f);

            var lines = UIFactory.Rect(face, "Lines");
            var stack = UIFactory.Column(lines, 0f);
            stack.childControlWidth = true;
            // The text column takes the width left over after the 30px avatar, so long names are
            // cut with an ellipsis instead of pushing the chip wider.
            lines.gameObject.AddComponent<LayoutElement>().flexibleWidth = 1f;

            _identityName = UIFactory.Text(lines, "Name", "",
                16f, Theme.Ink, TextAlignmentOptions.Left, true);
            UIFactory.Size(_identityName, h: 20f);
            _identityLine = UIFactory.Text(lines, "How", "",
                12f, Theme.Ink2, TextAlignmentOptions.Left, false);
            UIFactory.Size(_identityLine, h: 15f);
            foreach (var t in new[] { _identityName, _identityLine })
            {
                t.textWrappingMode = TextWrappingModes.NoWrap;
                t.overflowMode = TextOverflowModes.Ellipsis;
            }

            // The platform supplies the name from here on; the field steps back
            // (it stays a component — the join reads its text).
            _name.gameObject.SetActive(false);
            // The console icon would repeat what the chip already shows.
            _xbox.SetActive(false);
            ShowIdentity();
        }

        /// <summary>What the chip says, and under it where that name comes
        /// from.</summary>
        private void ShowIdentity()
        {
            var name = _session.DisplayName;
            _identityName.text = name;
            // An empty or null name shows "?"; otherwise the first character, upper-cased without
            // culture rules so the result does not depend on the device locale.
            _initial.text = string.IsNullOrEmpty(name) ? "?" : name.Substring(0, 1).ToUpperInvariant();
            var platform = _session.NameFromPlatform;
            _identityLine.text = platform
                ? $"Signed in · {PlatformLogin.ProviderName}"
                : PlatformLogin.Pending
                    ? $"Signing in to {PlatformLogin.ProviderName}…"
                    : "Guest · back up your haul";
            _identityLine.color = platform ? Theme.Water : Theme.Ink2;
        }

        private void OnIdentity()
        {
            // Only a console name opens the picker; every other chip press goes to Settings.
            if (Controls.IsXbox && _session.NameFromXbox)
            {
                _session.PickXboxProfile();
                return;
            }
            _ui.Open(UIState.Settings);
        }

        /// <summary>Menu-column labels start where the icon does.</summary>
        private static void LeftAlign(Button b)
        {
            var content = b.transform.Find("Face/Content").GetComponent<HorizontalLayoutGroup>();
            content.childAlignment = TextAnchor.MiddleLeft;
            content.padding = new RectOffset(0, 0, 0, 0);
        }

        /// <summary>
        /// The seed typed in, turned into a number by WorldGrid.SeedFromText;
        /// none when the field is blank.
        /// </summary>
        private uint? SeedField()
        {
            var text = _seed != null ? _seed.text : null;
            // Whitespace-only input counts as blank, and surrounding spaces are trimmed so " 42 "
            // and "42" give the same seed.
            return string.IsNullOrWhiteSpace(text) ? null : WorldGrid.SeedFromText(text.Trim());
        }

        /// <summary>
        /// Solo: join the world with the session's default server mode.
        /// </summary>
        private void OnOffline()
        {
            Played();
            // With a chip the platform owns the name, so the hidden field's text is not written
            // back.
            if (_identity == null) _session.SetDisplayName(_name.text);
            // Solo always passes Auto and leaves the switch's choice to the session.
            _session.Mode = ServerMode.Auto;
            _session.JoinWorld(SeedField());
        }

        /// <summary>Join: the world that has your character, on the server the
        /// menu's mode switch is set to.</summary>
        private void OnJoinWorld()
        {
            Played();
            if (_identity == null) _session.SetDisplayName(_name.text);
            _session.Mode = _worldMode;
            _session.JoinWorld(SeedField());
        }

        private static void Played() => PlayerPrefs.SetInt(PlayedKey, 1);

        private void OnMode()
        {
            // Flips between Local and Cloud only; Auto never comes from the switch.
            _worldMode = _worldMode == ServerMode.Local ? ServerMode.Cloud : ServerMode.Local;
            // Remember the toggled target for the next launch.
            LaunchArgs.RememberMode(_worldMode);
            RefreshMode();
        }

        private void RefreshMode()
        {
            _modeLabel.text = _worldMode == ServerMode.Cloud
                ? $"Server: cloud ({ServerFactory.CloudDatabase})"
                : "Server: local (127.0.0.1)";
        }

        private void Update()
        {
            // Follow the platform's name as it arrives: the chip carries it, and
            // without a chip the field follows the session unless it is being
            // edited.
            if (_identity != null) ShowIdentity();
            else if (!_name.isFocused && _name.text != _session.DisplayName) _name.text = _session.DisplayName;

            // A console profile name shows the profile icon and locks the field.
            if (_identity == null && _xbox.activeSelf != _session.NameFromXbox)
            {
                _xbox.SetActive(_session.NameFromXbox);
                _name.readOnly = _session.NameFromXbox;
            }
            // With a console profile name the field is never edited: close it if
            // it got focus, and let the confirm button open the profile picker.
            if (_session.NameFromXbox && _name.isFocused) _name.DeactivateInputField(false);
            // A read-only field still takes selection, so the south button on a selected field
            // stands in for activating it.
            if (_session.NameFromXbox
                && Gamepad.current is { } pad && pad.buttonSouth.wasPressedThisFrame
                && EventSystem.current != null
                && EventSystem.current.currentSelectedGameObject == _name.gameObject)
            {
                _session.PickXboxProfile();
            }

            var server = _session.Server;
            // Null server reads "not connected"; otherwise the state enum's name in lower case.
            var line = server == null ? "not connected" : server.State.ToString().ToLowerInvariant();
            if (!string.IsNullOrEmpty(_session.LastError)) line += $"  —  {_session.LastError}";
            _status.text = line;

            var update = _session.UpdateRequired;
            // Join and Update are always opposite, so exactly one of them fills the first slot.
            if (_update.activeSelf != update)
            {
                _update.SetActive(update);
                _join.SetActive(!update);
            }

            // After 0.5s, get into the world when the launch arguments ask for
            // it, unless the session is already in one.
            if (_autoDone) return;
            // Already in a world: the auto-join is dropped for good, not just delayed.
            if (_session.InWorld) { _autoDone = true; return; }
            _autoTimer -= Time.deltaTime;
            if (_autoTimer <= 0f)
            {
                _autoDone = true;
                // A seed on the command line alone is enough to auto-join; a launch mode of Auto
                // or Offline means Solo, any other mode means Join with the switch's mode.
                if (LaunchArgs.AutoWorld || LaunchArgs.Seed.HasValue)
                {
                    if (LaunchArgs.Mode == ServerMode.Auto || LaunchArgs.Mode == ServerMode.Offline) OnOffline();
                    else OnJoinWorld();
                }
            }
        }
    }
}
