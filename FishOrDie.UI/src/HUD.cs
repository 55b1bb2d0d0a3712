/*
 * Shows HUD stat cards and a hotbar for the local player's held items. The stat card writes its
 * text only when it changes and tints its value and icon together. The hotbar builds a row at the
 * bottom-left of the screen. Each frame it polls the local avatar's WeaponController: it rebuilds
 * the tiles when the slot list differs from the last one drawn, and re-highlights when the current
 * index changes. A tile equips its slot when a press is released over it.
 */
using System.Collections.Generic;
using FishOrDie.Gameplay;
using FishOrDie.Rules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>A stat card on the HUD: a quiet label, the value and an icon.</summary>
    public class HudStatView : MonoBehaviour
    {
        public TMP_Text Label;
        public TMP_Text Value;
        public Image Icon;

        public void Set(string value)
        {
            // Repeated calls with the same string leave the text untouched.
            if (Value != null && Value.text != value) Value.text = value;
        }

        /// <summary>Tints the value and the icon together.</summary>
        public void SetTone(Color c)
        {
            if (Value != null) Value.color = c;
            if (Icon != null) Icon.color = c;
        }
    }

    /// <summary>The bar above the controls: a plain 2-D UI toolbar, one tile per item
    /// in your hand. Tap a tile to switch.</summary>
    public class HotbarView : MonoBehaviour
    {
        public const float TileSize = 44f;
        public const float Gap = 6f;

        private RectTransform _row;

        public static HotbarView Build(RectTransform parent)
        {
            var bar = UIFactory.Rect(parent, "Hotbar");
            // Anchored bottom-left, 160 up; the row hugs its tiles.
            UIFactory.Anchor(bar, new Vector2(0, 0), new Vector2(0f, 160f), new Vector2(10f, TileSize));
            bar.pivot = new Vector2(0, 0);
            UIFactory.Row(bar, Gap, TextAnchor.MiddleLeft);
            UIFactory.Hug(bar, true, true);

            var view = bar.gameObject.AddComponent<HotbarView>();
            view._row = bar;
            return view;
        }

        /// <summary>
        /// _shown holds the slot keys the tiles were last built from, and _faces holds each tile's
        /// face image at the same index; -1 in _shownIndex means nothing is highlighted yet.
        /// </summary>
        private readonly List<ushort> _shown = new List<ushort>();
        private readonly List<Image> _faces = new List<Image>();
        private int _shownIndex = -1;

        private void Update()
        {
            var weapons = PlayerAvatar.Local != null
                ? PlayerAvatar.Local.GetComponent<WeaponController>()
                : null;
            if (weapons == null) return;

            var slots = weapons.Slots;
            // The counts are compared first, then each element. For example, slots [3, 7] against
            // shown [3, 8] differ at index 1 and trigger a rebuild.
            bool same = slots.Count == _shown.Count;
            for (int i = 0; same && i < slots.Count; i++) same = slots[i] == _shown[i];
            if (!same) Rebuild(weapons);

            // Rebuild resets _shownIndex to -1, so new tiles always get highlighted, even if the
            // current index did not change.
            int idx = weapons.CurrentIndex;
            if (idx != _shownIndex) Highlight(idx);
        }

        private void Rebuild(WeaponController weapons)
        {
            foreach (Transform child in _row) Destroy(child.gameObject);
            _shown.Clear();
            _faces.Clear();
            // Clearing all three together keeps _shown, _faces and the tile children in the same
            // slot order.
            _shownIndex = -1;

            for (int i = 0; i < weapons.Slots.Count; i++)
            {
                ushort key = weapons.Slots[i];
                _shown.Add(key);
                bool weapon = Weapons.IsWeapon(key);

                RectTransform slot = UIFactory.Rect(_row, "Slot" + (i + 1));
                UIFactory.Size(slot, TileSize, TileSize);

                var face = UIFactory.Surface(slot, "Face", Glass, 10, 2, GlassRing, raycast: true);
                UIFactory.Stretch(face.rectTransform);
                _faces.Add(face);

                var icon = UIFactory.Icon(face.transform, "Icon", weapon ? "zap" : "anchor", 20f, Theme.Paper);
                UIFactory.Anchor(icon.rectTransform, new Vector2(0.5f, 0.5f), new Vector2(0, 2), new Vector2(20f, 20f));
                icon.rectTransform.pivot = new Vector2(0.5f, 0.5f);

                // The hotkey, small and quiet in the corner.
                var num = UIFactory.Mono(face.transform, "Num", (i + 1).ToString(), 9,
                    UIFactory.Hex(0xFBF1DA, 0.8f), TextAlignmentOptions.BottomRight);
                UIFactory.Anchor(num.rectTransform, new Vector2(1, 0), new Vector2(-4, 2), new Vector2(14, 12));
                num.rectTransform.pivot = new Vector2(1, 0);

                // The copy gives each closure its own slot number. The for loop's i is one shared
                // variable, and it would equal Slots.Count by the time any tile is tapped.
                int index = i;
                var tile = slot.gameObject.AddComponent<HotbarTile>();
                tile.OnTap = () => weapons.Equip(index);
            }
        }

        /// <summary>
        /// Idle tile fill and border tints; Highlight swaps them for Theme.Water and Theme.Paper on
        /// the selected tile.
        /// </summary>
        private static readonly Color Glass = UIFactory.Hex(0x0D1E20, 0.55f);
        private static readonly Color GlassRing = UIFactory.Hex(0xFBF1DA, 0.55f);

        private void Highlight(int index)
        {
            _shownIndex = index;
            // An index outside the tile range, such as -1, leaves every tile idle.
            for (int i = 0; i < _faces.Count; i++)
            {
                bool on = i == index;
                _faces[i].color = on ? Theme.Water : Glass;
                // Only a face that has a child named Border with an Image gets its ring
                // recoloured; otherwise only the fill changes.
                var ring = _faces[i].transform.Find("Border")?.GetComponent<Image>();
                if (ring != null) ring.color = on ? Theme.Paper : GlassRing;
            }
        }

        /// <summary>
        /// A tap counts only when the press starts on this tile and is released without the pointer
        /// leaving it, because exiting clears _down.
        /// </summary>
        public class HotbarTile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
        {
            public System.Action OnTap;
            private bool _down;

            public void OnPointerDown(PointerEventData e) => _down = true;
            public void OnPointerExit(PointerEventData e) => _down = false;
            public void OnPointerUp(PointerEventData e)
            {
                if (_down) OnTap?.Invoke();
                _down = false;
            }
        }
    }
}
