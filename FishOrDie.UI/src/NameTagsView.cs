using System.Collections.Generic;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// Names over other players: 11px on an Ink chip, the name in Mono, and
    /// the player's hat color as a dot.
    ///
    /// Up to 8m a tag is full size, shrinking as the player moves away; from
    /// 40m it fades, and past 60m it is hidden.
    /// </summary>
    public class NameTagsView : MonoBehaviour
    {
        /// <summary>
        /// Tags sit 2.25m above the player's transform position, and distance is measured to that
        /// point.
        /// </summary>
        private const float HeadM = 2.25f;
        private const float FadeFromM = 40f;

        private readonly Dictionary<ulong, Tag> _tags = new Dictionary<ulong, Tag>();
        private readonly List<ulong> _gone = new List<ulong>();
        private RectTransform _layer;
        private Canvas _canvas;

        public void Build(UIManager ui)
        {
            _canvas = ui.Canvas;
            _layer = UIFactory.Rect(ui.Canvas.transform, "NameTags");
            UIFactory.Stretch(_layer);
            // First sibling so the tags draw beneath every other panel on the canvas.
            _layer.SetAsFirstSibling();

            // The HUD draws the names now; the remote players' own labels come
            // back when this view is destroyed.
            RemotePlayerView.WorldLabels = false;
        }

        private void OnDestroy() => RemotePlayerView.WorldLabels = true;

        private void LateUpdate()
        {
            var cam = Camera.main;
            var views = RemotePlayerManager.I != null ? RemotePlayerManager.I.Views : null;

            // Players that left: drop their tags.
            foreach (var id in _tags.Keys)
            {
                // Removal is collected into _gone first because the dictionary cannot change while
                // its keys are being enumerated.
                if (views == null || !views.ContainsKey(id)) _gone.Add(id);
            }
            foreach (var id in _gone)
            {
                Destroy(_tags[id].Root.gameObject);
                _tags.Remove(id);
            }
            _gone.Clear();

            // No players or no camera: nothing to place.
            if (views == null || cam == null) return;

            // An overlay canvas needs a null camera for the screen-to-local conversion; other
            // render modes use the canvas camera.
            var overlay = _canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : _canvas.worldCamera;
            foreach (var kv in views)
            {
                var v = kv.Value;
                if (v == null) continue;

                if (!_tags.TryGetValue(kv.Key, out var tag)) _tags[kv.Key] = tag = Make();

                var head = v.transform.position + Vector3.up * HeadM;
                var dist = Vector3.Distance(cam.transform.position, head);
                var onScreen = cam.WorldToScreenPoint(head);
                // z at or below 0.3 means the head is behind or too close to the camera, where the
                // projected point is not usable.
                var live = onScreen.z > 0.3f && dist <= 60f && !string.IsNullOrEmpty(v.PlayerName);

                if (tag.Root.gameObject.activeSelf != live) tag.Root.gameObject.SetActive(live);
                if (!live) continue;

                if (tag.Shown != v.PlayerName)
                {
                    tag.Shown = v.PlayerName;
                    tag.Name.text = v.PlayerName;
                }
                // Skin starts at ushort.MaxValue, which forces the first dot colour to be set.
                if (tag.Skin != v.SkinItemId)
                {
                    // The dot is the player's hat hue, the only color on the chip.
                    tag.Skin = v.SkinItemId;
                    Skins.TryGet(v.SkinItemId, out var s);
                    // A hat value of 0 falls back to the default hat hue.
                    tag.Dot.color = Theme.Hex(s.Hat == 0 ? Theme.HatDefault : s.Hat, 1f);
                }

                RectTransformUtility.ScreenPointToLocalPointInRectangle(_layer, screenPoint: onScreen, overlay, out var at);
                tag.Root.anchoredPosition = at;
                // Alpha is 1 up to 40m and 0 at 60m; at 50m it is 0.5.
                tag.Group.alpha = 1f - Mathf.InverseLerp(FadeFromM, 60f, dist);
                // Scale is 1 up to 8m and 0.82 from 40m; at 24m it is 0.91.
                tag.Root.localScale = Vector3.one * Mathf.Lerp(1f, 0.82f, Mathf.InverseLerp(8f, FadeFromM, dist));
            }
        }

        private Tag Make()
        {
            var root = UIFactory.Surface(_layer, "Tag", new Color(Theme.Ink.r, Theme.Ink.g, Theme.Ink.b, 0.86f),
                radius: 10f, border: 0f);
            var rt = root.rectTransform;
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0f);   // rides above the head

            UIFactory.Row(rt, gap: 5f, TextAnchor.MiddleCenter, new RectOffset(7, 9, 3, 3));
            UIFactory.Hug(rt, width: true, height: true);

            // The player's own color, small and round.
            var dot = UIFactory.Image(rt, "Dot", Theme.Rope);
            dot.sprite = Shapes.Fill(4);
            UIFactory.Size(dot, 8f, 8f);

            var text = UIFactory.Mono(rt, "Name", "", 11f, Theme.Paper,
                TextAlignmentOptions.Left);
            text.textWrappingMode = TextWrappingModes.NoWrap;

            var group = root.gameObject.AddComponent<CanvasGroup>();
            // The tags never catch clicks or taps meant for the world or the HUD beneath them.
            group.blocksRaycasts = false;
            group.interactable = false;

            return new Tag { Root = rt, Group = group, Name = text, Dot = dot, Skin = ushort.MaxValue };
        }

        private class Tag
        {
            public RectTransform Root;
            public CanvasGroup Group;
            public TMP_Text Name;
            public Image Dot;
            public string Shown;
            public ushort Skin;
        }
    }
}
