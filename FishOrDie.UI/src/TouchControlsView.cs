using FishOrDie.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem.OnScreen;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// Controls for someone holding a phone. Every control is an OnScreen*
    /// control writing to a gamepad path, so touch drives the same actions
    /// a gamepad does. No second set of handlers to drift out of sync.
    /// </summary>
    public class TouchControlsView : MonoBehaviour
    {
        const string MovePath = "<Gamepad>/leftStick";
        const string AttackPath = "<Gamepad>/rightTrigger";
        const string JumpPath = "<Gamepad>/buttonWest";
        const string InteractPath = "<Gamepad>/buttonSouth";
        const string ReloadPath = "<Gamepad>/rightShoulder";
        const string PausePath = "<Gamepad>/start";

        /// <summary>
        /// 0x0D1E20 and 0xFBF1DA are the dark and pale tones used across these controls, at varying
        /// alpha.
        /// </summary>
        static readonly Color Glass = UIFactory.Hex(0x0D1E20u, 0.42f);
        static readonly Color GlassRing = UIFactory.Hex(0xFBF1DAu, 0.75f);
        static readonly Color GlassDrop = UIFactory.Hex(0x0D1E20u, 0.8f);

        UIManager _ui;
        GameObject _root;
        GameObject _resetCast;

        public void Build(UIManager ui)
        {
            _ui = ui;
            var canvas = ui.Canvas;

            var root = UIFactory.Rect(canvas.transform, "TouchControls");
            UIFactory.Stretch(root);
            _root = root.gameObject;
            // Hidden until OnState below reports gameplay.
            _root.SetActive(false);

            // First, so the thumb controls sit above it.
            var look = UIFactory.Image(root, "LookPad", Color.clear, raycast: true);
            UIFactory.Stretch(look.rectTransform);
            look.gameObject.AddComponent<OnScreenLookPad>();

            var safe = UIFactory.SafeArea(root, "Thumbs");
            BuildStick(safe);
            BuildLookStick(safe);

            var cluster = UIFactory.Rect(safe, "ActionCluster");
            UIFactory.Anchor(cluster, new Vector2(1, 0), Vector2.zero, new Vector2(250, 250));

            TalkButton(cluster, right: 150, bottom: 78, size: 60);
            Button(cluster, "Jump", "chevron-up", "Jump", JumpPath, right: 144, bottom: 0, size: 64, fill: Glass);
            Button(cluster, "Reload", "rotate-ccw", "Reload", ReloadPath, right: 214, bottom: 8, size: 52, fill: Glass);
            // Reel-in writes to the reload path, so cancelling a cast and reloading are one
            // gamepad action; Update shows it only during a cast.
            _resetCast = Button(cluster, "ResetCast", "x", "Reel in", ReloadPath, right: 40, bottom: 150, size: 52, fill: Glass);
            _resetCast.SetActive(false);

            HotbarView.Build(safe);

            // Mirrored after everything has been built.
            if (GameSettings.LeftHanded)
            {
                // Looked up by the names BuildStick, BuildLookStick and HotbarView give their
                // roots; a renamed root makes Find return null here.
                Mirror(safe.Find("MoveStick") as RectTransform);
                Mirror(safe.Find("LookStick") as RectTransform);
                Mirror(safe.Find("Hotbar") as RectTransform);
                Mirror(cluster);
                // Children too: their offsets are relative to the panel they
                // were built against, and it just moved to the other side.
                foreach (RectTransform child in cluster) Mirror(child);
            }

            // Pause has to be reachable with no keyboard at all. Top-right
            // corner, deliberately small.
            var pause = UIFactory.IconButton(safe, "Pause", "pause", null, 40, Tone.Secondary);
            UIFactory.Anchor(pause.transform as RectTransform, new Vector2(1, 1),
                Vector2.zero, new Vector2(40, 40));
            var pauseGo = pause.gameObject;
            // The factory's button component is swapped for an OnScreenButton so pause goes
            // through the gamepad start path like the rest. DestroyImmediate removes it before the
            // new component is added in the same frame.
            Object.DestroyImmediate(pause);
            pauseGo.AddComponent<OnScreenButton>().controlPath = PausePath;

            // Move the HUD's interact prompt onto the touch overlay and make
            // it a tappable interact button.
            var plate = HudView.I != null ? HudView.I.InteractPlate : null;
            if (plate != null)
            {
                // worldPositionStays is false, so the plate keeps its local layout under the new
                // parent.
                plate.SetParent(root, false);
                // The plate was only a prompt; it has to catch raycasts to be tappable.
                plate.GetComponent<Image>().raycastTarget = true;
                plate.gameObject.AddComponent<OnScreenButton>().controlPath = InteractPath;
            }

            ui.StateChanged += OnState;
            // Applied once now, since StateChanged only fires on later changes.
            OnState(ui.State);
        }

        void OnDestroy()
        {
            // Unsubscribed so the UIManager does not call back into a destroyed view.
            if (_ui != null) _ui.StateChanged -= OnState;
        }

        void Update()
        {
            var avatar = PlayerAvatar.Local;
            var fishing = avatar != null ? avatar.GetComponent<FishingController>() : null;
            // Cancel is offered while a cast is under way with the rod equipped.
            bool showReset = fishing != null && fishing.RodEquipped
                && fishing.Phase != CastPhase.Idle && fishing.Phase != CastPhase.Charging;
            // Compared first so SetActive is not called every frame.
            if (_resetCast.activeSelf != showReset) _resetCast.SetActive(showReset);
        }

        void OnState(UIState state)
        {
            if (_root != null) _root.SetActive(state == UIState.Gameplay);
        }

        /// <summary>Anchors, pivot and offset flip about the horizontal
        /// centre, which is a mirror about x=0.5.</summary>
        static void Mirror(RectTransform rt)
        {
            // Example: anchor x 0 becomes 1, pivot x 1 becomes 0, and an x offset of 150 becomes
            // -150, so a control 150 from the right lands 150 from the left.
            rt.anchorMin = new Vector2(1f - rt.anchorMin.x, rt.anchorMin.y);
            rt.anchorMax = new Vector2(1f - rt.anchorMax.x, rt.anchorMax.y);
            rt.pivot = new Vector2(1f - rt.pivot.x, rt.pivot.y);
            rt.anchoredPosition = new Vector2(-rt.anchoredPosition.x, rt.anchoredPosition.y);
        }

        static void BuildStick(RectTransform parent)
        {
            // The zone radius 66 is half its 132 size, which makes it a circle.
            var zone = UIFactory.Surface(parent, "MoveStick", UIFactory.Hex(0x0D1E20u, 0.28f), 66, 3, UIFactory.Hex(0xFBF1DAu, 0.4f));
            UIFactory.Anchor(zone.rectTransform, new Vector2(0, 0), Vector2.zero, new Vector2(132, 132));

            var caption = UIFactory.Caps(zone.transform, "Label", "Move", 10, UIFactory.Hex(0xFBF1DAu, 0.7f),
                TextAlignmentOptions.Center);
            UIFactory.Anchor(caption.rectTransform, new Vector2(0.5f, 1), new Vector2(0, 16), new Vector2(132, 12));
            caption.rectTransform.pivot = new Vector2(0.5f, 1);

            var knob = UIFactory.Image(zone.rectTransform, "Knob", Color.clear, raycast: true);
            UIFactory.Anchor(knob.rectTransform, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(132, 132));
            knob.rectTransform.pivot = new Vector2(0.5f, 0.5f);

            // The thumb sits on a pale dot.
            var dot = UIFactory.Surface(knob.rectTransform, "Dot", UIFactory.Hex(0xFBF1DAu, 0.92f), 29, 3, Theme.Ink);
            UIFactory.Anchor(dot.rectTransform, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(58, 58));
            dot.rectTransform.pivot = new Vector2(0.5f, 0.5f);

            var stick = knob.gameObject.AddComponent<OnScreenStick>();
            stick.controlPath = MovePath;
            // 37 px of travel for the knob inside a 132 zone.
            stick.movementRange = 37f;
            // Relative to a fixed origin: the stick stays where it is drawn
            // instead of opening wherever the thumb lands.
            stick.behaviour = OnScreenStick.Behaviour.RelativePositionWithStaticOrigin;

            // A tap on the stick jumps; TapToJump drives this button.
            var jump = new GameObject("Jump").AddComponent<OnScreenButton>();
            // A child of the knob, so it is added after the stick and shares the knob's presses.
            jump.transform.SetParent(knob.transform, false);
            jump.controlPath = JumpPath;
            knob.gameObject.AddComponent<TapToJump>().jump = jump;
        }

        /// <summary>
        /// The right-hand stick: drag it to look around, tap it for whatever
        /// verb the action button currently shows.
        /// </summary>
        static void BuildLookStick(RectTransform parent)
        {
            var zone = UIFactory.Surface(parent, "LookStick", UIFactory.Hex(0x0D1E20u, 0.28f), 66, 3, UIFactory.Hex(0xFBF1DAu, 0.4f));
            UIFactory.Anchor(zone.rectTransform, new Vector2(1, 0), Vector2.zero, new Vector2(132, 132));
            zone.rectTransform.pivot = new Vector2(1, 0);

            // The verb itself is drawn on the knob by TouchActionButton.
            var caption = UIFactory.Caps(zone.transform, "Label", "Look  ·  tap", 10, UIFactory.Hex(0xFBF1DAu, 0.7f),
                TextAlignmentOptions.Center);
            UIFactory.Anchor(caption.rectTransform, new Vector2(0.5f, 1), new Vector2(0, 16), new Vector2(132, 12));
            caption.rectTransform.pivot = new Vector2(0.5f, 1);

            var knob = UIFactory.Image(zone.rectTransform, "LookKnob", Color.clear, raycast: true);
            UIFactory.Anchor(knob.rectTransform, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(132, 132));
            knob.rectTransform.pivot = new Vector2(0.5f, 0.5f);

            // Radius 33 on a 66 face makes a circle; this face is what TouchActionButton recolours
            // and what the look stick moves.
            var face = UIFactory.Surface(knob.rectTransform, "Dot", Theme.Water, 33, 3, GlassRing);
            UIFactory.Anchor(face.rectTransform, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(66, 66));
            face.rectTransform.pivot = new Vector2(0.5f, 0.5f);

            var content = UIFactory.Rect(face.transform, "Content");
            UIFactory.Stretch(content);
            UIFactory.Column(content, 0, TextAnchor.MiddleCenter);
            var icon = UIFactory.Icon(content, "Icon", "anchor", 24, Theme.Paper);
            var verb = UIFactory.Caps(content, "Verb", "Cast", 9, Theme.Paper, TextAlignmentOptions.Center);

            // The verb components take no events of their own; OnScreenLookStick calls the action
            // when the knob is tapped.
            var action = knob.gameObject.AddComponent<TouchActionButton>();
            var attack = new GameObject("Attack").AddComponent<OnScreenButton>();
            attack.transform.SetParent(knob.transform, false);
            attack.controlPath = AttackPath;
            var interact = new GameObject("Interact").AddComponent<OnScreenButton>();
            interact.transform.SetParent(knob.transform, false);
            interact.controlPath = InteractPath;
            action.attack = attack;
            action.interact = interact;
            action.icon = icon;
            action.label = verb;
            action.face = face;

            var look = knob.gameObject.AddComponent<OnScreenLookStick>();
            look.knob = face.rectTransform;
            look.movementRange = 40f;
            look.action = action;
        }

        /// <summary>
        /// Push-to-talk, built like the other glass buttons; it switches
        /// fill between idle and held.
        /// </summary>
        static void TalkButton(RectTransform parent, float right, float bottom, float size)
        {
            var root = UIFactory.Rect(parent, "Talk");
            // Raised by 4 so the drop shadow, which is shifted 4 down, still ends at the given
            // bottom.
            UIFactory.Anchor(root, new Vector2(1, 0), new Vector2(-right, bottom + 4), new Vector2(size, size));

            // Dropped 4px and offset down by that much, so the front edge
            // stays put and only the underside stands proud.
            var drop = UIFactory.Surface(root, "Drop", GlassDrop, size * 0.5f, 0f);
            UIFactory.Stretch(drop.rectTransform);
            drop.rectTransform.offsetMin = new Vector2(0, -4);
            drop.rectTransform.offsetMax = new Vector2(0, -4);

            var face = UIFactory.Surface(root,
                "Face", Glass, size * 0.5f, 3, GlassRing, raycast: true);
            UIFactory.Stretch(face.rectTransform);

            var content = UIFactory.Rect(face.transform, "Content");
            UIFactory.Stretch(content);
            UIFactory.Column(content, 2, TextAnchor.MiddleCenter);
            UIFactory.Icon(content, "Icon", "mic", Mathf.Round(size * 0.38f), Theme.Paper);

            var fx = root.gameObject.AddComponent<StencilButton>();
            fx.Face = face.rectTransform;
            fx.Fill = face;
            // Relies on Surface creating a child named "Border" whenever a border width is given.
            fx.Border = face.transform.Find("Border").GetComponent<Image>();
            fx.Drop = drop;
            // Must match the 4 px offset of the drop above.
            fx.DropHeight = 4;
            fx.Radius = size * 0.5f;
            fx.BorderColor = GlassRing;
            fx.HoverColor = GlassRing;
            fx.FillColor = Glass;

            var talk = root.gameObject.AddComponent<PushToTalkButton>();
            talk.fx = fx;
            talk.idleFill = Glass;
            // PushToTalkButton switches the fill between these two colours.
            talk.heldFill = Theme.Buoy;
        }

        static GameObject Button(RectTransform parent, string name, string icon, string label,
            string path, float right, float bottom, float size, Color fill)
        {
            var root = UIFactory.Rect(parent, name);
            UIFactory.Anchor(root, new Vector2(1, 0), new Vector2(-right, bottom + 4), new Vector2(size, size));

            // Drop recessed behind the face. The face is the glass; its own
            // border is the frame around that glass.
            var drop = UIFactory.Surface(root, "Drop", GlassDrop, size * 0.5f, 0f);
            UIFactory.Stretch(drop.rectTransform);
            drop.rectTransform.offsetMin = new Vector2(0, -4);
            drop.rectTransform.offsetMax = new Vector2(0, -4);

            var face = UIFactory.Surface(root, "Face", fill, size * 0.5f, 3, GlassRing, raycast: true);
            UIFactory.Stretch(face.rectTransform);

            var content = UIFactory.Rect(face.transform, "Content");
            UIFactory.Stretch(content);
            UIFactory.Column(content, 2, TextAnchor.MiddleCenter);
            UIFactory.Icon(content, "Icon", icon, Mathf.Round(size * 0.38f), Theme.Paper);
            // The caption only fits at 72 and up; every button built here is smaller, so each
            // shows its icon only.
            if (size >= 72) UIFactory.Caps(content, "Label", label, 10, Theme.Paper, TextAlignmentOptions.Center);

            var fx = root.gameObject.AddComponent<StencilButton>();
            fx.Face = face.rectTransform;
            fx.Fill = face;
            fx.Border = face.transform.Find("Border").GetComponent<Image>();
            fx.Drop = drop;
            fx.DropHeight = 4;
            fx.Radius = size * 0.5f;
            fx.BorderColor = GlassRing;
            fx.HoverColor = GlassRing;
            fx.FillColor = fill;

            // Unlike TalkButton, this writes a gamepad path, so the press reaches the same actions
            // a gamepad would.
            root.gameObject.AddComponent<OnScreenButton>().controlPath = path;
            return root.gameObject;
        }
    }
}
