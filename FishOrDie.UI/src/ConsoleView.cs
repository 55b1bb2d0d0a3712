/*
 * Builds two panels that UIManager shows by state. ConsoleView keeps the last 15 output lines in a
 * list and sends each submitted line to DevCommands, handling clear itself. After each change it
 * rebuilds the log text from that list and refocuses the input whenever the console state opens.
 * DeathView is filled by Show, which derives the loss and insurance wording from the coins lost
 * and the server's protection level, records when the respawn ends and opens the Death state. Its
 * Update then counts that time down while the state stays open.
 */
using System.Collections.Generic;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>Dev console: a plain window for the commands DevCommands parses, with a short
    /// scrolling log and a local <c>clear</c> command.
    /// </summary>
    public class ConsoleView : MonoBehaviour
    {
        /// <summary>
        /// Number of lines kept; older ones drop off the front.
        /// </summary>
        const int MaxLines = 15;

        TMP_InputField _field;
        TMP_Text _log;
        UIManager _ui;
        /// <summary>
        /// Log lines, oldest first; the log text is always rebuilt from this list.
        /// </summary>
        readonly List<string> _lines = new();

        /// <summary>
        /// Creates the full-screen console panel with a 290-unit strip across the top of the safe
        /// area, log above and input anchored to its bottom.
        /// </summary>
        public void Build(UIManager ui)
        {
            _ui = ui;
            RectTransform panel = UIFactory.Rect(ui.Canvas.transform, "ConsolePanel");
            UIFactory.Stretch(panel);
            ui.Register(UIState.Console, panel.gameObject);

            var plate = UIFactory.Panel(UIFactory.SafeArea(panel, "SafeArea"), "Plate", Theme.HudPlate);
            var r = plate.rectTransform;
            r.anchorMin = new Vector2(0f, 1f); r.anchorMax = new Vector2(1f, 1f);
            r.pivot = new Vector2(0.5f, 1f); r.sizeDelta = new Vector2(0f, 290f); r.anchoredPosition = Vector2.zero;

            // Bottom-left alignment with truncation keeps the newest lines in view.
            _log = UIFactory.Mono(plate.transform, "Log", "", 11f, Theme.InkD, TextAlignmentOptions.BottomLeft);
            RectTransform lr = _log.rectTransform; lr.anchorMin = Vector2.zero; lr.anchorMax = Vector2.one;
            lr.offsetMin = new Vector2(12f, 60f); lr.offsetMax = new Vector2(-60f, -10f);
            _log.textWrappingMode = TextWrappingModes.Normal; _log.overflowMode = TextOverflowModes.Truncate;

            _field = UIFactory.Input(plate.transform, "Command", "type a command — help",
                new Vector2(0f, 48f), 15f);
            RectTransform fr = _field.transform as RectTransform;
            fr.anchorMin = new Vector2(0f, 0f); fr.anchorMax = new Vector2(1f, 0f); fr.pivot = new Vector2(0.5f, 0f);
            fr.offsetMin = new Vector2(10f, 8f); fr.offsetMax = new Vector2(-10f, 56f);

            _field.onSubmit.AddListener(Submit);
            // Backticks typed into the field are stripped.
            _field.onValueChanged.AddListener(v => { if (v.IndexOf('`') >= 0) _field.text = v.Replace("`", ""); });

            var close = UIFactory.IconButton(plate.transform, "Close", "x", () => ui.Close(), 48f, Tone.Ghost);
            UIFactory.Anchor(close.transform as RectTransform, new Vector2(1f, 1f), new Vector2(-30f, -30f), new Vector2(48f, 48f));
            // Tints the icon through the child path IconButton builds; Find returns null if that
            // layout changes.
            close.transform.Find("Face/Content/Icon").GetComponent<Image>().color = Theme.InkD;

            // Focus each time the console becomes the open state.
            ui.StateChanged += s => { if (s == UIState.Console) Focus(); };

            Print(DevCommands.ServerLine());
        }

        /// <summary>
        /// Blank input only resets the field; otherwise the echo goes in first, then the list is
        /// either emptied for clear or given the command output.
        /// </summary>
        void Submit(string line)
        {
            if (!string.IsNullOrWhiteSpace(line))
            {
                Print("> " + line);
                if (line.Trim() == "clear") _lines.Clear();
                else Print(DevCommands.Run(line));
                // Needed after clear, which calls no Print, to empty the shown log.
                _log.text = string.Join("\n", _lines);
            }
            _field.text = "";
            // Refocus only while the console is still the open state.
            if (_ui.State == UIState.Console) Focus();
        }

        void Print(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            // Multi-line output becomes several entries; with 14 lines kept and a 3-line result,
            // the two oldest are dropped to get back to 15.
            foreach (string l in text.Split('\n')) _lines.Add(l);
            while (_lines.Count > MaxLines) _lines.RemoveAt(0);
            // _log is null before Build, so earlier prints are only stored.
            if (_log != null) _log.text = string.Join("\n", _lines);
        }

        /// <summary>
        /// Clears leftover text and gives the field keyboard focus.
        /// </summary>
        void Focus()
        {
            _field.text = "";
            _field.Select();
            _field.ActivateInputField();
        }
    }

    /// <summary>After a death: what was lost, what better protection would have kept, and a
    /// countdown to the respawn.</summary>
    public class DeathView : MonoBehaviour
    {
        TMP_Text _body, _insurance;
        UnityEngine.UI.Button _protect;
        HudStatView _lost, _timer;
        UIManager _ui;
        /// <summary>
        /// Time.time at which the respawn countdown reaches zero.
        /// </summary>
        float _until;

        /// <summary>
        /// Empty before Build.
        /// </summary>
        public string InsuranceText => _insurance != null ? _insurance.text : "";

        public void Build(UIManager ui)
        {
            _ui = ui;
            var panel = UIFactory.Dialog(ui.Canvas.transform, "DeathPanel", "Wiped out",
                new Vector2(430f, 204f), out var plate, out var footer, out _);
            ui.Register(UIState.Death, panel.gameObject);

            // Leaves 54 units at the bottom of the plate for the footer, matching the footer
            // height set below.
            plate.offsetMin = new Vector2(24f, 54f);
            _body = UIFactory.Prose(plate, "Body", "", 15f);
            var br = _body.rectTransform;
            br.anchorMin = new Vector2(0f, 1f); br.anchorMax = new Vector2(1f, 1f); br.pivot = new Vector2(0.5f, 1f);
            br.anchoredPosition = Vector2.zero; br.sizeDelta = new Vector2(0f, 46f);

            var stats = UIFactory.Rect(plate, "Stats");
            stats.anchorMin = new Vector2(0f, 0f); stats.anchorMax = new Vector2(1f, 0f); stats.pivot = new Vector2(0.5f, 0f);
            stats.anchoredPosition = Vector2.zero; stats.sizeDelta = new Vector2(0f, 36f);
            UIFactory.Row(stats, 22f, TextAnchor.MiddleLeft);
            _lost = UIFactory.HudStat(stats, "Lost", "Lost", "0", "triangle-alert", Accent.Buoy, 14f, false);
            _timer = UIFactory.HudStat(stats, "Timer", "Back in", "00:00", "timer", Accent.Water, 14f, false);

            _insurance = UIFactory.Text(footer, "Insurance", "", 12f, Theme.Ink2, TextAlignmentOptions.BottomLeft, false);
            _insurance.textWrappingMode = TextWrappingModes.Normal;
            UIFactory.Stretch(_insurance.rectTransform, 0f);
            // Ignoring layout lets the insurance text span the footer behind the row, with 140
            // units kept clear on the right for the button.
            _insurance.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            _insurance.rectTransform.offsetMax = new Vector2(-140f, 0f);

            _protect = UIFactory.Button(footer, "Protect", "Get Protection",
                () => ui.Store?.Open(StoreView.Tab.Protection, UIState.Gameplay),
                new Vector2(132f, 30f), Tone.Secondary);
            footer.offsetMax = new Vector2(footer.offsetMax.x, 54f);
        }

        /// <summary>
        /// pct is the share of the pocket lost at the current level, so the pocket is rebuilt as
        /// coinsLost×100/pct: losing 100 at 25% means 400 held, and the body reports 100×75/25 =
        /// 300 kept.
        /// </summary>
        public void Show(long coinsLost, float seconds)
        {
            // The protection level comes from the server.
            var server = GameSession.I != null ? GameSession.I.Server : null;
            byte level = server != null ? server.Protection : ServerPerks.None;
            int pct = Store.DeathLossPercent(level);

            _body.text = coinsLost <= 0 ? "At least your pockets were empty."
                : level == ServerPerks.None ? "Everything in your pockets went with you."
                : $"Protection kept {coinsLost * (100 - pct) / pct:N0} of your pocket.";
            _lost.Set(coinsLost > 0 ? $"−{coinsLost:N0}" : "0");
            _lost.SetTone(coinsLost > 0 ? Theme.Buoy : Theme.Ink2);

            bool upgradeable = coinsLost > 0 && level != ServerPerks.PremiumProtection;
            // Compares the actual loss with what Premium would have taken from the rebuilt pocket;
            // if Premium lost 20 of that 400, saved would be 80.
            long saved = coinsLost - Store.DeathLoss(coinsLost * 100 / pct, ServerPerks.PremiumProtection);
            _insurance.text = upgradeable
                ? $"Premium Protection would have kept {saved:N0}{(level == ServerPerks.None ? "" : " more")} fish bucks."
                : "";
            // The button shows only when an upgrade would have helped and PlatformStore reports
            // support.
            _protect.gameObject.SetActive(upgradeable && PlatformStore.Supported);
            _until = Time.time + seconds;
            _ui.Open(UIState.Death);
        }

        /// <summary>
        /// Leaves other states alone, so only an open death screen is dismissed.
        /// </summary>
        public void Hide() { if (_ui.State == UIState.Death) _ui.Open(UIState.Gameplay); }

        void Update()
        {
            // Counts down the respawn delay given to Show.
            if (_ui == null || _ui.State != UIState.Death || _timer == null) return;
            // Whole seconds rounded up and floored at 0: 75.2 s left shows 01:16.
            int s = Mathf.CeilToInt(Mathf.Max(0f, _until - Time.time));
            _timer.Set($"{s / 60:00}:{s % 60:00}");
        }
    }
}
