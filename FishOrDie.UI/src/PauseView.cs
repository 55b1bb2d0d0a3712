using FishOrDie.Core.Net;
using FishOrDie.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// The pause panel: look sensitivity (applied to the local player, or
    /// stored in PlayerPrefs when there is none), the mix, share, leave, quit.
    /// Built here rather than authored in scenes.
    /// </summary>
    public class PauseView : MonoBehaviour
    {
        public void Build(UIManager ui)
        {
            var panel = UIFactory.Dialog(ui.Canvas.transform, "PausePanel", "Paused",
                new Vector2(560, 318), out var body, out var footer, out _);
            // Registered with the UI manager, which opens it for UIState.Pause.
            ui.Register(UIState.Pause, panel.gameObject);

            // Close = release, same as Escape.
            var close = UIFactory.IconButton(body.parent,
                "Close", "x", () => ui.Open(UIState.Gameplay), box: 32f, tone: Tone.Ghost);
            UIFactory.Anchor((RectTransform)close.transform, new Vector2(1, 1), new Vector2(-16, -16), new Vector2(32, 32));

            // Every row fixes its OWN height: a layout group that doesn't
            // control child size sizes nothing.
            var col = UIFactory.Rect(body, "Knobs");
            col.anchorMin = new Vector2(0, 0); col.anchorMax = new Vector2(0.56f, 1);
            col.offsetMin = Vector2.zero; col.offsetMax = new Vector2(-12, 0);
            // The column splits body width 56/44 with the action column; both keep a 12 px gutter
            // between them.
            UIFactory.Column(col, 6f).childForceExpandWidth = true;

            // The stored sensitivity only seeds the slider; it is written back only when there is
            // no local player's look to take the value.
            var look = PlayerPrefs.GetFloat("fod.sensitivity", 0.11f);
            Row(col, "Look sensitivity", 0.03f, 0.40f, look,
                v =>
                {
                    var local = PlayerAvatar.Local;
                    // With a local player the value goes to its look component instead, and this
                    // view writes nothing to PlayerPrefs.
                    if (local != null && local.Look != null) local.Look.SetSensitivity(v);
                    else PlayerPrefs.SetFloat("fod.sensitivity", v);
                }, name: "Sensitivity");

            Row(col, "Master volume", 0f, 1f, Mix.Master, v => Mix.Master = v);
            Row(col, "Effects", 0f, 1f, Mix.Sfx, v => Mix.Sfx = v);
            Row(col, "Sea & ambience", 0f, 1f, Mix.Ambient, v => Mix.Ambient = v);

            var btns = UIFactory.Rect(body, "Actions");
            btns.anchorMin = new Vector2(0.56f, 0); btns.anchorMax = new Vector2(1f, 1);
            btns.offsetMin = new Vector2(12, 0); btns.offsetMax = Vector2.zero;

            var actions = UIFactory.Column(btns, 8f);
            actions.childForceExpandWidth = true;
            actions.padding = new RectOffset(0, 0, 4, 0);
            UIFactory.Size(UIFactory.Button(btns, "Resume", "Back in",
                () => ui.Open(UIState.Gameplay), new Vector2(200, 44), Tone.Primary, "play"),
                h: 44);

            // Share a link to the live game: the player's own, or the island's.
            // Hidden when there is no real domain to point at.
            var share = UIFactory.Button(btns, "Share", "Share my island", Share,
                new Vector2(200, 44), Tone.Secondary, "share");
            UIFactory.Size(share, h: 44);
            // The button is still built and sized, only hidden, so the column's spacing logic
            // stays identical.
            if (!WatchLink.HasRealDomain)
                share.gameObject.SetActive(false);

            UIFactory.Size(UIFactory.Button(btns, "Leave", "Back to the menu",
                () => GameSession.I?.LeaveWorld(), new Vector2(200, 44), Tone.Secondary, "chevron-left"),
                h: 44);

            // The last strip owns a real height, so it can't collapse.
            var last = UIFactory.Rect(btns, "Last");
            UIFactory.Row(last, 8f, TextAnchor.MiddleCenter);
            UIFactory.Size(last, h: 34);
            var quit = UIFactory.Button(last, "Quit", "Quit", Application.Quit,
                new Vector2(96, 34), Tone.Ghost);   // mouse/desktop only: nothing to
            UIFactory.Size(quit, w: 96, h: 34);  // quit on a phone or console
            // Both guards are needed: isMobilePlatform is false on Xbox.
            if (Application.isMobilePlatform || Controls.IsXbox)
                quit.gameObject.SetActive(false);

            // Actions live in the body, so the empty footer is hidden and the body's bottom inset
            // is set to match its sides.
            footer.gameObject.SetActive(false);
            body.offsetMin = new Vector2(24, 24);
        }

        /// <summary>
        /// One setting row: a label over a slider, both stretched to the
        /// row's full width.
        /// </summary>
        internal static void Row(RectTransform parent, string label,
            float min, float max, float value, UnityEngine.Events.UnityAction<float> set,
            string name = null)
        {
            // The name, when given, keeps object names short and stable even if the label text
            // changes.
            var row = UIFactory.Rect(parent, (name ?? label) + " row");
            UIFactory.Size(row, h: 46);

            var lt = UIFactory.FieldLabel(row, label, label);
            lt.rectTransform.anchorMin = new Vector2(0, 1); lt.rectTransform.anchorMax = new Vector2(1, 1);
            lt.rectTransform.pivot = new Vector2(0.5f, 1);
            // Label pinned to the row top at 16 px and the slider to the bottom at 26 px leave a 4
            // px gap in the 46 px row.
            lt.rectTransform.sizeDelta = new Vector2(0, 16);
            lt.rectTransform.anchoredPosition = Vector2.zero;

            var s = UIFactory.Slider(row, (name ?? label) + " slider", min, max, value, set,
                new Vector2(0, 26));
            var sr = (RectTransform)s.transform;
            sr.anchorMin = new Vector2(0, 0); sr.anchorMax = new Vector2(1, 0);
            sr.pivot = new Vector2(0.5f, 0); sr.sizeDelta = new Vector2(0, 26);
            sr.anchoredPosition = Vector2.zero;
        }

        static void Share()
        {
            var server = GameSession.I != null ? GameSession.I.Server : null;
            if (server == null) return;
            string link = null;
            // The offline server has a local player id too; it shares the island instead.
            if (server.LocalPlayerId != 0 && server is not OfflineGameServer)
                link = WatchLink.ForPlayer(server.LocalPlayerId);
            else if (server.Island.HasValue)
                link = WatchLink.ForIsland(server.Island.Value.Seed);
            // With no server, or no player and no island, nothing is shared.
            if (link != null) NativeShare.Share(link);
        }
    }
}
