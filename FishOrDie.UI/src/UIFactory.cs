using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// All UI construction lives here, so the UI classes themselves are pure
    /// view models: they take references and move pixels. Every framework
    /// detail is encapsulated behind these calls — callers deal in anchors,
    /// padding and pixels, never in layout-group object graphs.
    /// </summary>
    public static class UIFactory
    {
        /// <summary>
        /// Design resolution the CanvasScaler scales from. Screens position
        /// by anchor inside a safe area, so layouts never depend on where
        /// the canvas lands.
        /// </summary>
        public static readonly Vector2 Reference = new Vector2(852, 393);

        /// <summary>
        /// Canvas carrying a CanvasScaler and raycaster.
        ///
        /// ScaleWithScreenSize + Expand: reference is 852×393 — landscape
        /// matching the phone. Expand means a taller/wider screen only
        /// changes how much space there is, never how big anything is.
        /// </summary>
        public static Canvas CreateCanvas(Transform parent, string name, int sortOrder = 0)
        {
            var go = new GameObject(name,
                typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            go.transform.SetParent(parent, false);
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = sortOrder;
            var scaler = go.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = Reference;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            return canvas;
        }

        /// <summary>Plain rect with no visuals attached.</summary>
        public static RectTransform Rect(Transform parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return (RectTransform)go.transform;
        }

        /// <summary>Stretch a rect to fill its parent.</summary>
        public static RectTransform Stretch(RectTransform rt, float margin = 0f)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = new Vector2(margin, margin);
            rt.offsetMax = new Vector2(-margin, -margin);
            return rt;
        }

        /// <summary>Anchor a rect to a corner or edge with a fixed pixel size.</summary>
        public static RectTransform Anchor(RectTransform rt, Vector2 anchor, Vector2 pos, Vector2 size)
        {
            rt.anchorMin = rt.anchorMax = rt.pivot = anchor;
            rt.anchoredPosition = pos;
            rt.sizeDelta = size;
            return rt;
        }

        /// <summary>
        /// Container inset to the display's safe area. On non-notched
        /// screens SafeAreaFitter restores the full rect, so it is free
        /// where it does nothing.
        /// </summary>
        public static RectTransform SafeArea(Transform parent, string name = "SafeArea")
        {
            var rt = Rect(parent, name);
            Stretch(rt);
            rt.gameObject.AddComponent<SafeAreaFitter>();
            return rt;
        }

        /// <summary>
        /// Horizontal flow. Children are controlled-not-forced: a child that
        /// sets its preferred size (a button hugging its label) gets it,
        /// children that do not split the slack. This is the whole trick
        /// that makes strings safe — no screen ever needs to know a word's
        /// pixel width in advance.
        /// </summary>
        public static HorizontalLayoutGroup Row(
            RectTransform rt, float gap,
            TextAnchor align = TextAnchor.MiddleLeft, RectOffset pad = null)
        {
            var h = rt.gameObject.AddComponent<HorizontalLayoutGroup>();
            h.spacing = gap;
            h.childAlignment = align;
            h.childControlWidth = h.childControlHeight = true;
            h.childForceExpandWidth = h.childForceExpandHeight = false;
            if (pad != null) h.padding = pad;
            return h;
        }

        /// <summary>Vertical flow; see Row for the control/force distinction.</summary>
        public static VerticalLayoutGroup Column(
            RectTransform rt, float gap,
            TextAnchor align = TextAnchor.UpperLeft, RectOffset pad = null)
        {
            var v = rt.gameObject.AddComponent<VerticalLayoutGroup>();
            v.spacing = gap;
            v.childAlignment = align;
            v.childControlWidth = v.childControlHeight = true;
            v.childForceExpandWidth = v.childForceExpandHeight = false;
            if (pad != null) v.padding = pad;
            return v;
        }

        /// <summary>
        /// Grow to the content size: the size the children ask for, not a
        /// number typed in.
        /// </summary>
        public static void Hug(RectTransform rt, bool width = true, bool height = true)
        {
            var f = rt.gameObject.AddComponent<ContentSizeFitter>();
            f.horizontalFit = width ? ContentSizeFitter.FitMode.PreferredSize : ContentSizeFitter.FitMode.Unconstrained;
            f.verticalFit = height ? ContentSizeFitter.FitMode.PreferredSize : ContentSizeFitter.FitMode.Unconstrained;
        }

        /// <summary>
        /// Fixed preferred/minimum size and flexible width on the element's
        /// LayoutElement; negative values leave that dial untouched.
        /// </summary>
        public static LayoutElement Size(Component c, float w = -1, float h = -1, float flex = -1)
        {
            var le = c.GetComponent<LayoutElement>();
            if (le == null) le = c.gameObject.AddComponent<LayoutElement>();
            if (w >= 0) { le.preferredWidth = le.minWidth = w; }
            if (h >= 0) { le.preferredHeight = le.minHeight = h; }
            if (flex >= 0) le.flexibleWidth = flex;
            return le;
        }

        static void IgnoreLayout(Component c)
        {
            var le = c.GetComponent<LayoutElement>();
            if (le == null) le = c.gameObject.AddComponent<LayoutElement>();
            le.ignoreLayout = true;
        }

        // ---- Elements ---------------------------------------------------

        /// <summary>
        /// A flat coloured Image that catches raycasts. Shaped surfaces are
        /// Surface(), which adds the rounded sprite and the ring that go
        /// with a shape.
        /// </summary>
        public static Image Panel(Transform parent, string name, Color color)
        {
            var img = Rect(parent, name).gameObject.AddComponent<Image>();
            img.color = color;
            img.raycastTarget = true;
            return img;
        }

        public static Image Image(Transform parent, string name, Color color, bool raycast = false)
        {
            var img = Panel(parent, name, color);
            img.raycastTarget = raycast;
            return img;
        }

        /// <summary>
        /// A shaped surface: fill + optional ring. The ring is a separate
        /// sliced sprite on top of the fill rather than an outline shader,
        /// so corner radius and outline weight stay independent.
        /// </summary>
        public static Image Surface(
            Transform parent, string name, Color fill, float radius,
            float border = 0, Color? borderColor = null, bool raycast = false)
        {
            // Surface builds on Image(), so the fill's raycast flag is the caller's choice; only
            // Panel() forces it on.
            var img = Image(parent, name, fill, raycast)!;
            img.sprite = Shapes.Fill(radius);
            // Sliced keeps the corner radius fixed in pixels at any rect size; Simple would
            // stretch the rounded corners.
            img.type = UnityEngine.UI.Image.Type.Sliced;
            if (border > 0)
                AddBorder(img.transform, radius, border, borderColor ?? Theme.Ink);
            return img;
        }

        public static Image AddBorder(Transform parent, float radius, float width, Color color)
        {
            var b = Image(parent, "Border", color)!;
            b.sprite = Shapes.Ring(radius, width);
            b.type = UnityEngine.UI.Image.Type.Sliced;
            Stretch(b.rectTransform);
            IgnoreLayout(b);
            return b;
        }

        static Image DropUnder(Transform parent, float radius, float drop, Color color)
        {
            // Named "Drop" because Button() finds it by that name to hand to the StencilButton.
            var d = Image(parent, "Drop", color)!;
            d.sprite = Shapes.Fill(radius);
            d.type = UnityEngine.UI.Image.Type.Sliced;
            var rt = d.rectTransform;
            // The drop is the holder's full rect moved down by `drop` on both corners, so it keeps
            // the face's size and shows only as a strip below it. For example, drop 3 leaves a 3
            // px ink band under the face.
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
            rt.offsetMin = new Vector2(0, -drop);
            rt.offsetMax = new Vector2(0, -drop);
            // Ignored by layout, so a drop inside a Row or Column never takes a slot of its own.
            IgnoreLayout(d);
            return d;
        }

        /// <summary>
        /// A diffuse shadow under a floating object: four stacked fills,
        /// each wider than the last and offset 12 px down, at 5% ink alpha.
        /// </summary>
        public static void FloatShadow(Transform holder, float radius)
        {
            // The shadows are created first, so they sit behind anything added to the holder
            // afterwards.
            for (int i = 0; i < 4; i++)
            {
                // Spread runs 2, 8, 14, 20 px. Each layer grows by that much on every side and
                // sits 12 px lower, so four 5% layers stack to about 20% alpha near the object and
                // fade out toward the edge.
                float spread = 2f + i * 6f;
                var s = Image(holder, "Shadow" + i,
                    new Color(Theme.Ink.r, Theme.Ink.g, Theme.Ink.b, 0.05f))!;
                // The radius grows with the spread, so each larger layer keeps a corner concentric
                // with the object it sits under.
                s.sprite = Shapes.Fill(radius + spread);
                s.type = UnityEngine.UI.Image.Type.Sliced;
                var rt = s.rectTransform;
                rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
                rt.offsetMin = new Vector2(-spread, -spread - 12);
                rt.offsetMax = new Vector2(spread, spread - 12);
                IgnoreLayout(s);
            }
        }

        public enum CardTone
        {
            Paper = 0,
            Sunk = 1,
            Ink = 2,
        }

        /// <summary>Card: hard offset drop, pixel border, 20 px radius sliced fill.</summary>
        public static RectTransform Card(Transform parent, string name, CardTone tone = CardTone.Paper,
            float radius = 20f)
        {
            var holder = Rect(parent, name);
            // The drop is added before the face, so sibling order puts it underneath; swapping
            // these two lines would paint the drop over the card.
            DropUnder(holder, radius, 2f, Theme.Hairline);
            var fill = tone == CardTone.Ink ? Theme.Ink
                     : tone == CardTone.Sunk ? Theme.SurfaceSunk : Theme.SurfaceCard;
            // An ink card gets an ink border, so its ring disappears into the fill instead of
            // drawing a hairline around a dark face.
            var img = Surface(holder, "Face", fill, radius, 2f,
                tone == CardTone.Ink ? Theme.Ink : Theme.Hairline, raycast: true);
            Stretch(img.rectTransform);
            // The face ignores layout, so a caller can put a Row or Column on the holder and lay
            // out its children without the face being placed as one of them.
            IgnoreLayout(img);
            return holder;
        }

        /// <summary>
        /// Plate behind HUD copy the playfield can overdraw — score chip and
        /// the like. A flat rounded surface with no border and no drop.
        /// </summary>
        public static Image HudPlate(Transform parent, string name)
            => Surface(parent, name, Theme.HudPlate, 12f);

        // ---- Text -------------------------------------------------------

        /// <summary>
        /// Body type. The default for running copy. For display roles use
        /// Display/Caps/Mono, which encode the face, style and tracking in
        /// the role itself.
        /// </summary>
        public static TMP_Text Text(
            Transform parent, string name, string text, float size,
            Color color, TextAlignmentOptions align = TextAlignmentOptions.Center, bool strong = false)
        {
            var t = Rect(parent, name).gameObject.AddComponent<TextMeshProUGUI>();
            t.font = strong ? Theme.BodyStrong : Theme.Body;
            t.text = text;
            t.fontSize = size;
            t.color = color;
            t.alignment = align;
            t.raycastTarget = false;
            // Body text never wraps and overflows its rect by default, so an element's preferred
            // width is its full string width; this is what lets Row size buttons to their labels.
            // Prose() turns wrapping back on.
            t.textWrappingMode = TextWrappingModes.NoWrap;
            t.overflowMode = TextOverflowModes.Overflow;
            return t;
        }

        /// <summary>
        /// Display role: the display face, uppercase, tracked slightly tight.
        /// </summary>
        public static TMP_Text Display(
            Transform parent, string name, string text, float size,
            Color color, TextAlignmentOptions align = TextAlignmentOptions.Center)
        {
            var t = Text(parent, name, text, size, color, align);
            t.font = Theme.Display;
            t.fontStyle = FontStyles.UpperCase;
            // The display face is tracked tighter at -1; Caps() then overrides this with +8 for
            // micro-copy.
            t.characterSpacing = Theme.TrackingDisplay;
            return t;
        }

        /// <summary>
        /// Label role: the display face in capitals with wide tracking.
        /// Tracking is applied once, centrally, here — callers use Caps()
        /// rather than Display() for micro-copy.
        /// </summary>
        public static TMP_Text Caps(
            Transform parent, string name, string text, float size,
            Color color, TextAlignmentOptions align = TextAlignmentOptions.Left)
        {
            var t = Display(parent, name, text, size, color, align);
            t.characterSpacing = Theme.TrackingWide;
            return t;
        }

        /// <summary>
        /// Mono role: the mono face for stats and ids.
        /// </summary>
        public static TMP_Text Mono(
            Transform parent, string name, string text, float size,
            Color color, TextAlignmentOptions align = TextAlignmentOptions.Left)
        {
            var t = Text(parent, name, text, size, color, align);
            t.font = Theme.Mono;
            t.characterSpacing = Theme.TrackingMono;
            return t;
        }

        /// <summary>
        /// The wordmark, assembled once: "FISH OR" in ink (paper when
        /// inverse) with "DIE" in buoy orange, all uppercase. Stacked puts
        /// it on two tightly spaced lines.
        /// </summary>
        public static TMP_Text Wordmark(
            Transform parent, string name, float size, bool inverse = false,
            bool stacked = false, TextAlignmentOptions align = TextAlignmentOptions.Left)
        {
            // ToHtmlStringRGB gives six hex digits without alpha, so the orange is always drawn
            // fully opaque, whatever the text colour's alpha is.
            var nudge = "<color=#" + ColorUtility.ToHtmlStringRGB(Theme.Buoy) + ">DIE</color>";
            var t = Display(parent, name,
                stacked ? "FISH OR\n" + nudge : "FISH OR " + nudge, size,
                inverse ? Theme.Paper : Theme.Ink, align);
            // Rich text is turned on here because the nudge relies on a colour tag; without it the
            // tag would be shown as literal characters.
            t.richText = true;
            // The -62 line spacing is fixed, not scaled with `size`, so the two stacked lines sit
            // that close at every font size.
            if (stacked) t.lineSpacing = -62f;
            return t;
        }

        /// <summary>
        /// Sprite icon from Shapes. `color` tints, so one source art serves
        /// every tone.
        /// </summary>
        public static Image Icon(Transform parent, string name, string glyph, float size, Color color)
        {
            var img = Image(parent, name, color)!;
            img.sprite = Shapes.Icon(glyph);
            img.preserveAspect = true;
            // sizeDelta gives the size when the icon is placed outside a layout; Size() sets the
            // min and preferred size for when a Row or Column controls it. Both are needed so the
            // icon is square in either case.
            img.rectTransform.sizeDelta = new Vector2(size, size);
            Size(img, size, size);
            return img;
        }

        // ---- Controls ---------------------------------------------------

        /// <summary>
        /// Primary / secondary / danger / ghost, with an optional leading
        /// glyph. One factory means one contract — radii, the hard offset
        /// drop, the label rule — instead of every screen re-deriving them
        /// and drifting apart.
        ///
        /// Height picks the size class: 38 px or less is compact (smaller
        /// type, 8 px radius, 2 px drop), 50 px or more is primary (larger
        /// type, 4 px drop), anything between is the regular button.
        /// </summary>
        public static Button Button(
            Transform parent, string name, string label, UnityEngine.Events.UnityAction onClick,
            Vector2 size, Tone tone = Tone.Primary, string icon = null, float fontSize = 0f)
        {
            ToneColors(tone, out var fill, out var ink, out var borderCol);
            // The size class depends only on the height. For example, 38 gives 14 pt type, an 8 px
            // radius and a 2 px drop; 44 gives 16 pt and 3 px; 50 or more gives 18 pt and 4 px.
            bool small = size.y <= 38f;
            bool large = size.y >= 50f;
            float fs = fontSize > 0 ? fontSize : (small ? 14f : large ? 18f : 16f);
            float radius = small ? 8f : 12f;
            // Ghost buttons get no drop. DropUnder below is skipped, so these buttons have no
            // "Drop" child.
            float drop = tone == Tone.Ghost ? 0 : (small ? 2 : large ? 4 : 3);

            var holder = Rect(parent, name);
            holder.sizeDelta = size;
            if (drop > 0) DropUnder(holder, radius, drop, Theme.Ink);
            var face = Surface(holder, "Face", fill, radius,
                tone == Tone.Ghost ? 0 : 2, borderCol, raycast: true);
            Stretch(face.rectTransform);
            // The Ghost face keeps its Image as the raycast and target graphic but draws nothing.
            // Fill is left null further down so the StencilButton does not repaint it.
            if (tone == Tone.Ghost) { face.sprite = null; face.color = Color.clear; }

            var content = Rect(face.transform, "Content");
            Stretch(content);
            // The gap between icon and label scales with the type, for example 7 px at 14 pt and 9
            // px at 18 pt.
            Row(content, fs * 0.5f, TextAnchor.MiddleCenter, new RectOffset(10, 10, 0, 0));
            if (!string.IsNullOrEmpty(icon))
                Icon(content, "Icon", icon, fs + 2, ink);
            var label_ = Text(content, "Label", label, fs, ink, TextAlignmentOptions.Center, strong: true);
            label_.characterSpacing = 1f;

            var btn = holder.gameObject.AddComponent<Button>();
            // Unity's colour tint is turned off because StencilButton handles all press and
            // selection visuals. A Selectable tint would fight it over the face colour.
            btn.transition = Selectable.Transition.None;
            btn.targetGraphic = face;
            var nav = btn.navigation;
            nav.mode = Navigation.Mode.Automatic;
            btn.navigation = nav;
            if (onClick != null) btn.onClick.AddListener(onClick);

            var bc = holder.gameObject.AddComponent<StencilButton>();
            bc.Face = face.rectTransform;
            bc.Fill = tone == Tone.Ghost ? null : face;
            // These lookups can return null, for a Ghost with no border or a button with no drop;
            // the `?.` leaves those fields null instead of throwing.
            bc.Border = face.transform.Find("Border")?.GetComponent<Image>();
            bc.Drop = holder.Find("Drop")?.GetComponent<Image>();
            bc.DropHeight = drop;
            bc.Radius = radius;
            bc.Flat = tone == Tone.Ghost;
            bc.BorderColor = borderCol;
            // Hover uses the border colour for every tone except Secondary, which uses water,
            // because its border is already ink.
            bc.HoverColor = tone == Tone.Secondary ? Theme.Water : borderCol;
            bc.FillColor = fill;
            return btn;
        }

        static void ToneColors(Tone tone, out Color bg, out Color fg, out Color border)
        {
            switch (tone)
            {
                case Tone.Danger:    bg = Theme.Buoy;      fg = Color.white; border = Theme.Ink; break;
                case Tone.Secondary: bg = Theme.SurfaceCard; fg = Theme.Ink;   border = Theme.Ink; break;
                case Tone.Ghost:     bg = Color.clear;     fg = Theme.Ink;   border = Color.clear; break;
                default:             bg = Theme.Water;     fg = Color.white; border = Theme.Ink; break;
            }
        }

        /// <summary>
        /// Square icon-only control (menu, close, toggle, fullscreen).
        /// 40×40 by default, 12 px radius, hard 3 px drop. `tone` defaults
        /// to secondary. The glyph carries no copy.
        /// </summary>
        public static Button IconButton(
            Transform parent, string name, string glyph,
            UnityEngine.Events.UnityAction onClick, float box = 40f,
            Tone tone = Tone.Secondary)
        {
            // An empty label still creates the Label element; it is removed just below, so
            // LabelOf() returns null for icon buttons.
            var btn = Button(parent, name, "", onClick, new Vector2(box, box), tone, null);
            var content = btn.transform.Find("Face/Content");
            ToneColors(tone, out _, out var ink, out _);
            // Strip the label; the icon fills the square.
            var lab = content.Find("Label");
            // DestroyImmediate is used so the Label is gone before the icon is added and the row
            // is laid out in the same frame; Destroy would leave it in place until the end of the
            // frame.
            if (lab != null) Object.DestroyImmediate(lab.gameObject);
            var h = content.GetComponent<HorizontalLayoutGroup>();
            h.padding = new RectOffset(0, 0, 0, 0);
            // The glyph is half the box, for example 20 px in the default 40 px square.
            Icon(content, "Icon", glyph, Mathf.Round(box * 0.5f), ink);

            // Square control owns 12 px corners + 3 px drop. Only these fields are
            // re-set; everything else stays as Button() wired it.
            var b = btn.GetComponent<StencilButton>();
            // Ghost is skipped because it has no drop child and a null face sprite; the
            // Find("Drop") below would throw for it.
            if (tone != Tone.Ghost)
            {
                // A 40 px box falls in the regular class with a 12 px radius and 3 px drop anyway.
                // These lines matter for boxes of 38 or less, where Button() chose 8 px and 2 px.
                b.Radius = 12f;
                b.DropHeight = 3f;
                btn.transform.Find("Face").GetComponent<Image>().sprite = Shapes.Fill(12f);
                b.Border.sprite = Shapes.Ring(12f, 2f);
                var dr = btn.transform.Find("Drop").GetComponent<Image>();
                dr.sprite = Shapes.Fill(12f);
                dr.rectTransform.offsetMin = new Vector2(0, -3f);
                dr.rectTransform.offsetMax = new Vector2(0, -3f);
            }
            return btn;
        }

        /// <summary>
        /// Paint the live button's fill. The shared block repaints `Fill` on
        /// press/selection, so a state colour must go through the block — a bare
        /// `fill.color` write gets stomped back on the next press.
        /// </summary>
        public static void SetFill(Button b, Color c)
        {
            var s = b.GetComponent<StencilButton>();
            // Buttons not made by Button() have no StencilButton and are left alone.
            if (s != null) s.FillColor = c;
        }

        /// <summary>Recolour a button's label and inline glyphs.</summary>
        public static void SetLabelColor(Button b, Color c)
        {
            foreach (var t in b.GetComponentsInChildren<TMP_Text>(true)) t.color = c;
            // This expects the Face/Content path that Button() builds; on any other Button the
            // Find returns null and this line throws.
            foreach (var i in b.transform.Find("Face/Content")
                         .GetComponentsInChildren<Image>(true)) i.color = c;
        }

        /// <summary>
        /// Tab/segment active state, held via the shared block.
        /// </summary>
        public static void SetSelected(Button b, bool on)
        {
            var s = b.GetComponent<StencilButton>();
            if (s != null) s.Selected = on;
        }

        /// <summary>The button's label text, if it has one (icon buttons do not).</summary>
        public static TMP_Text LabelOf(Button b)
            => b.transform.Find("Face/Content/Label")?.GetComponent<TMP_Text>();

        // ---- Composites -------------------------------------------------

        /// <summary>
        /// Micro/stat badge. Caps 13 on a 4 px radius chip in buoy orange,
        /// rope, ink or water.
        /// </summary>
        public static RectTransform Badge(Transform parent, string name, string text, Accent tone = Accent.Water)
        {
            Color fill, ink;
            switch (tone)
            {
                case Accent.Buoy: fill = Theme.Buoy; ink = Color.white; break;
                case Accent.Rope: fill = Theme.Rope; ink = Theme.Ink;   break;
                case Accent.Ink:  fill = Theme.Ink;  ink = Theme.Paper;  break;
                default:          fill = Theme.Water; ink = Color.white; break;
            }
            var img = Surface(parent, name, fill, 4f, 0, null);
            var rt = img.rectTransform;
            // The uneven 4/3 vertical padding is kept as given. The chip sizes itself around the
            // text through Hug.
            Row(rt, 0f, TextAnchor.MiddleCenter, new RectOffset(10, 10, 4, 3));
            Hug(rt);
            Caps(rt, "Text", text, 13f, ink, TextAlignmentOptions.Center);
            return rt;
        }

        /// <summary>
        /// Optional icon, then a caps label over a mono value, left to right.
        /// `dark` picks the dark-background colour family for the value and
        /// icon, and the matching label colour.
        /// </summary>
        public static HudStatView HudStat(
            Transform parent, string name, string label, string value, string icon = null,
            Accent tone = Accent.Rope, float valueSize = 14f, bool dark = true)
        {
            var root = Rect(parent, name);
            Row(root, 8f, TextAnchor.MiddleLeft);
            Hug(root);
            Color c = ToneColor(tone, dark);
            var stat = root.gameObject.AddComponent<HudStatView>();
            if (!string.IsNullOrEmpty(icon))
                stat.Icon = Icon(root, "Icon", icon, valueSize, c);
            var col = Rect(root, "Col");
            Column(col, 2f);
            if (!string.IsNullOrEmpty(label))
                stat.Label = Caps(col, "Label", label, 10f,
                    dark ? Theme.Ink2D : Theme.Ink2, TextAlignmentOptions.Left);
            stat.Value = Mono(col, "Value", value, valueSize, c, TextAlignmentOptions.Left);
            return stat;
        }

        /// <summary>
        /// Tone → colour: on dark backgrounds the D family, otherwise the
        /// base colour; paper is the same either way, anything else is rope.
        /// </summary>
        public static Color ToneColor(Accent tone, bool dark) => tone switch
        {
            Accent.Buoy  => dark ? Theme.BuoyD  : Theme.Buoy,
            Accent.Water => dark ? Theme.WaterD : Theme.Water,
            Accent.Ink   => dark ? Theme.InkD  : Theme.Ink,
            Accent.Paper => Theme.Paper,
            _            => dark ? Theme.RopeD : Theme.Rope,
        };

        /// <summary>
        /// Fill bar: flat rounded track with a 2 px ink border, tone fill
        /// inset 2 px, and an optional caps label with a mono value above
        /// the track.
        /// </summary>
        public static ProgressBarView ProgressBar(
            Transform parent, string name, string label, Accent tone, Vector2 size,
            bool dark = false, float trackHeight = 14f, bool vertical = false)
        {
            var root = Rect(parent, name);
            root.sizeDelta = size;
            var bar = root.gameObject.AddComponent<ProgressBarView>();
            bar.Vertical = vertical;

            // Label on the left and value on the right, both pinned to the top edge.
            if (!string.IsNullOrEmpty(label))
            {
                bar.Label = Caps(root, "Label", label, 11f,
                    dark ? Theme.Ink2D : Theme.Ink2, TextAlignmentOptions.BottomLeft);
                var lrt = bar.Label.rectTransform;
                lrt.anchorMin = new Vector2(0, 1); lrt.anchorMax = new Vector2(1, 1);
                lrt.pivot = new Vector2(0.5f, 1); lrt.anchoredPosition = Vector2.zero;
                // The label and value both sit in the top 12 px of the root, overlapping, and are
                // kept apart by their bottom-left and bottom-right alignment.
                lrt.sizeDelta = new Vector2(0, 12f);

                bar.Value = Mono(root, "Value", "", 13f,
                    dark ? Theme.RopeD : Theme.Rope, TextAlignmentOptions.BottomRight);
                var brt = bar.Value.rectTransform;
                brt.anchorMin = new Vector2(0, 1); brt.anchorMax = new Vector2(1, 1);
                brt.pivot = new Vector2(0.5f, 1); brt.anchoredPosition = Vector2.zero;
                brt.sizeDelta = new Vector2(0, 12f);
            }

            // The radius is half the track's short side, so the ends are fully round: 7 px for the
            // default 14 px track, or half the width when vertical.
            float r = (vertical ? size.x : trackHeight) * 0.5f;
            var trackImg = Surface(root, "Track",
                dark ? Hex(0x0A1719u) : Theme.SurfaceSunk, r);
            var track = trackImg.rectTransform;
            // A vertical bar fills the whole root; a horizontal track is pinned to the bottom edge
            // so the label row above it has room.
            if (vertical) Stretch(track);
            else
            {
                track.anchorMin = new Vector2(0, 0); track.anchorMax = new Vector2(1, 0);
                track.pivot = new Vector2(0.5f, 0); track.anchoredPosition = Vector2.zero;
                track.sizeDelta = new Vector2(0, trackHeight);
            }
            bar.Track = track;

            var fillArea = Rect(trackImg.transform, "FillArea");
            Stretch(fillArea, 2);
            // The fill is inset 2 px on every side, so its radius is 2 less to stay concentric
            // with the track. A track height below 4 would make this radius negative.
            bar.Fill = Surface(fillArea, "Fill", ToneColor(tone, dark), r - 2);
            var f = bar.Fill.rectTransform;
            f.anchorMin = Vector2.zero;
            // The fill is zero-width (or zero-height when vertical) along its growing axis;
            // ProgressBarView is expected to move anchorMax to show the value.
            f.anchorMax = vertical ? new Vector2(1, 0) : new Vector2(0, 1);
            f.offsetMin = f.offsetMax = Vector2.zero;
            bar.FillRect = f;
            // The border is added last, so it draws over the fill; this keeps the fill's
            // square-cut moving edge hidden under the ring.
            AddBorder(trackImg.transform, r, 2f, dark ? Theme.InkD : Theme.Ink);
            return bar;
        }

        /// <summary>Horizontal continuous slider: bordered channel, round knob.</summary>
        public static Slider Slider(
            Transform parent, string name, float min, float max, float value,
            UnityEngine.Events.UnityAction<float> onChanged, Vector2 size)
        {
            var root = Rect(parent, name);
            root.sizeDelta = size;
            var slider = root.gameObject.AddComponent<Slider>();
            var bg = Surface(root, "Background", Theme.SurfaceSunk, 7, raycast: true);
            var bgR = bg.rectTransform;
            bgR.anchorMin = new Vector2(0, .5f); bgR.anchorMax = new Vector2(1, .5f);
            bgR.sizeDelta = new Vector2(0, 14f);
            bgR.anchoredPosition = Vector2.zero;

            var fillArea = Rect(bg.transform, "Fill Area");
            Stretch(fillArea, 2);
            var fill = Surface(fillArea, "Fill", Theme.Water, 5f);
            // Slider drives the fill's anchors; a zero sizeDelta keeps the fill exactly between
            // those anchors.
            fill.rectTransform.sizeDelta = Vector2.zero;
            AddBorder(bg.transform, 7f, 2f, Theme.Ink);

            var handleArea = Rect(root, "Handle Slide Area");
            handleArea.anchorMin = new Vector2(0, .5f); handleArea.anchorMax = new Vector2(1, .5f);
            // The slide area is 22 px narrower than the channel, so the centre of the 22 px knob
            // stops 11 px inside each end and the knob never hangs past the channel.
            handleArea.sizeDelta = new Vector2(-22f, 22f);  // inset so knob fits
            handleArea.anchoredPosition = Vector2.zero;
            var handle = Surface(handleArea, "Handle", Color.white, 11f, 1.5f, Theme.Ink, raycast: true);
            handle.rectTransform.sizeDelta = new Vector2(22f, 0);  // knob width; height follows the slide area

            slider.fillRect = fill.rectTransform;
            slider.handleRect = handle.rectTransform;
            slider.targetGraphic = handle;
            slider.transition = Selectable.Transition.None;
            var nav = slider.navigation;
            nav.mode = Navigation.Mode.Automatic;
            slider.navigation = nav;
            slider.direction = UnityEngine.UI.Slider.Direction.LeftToRight;
            // The listener is added after the value is set, so setting the starting value never
            // fires onChanged.
            slider.minValue = min; slider.maxValue = max; slider.value = value;
            if (onChanged != null) slider.onValueChanged.AddListener(onChanged);
            return slider;
        }

        // ---- Inputs -----------------------------------------------------

        /// <summary>
        /// Binary switch: knob slides, fill tint shows the state. One
        /// component owns geometry + state on/off.
        /// </summary>
        public static Toggle Switch(Transform parent, string name,
            string label, bool on, UnityEngine.Events.UnityAction<bool> onChanged)
        {
            var row = ToggleRow(parent, name, 30f, out var t);
            var track = Surface(row, "Track", Theme.SurfaceSunk, 15f,
                2f, Theme.Ink);
            Size(track, 52f, 30f);
            var knob = Surface(track.transform, "Knob", Color.white, 10f,
                1.5f, Theme.Ink);
            // The knob is centred vertically on the 30 px track and starts 5 px from the left,
            // which is the off position.
            Anchor(knob.rectTransform, new Vector2(0, .5f),
                new Vector2(5f, 0), new Vector2(20f, 20f));
            ToggleLabel(row, label);
            var view = row.gameObject.AddComponent<ToggleView>();
            view.Toggle = t;
            view.Fill = track;
            view.Knob = knob.rectTransform;
            view.KnobOff = 5f;
            // 27 = 52 track − 20 knob − 5, so the on position keeps the same 5 px margin from the
            // right edge as the off position has from the left.
            view.KnobOn = 27f;
            // Init runs before the listener is added, so showing the starting state never calls
            // onChanged.
            view.Init(on);
            if (onChanged != null) t.onValueChanged.AddListener(onChanged);
            return t;
        }

        /// <summary>Binary checkbox: box fill flips, check chip shows the state.</summary>
        public static Toggle Checkbox(Transform parent, string name,
            string label, bool on, UnityEngine.Events.UnityAction<bool> onChanged)
        {
            var row = ToggleRow(parent, name, 24f, out var t);
            // The checkbox overrides the 12 px row gap that ToggleRow set, so the label sits
            // closer to the small box.
            row.GetComponent<HorizontalLayoutGroup>().spacing = 10f;
            var box = Surface(row, "Box", Theme.SurfaceCard, 4f,
                2f, Theme.Ink);
            Size(box, 22f, 22f);
            var check = Icon(box.transform, "Check", "check", 15f, Color.white);
            Anchor(check.rectTransform, new Vector2(.5f, .5f), Vector2.zero, new Vector2(15, 15));
            ToggleLabel(row, label);
            var view = row.gameObject.AddComponent<ToggleView>();
            view.Toggle = t;
            view.Fill = box;
            view.OffColor = Theme.SurfaceCard;
            view.Check = check;
            view.Init(on);
            if (onChanged != null) t.onValueChanged.AddListener(onChanged);
            return t;
        }

        static RectTransform ToggleRow(Transform parent, string name, float height,
            out Toggle toggle)
        {
            var row = Rect(parent, name);
            Row(row, 12f, TextAnchor.MiddleLeft);
            Size(row, h: height);
            // Clear raycast root so the whole row (not just the track) is
            // the hit target — fingers are not cursors.
            var img = row.gameObject.AddComponent<Image>();
            // A clear colour is still raycast, unlike a disabled Image, which is what makes the
            // empty parts of the row tappable.
            img.color = Color.clear;
            toggle = row.gameObject.AddComponent<Toggle>();
            toggle.targetGraphic = img;
            toggle.transition = Selectable.Transition.None;
            var nav = toggle.navigation;
            nav.mode = Navigation.Mode.Automatic;
            toggle.navigation = nav;
            return row;
        }

        static void ToggleLabel(RectTransform row, string label)
        {
            Size(Text(row, "Label", label, 15f, Theme.Ink,
                TextAlignmentOptions.MidlineLeft), flex: 1);
        }

        // ---- Text input -------------------------------------------------

        /// <summary>
        /// UGUI input on a bordered surface. The text area is inset by
        /// offsets and masked.
        /// </summary>
        public static TMP_InputField Input(Transform parent, string name,
            string placeholder, Vector2 size, float fontSize = 15f)
        {
            var fieldFace = Surface(parent, name, Theme.SurfaceSunk, 8f,
                2f, Theme.Ink, raycast: true);
            fieldFace.rectTransform.sizeDelta = size;
            // The input field sits on the same object as its face, so the face is both what gets
            // tapped and the field's root.
            var field = fieldFace.gameObject.AddComponent<TMP_InputField>();
            field.transition = Selectable.Transition.None;
            var vp = Rect(fieldFace.transform, "Text Area");
            Stretch(vp);
            // The text area carries the inset itself rather than layout padding.
            vp.offsetMin = new Vector2(12, 2);
            vp.offsetMax = new Vector2(-12, -2);
            // RectMask2D clips text that scrolls past the inset viewport without needing a stencil
            // mask.
            vp.gameObject.AddComponent<RectMask2D>();

            var ph = Text(vp, "Placeholder", placeholder, fontSize, Theme.Ink2,
                TextAlignmentOptions.MidlineLeft, strong: false);
            Stretch(ph.rectTransform);
            var text = Text(vp, "Text", "", fontSize, Theme.Ink,
                TextAlignmentOptions.MidlineLeft, strong: false);
            Stretch(text.rectTransform);

            field.textViewport = vp;
            field.textComponent = text;
            field.placeholder = ph;
            // The field's font and size are set to match the Text() children; TMP_InputField
            // applies these settings to the text and placeholder, and leaving them unset would
            // override the faces chosen above.
            field.fontAsset = Theme.Body;
            field.pointSize = fontSize;
            field.caretColor = Theme.Water;
            field.customCaretColor = true;
            field.selectionColor = new Color(
                Theme.Water.r, Theme.Water.g, Theme.Water.b, 0.3f);

            // Focus recolours the rim. The border child Surface() added is
            // found by name and moved on top of the text area.
            var border = fieldFace.transform.Find("Border")?.GetComponent<Image>();
            // The border is moved to the last sibling, so the ring draws over the text area
            // instead of being hidden under scrolled text.
            border.transform.SetAsLastSibling();
            // The colour is written straight to the border because this field has no StencilButton
            // and its transition is None, so nothing else repaints the rim.
            field.onSelect.AddListener(_ => border.color = Theme.Water);
            field.onDeselect.AddListener(_ => border.color = Theme.Ink);
            return field;
        }

        /// <summary>Bold label above each input.</summary>
        public static TMP_Text FieldLabel(Transform parent, string name, string text,
            Color? color = null)
            => Text(parent, name, text, 13f, color ?? Theme.Ink,
                TextAlignmentOptions.BottomLeft, strong: true);

        // ---- Containers -------------------------------------------------

        /// <summary>
        /// Modal frame: scrim over the caller's canvas, a shadowed card
        /// centred over it, and a content slot. The surface handles only
        /// the modality; it never builds its own canvas — it renders into
        /// the one the caller's state owns.
        /// </summary>
        public static Image Dialog(
            Transform parent, string name, string title, Vector2 size,
            out RectTransform body, out RectTransform footer, out TMP_Text titleText)
        {
            var scrim = Panel(parent, name, Theme.Scrim);
            Stretch(scrim.rectTransform);

            var card = Rect(scrim.transform, "Card");
            // The card is centred at a fixed size rather than stretched, so the dialog keeps its
            // size on any screen.
            Anchor(card, new Vector2(.5f, .5f), Vector2.zero, size);
            // The shadow is built first so it renders under the card face.
            FloatShadow(card, 20f);
            Stretch(Surface(card, "Face", Theme.SurfaceCard, 20f,
                3f, Theme.Ink, raycast: true).rectTransform);

            titleText = Display(card, "Title", title, 30f, Theme.Ink,
                TextAlignmentOptions.TopLeft);
            var tr = titleText.rectTransform;
            tr.anchorMin = new Vector2(0, 1); tr.anchorMax = new Vector2(1, 1);
            tr.pivot = new Vector2(.5f, 1);
            // The title band runs 24 to 56 px down from the card's top and is inset 24 px on each
            // side.
            tr.offsetMin = new Vector2(24f, -56f);
            tr.offsetMax = new Vector2(-24f, -24f);

            body = Rect(card, "Body");
            body.anchorMin = Vector2.zero; body.anchorMax = Vector2.one;
            // The body fills the space between the footer, which is 24 + 44 and so ends 68 px up
            // (+16 gap = 84), and the title band, which ends 56 px down (+12 = 68).
            body.offsetMin = new Vector2(24f, 84f);
            body.offsetMax = new Vector2(-24f, -68f);

            footer = Rect(card, "Footer");
            footer.anchorMin = new Vector2(0, 0); footer.anchorMax = new Vector2(1, 0);
            footer.pivot = new Vector2(.5f, 0);
            footer.offsetMin = new Vector2(24f, 24f);
            // The footer is 44 px tall and sits 24 px above the card's bottom edge.
            footer.offsetMax = new Vector2(-24f, 68f);
            var fr = Row(footer, 8f, TextAnchor.MiddleRight);
            // Footer children keep their own sizes, so buttons keep the size passed to Button()
            // instead of being stretched by the row.
            fr.childControlWidth = false;
            fr.childControlHeight = false;

            return scrim;
        }

        /// <summary>
        /// Multi-line running copy — the single style for every prose
        /// span on a canvas (meta line, body copy, error copy). Ink-2
        /// body text that wraps; the enclosing layout rect sets the width.
        /// </summary>
        public static TMP_Text Prose(
            Transform parent, string name, string text,
            float size = 15f, Color? color = null)
        {
            var t = Text(parent, name, text, size, color ?? Theme.Ink2,
                TextAlignmentOptions.TopLeft);
            t.textWrappingMode = TextWrappingModes.Normal;
            // TMP line spacing is in em units added to the normal spacing, so +12 opens up the
            // lines for reading.
            t.lineSpacing = 12f;
            return t;
        }

        // ---- Toast ------------------------------------------------------

        /// <summary>
        /// Auto-hiding feed message on a CanvasGroup: soft float shadow, a
        /// water accent bar showing 6 px at the left edge of an ink face,
        /// an info icon and the message text. Starts hidden.
        /// </summary>
        public static ToastView Toast(Transform parent, string name, Vector2 pos)
        {
            var root = Rect(parent, name);
            // The 10 × 44 size is only a starting value; Hug below replaces it with the content's
            // preferred size.
            Anchor(root, new Vector2(.5f, 1), pos, new Vector2(10, 44));
            // The toast hangs from the top-centre anchor, so it grows downward and stays centred
            // as its text changes.
            root.pivot = new Vector2(.5f, 1);
            Row(root, 12f, TextAnchor.MiddleLeft,
                new RectOffset(20, 18, 12, 12));
            Hug(root);

            var view = root.gameObject.AddComponent<ToastView>();
            view.Group = root.gameObject.AddComponent<CanvasGroup>();
            // A hidden or fading toast never blocks taps on the UI underneath it.
            view.Group.blocksRaycasts = false;
            view.Body = root;

            FloatShadow(root, 12f);
            // The bar spans the whole toast, and the ink face is drawn on top of it from 6 px in,
            // so only a 6 px water strip shows at the left.
            view.Bar = Surface(root, "Bar", Theme.Water, 12f);
            Stretch(view.Bar.rectTransform);
            IgnoreLayout(view.Bar);

            var face = Surface(root, "Face", Theme.Ink, 12f);
            Stretch(face.rectTransform);
            // The 20 px left padding of the row clears this strip, so the icon starts inside the
            // ink face.
            face.rectTransform.offsetMin = new Vector2(6, 0);  // 6 px accent bar on the left
            IgnoreLayout(face);

            view.Icon = Icon(root, "Icon", "info", 20f, Theme.Water);
            view.Text = Text(root, "Text", "", 15f, Theme.Paper,
                TextAlignmentOptions.MidlineLeft);
            // The toast is hidden only after it is fully built, so it never shows for a frame in
            // its empty state.
            root.gameObject.SetActive(false);
            return view;
        }

        // ---- Helpers ----------------------------------------------------

        /// <summary>0xRRGGBB → Color.</summary>
        public static Color Hex(uint rgb, float a = 1f) =>
            new Color(
                ((rgb >> 16) & 0xFF) / 255f,
                ((rgb >> 8) & 0xFF) / 255f,
                (rgb & 0xFF) / 255f, a);
    }
}
