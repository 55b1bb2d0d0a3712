/*
 * Builds the spectator overlay in code and refreshes it every frame by polling SpectatorDirector's
 * singleton. A transparent full-screen SwipeSurface turns horizontal swipes into Step calls and
 * taps into camera cycles. Prev/next buttons, a name plate and a centered status plate sit above
 * that surface. Update writes text or toggles objects only when a value differs, and every
 * director call is null-conditional, so a missing director leaves the overlay idle. StencilButton,
 * also defined here, eases a button face down on press and recolours its border from hover, focus
 * and selection events.
 */
using FishOrDie.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    public class SpectatorView : MonoBehaviour
    {
        private TMPro.TMP_Text _who, _where, _status;
        private Image _statusPanel;
        private GameObject _prev, _next;
        private GameObject _whoPlate;
        /// <summary>
        /// The last status text written, so Update reassigns the label only when the director's
        /// status changes.
        /// </summary>
        private string _lastStatus;

        void Awake()
        {
            // Pointer handlers such as SwipeSurface's receive no events unless an EventSystem
            // exists.
            UIManager.EnsureEventSystem();

            var canvas = UIFactory.CreateCanvas(transform, "SpectatorCanvas", 0);
            var c = canvas.transform;

            // The whole surface is the gesture target, and it's invisible.
            var shade = UIFactory.Image(c, "Swipe", new Color(0, 0, 0, 0), raycast: true);
            UIFactory.Stretch(shade.rectTransform, 0);
            var swipes = shade.gameObject.AddComponent<SwipeSurface>();
            // SwipeSurface reports +1 for a leftward swipe and -1 for a rightward one.
            swipes.OnSwipe = dir => SpectatorDirector.I?.Step(dir);
            swipes.OnTap = () => SpectatorDirector.I?.CycleCamera();

            var root = UIFactory.SafeArea(c, "SafeArea");

            var plate = UIFactory.HudPlate(root, "WhoPlate");
            UIFactory.Anchor(plate.rectTransform, new Vector2(0, 1), Vector2.zero, new Vector2(10, 10));
            UIFactory.Column(plate.rectTransform, 3, TextAnchor.UpperLeft, new RectOffset(14, 14, 9, 9));
            UIFactory.Hug(plate.rectTransform, width: true, height: true);
            _who = UIFactory.Display(plate.transform, "Who", "", 22, Theme.InkD, TextAlignmentOptions.Left);
            _where = UIFactory.Text(plate.transform, "Where", "", 13, Theme.Ink2D, TextAlignmentOptions.Left, false);
            _whoPlate = plate.gameObject;
            // Hidden until Update finds a target name to show.
            _whoPlate.SetActive(false);

            var prev = UIFactory.IconButton(root, "Prev", "chevron-left", () => SpectatorDirector.I?.Step(-1), 48, Tone.Secondary);
            UIFactory.Anchor(prev.GetComponent<RectTransform>(), new Vector2(0, 0), new Vector2(0, 4), new Vector2(48, 48));
            var next = UIFactory.IconButton(root, "Next", "chevron-right", () => SpectatorDirector.I?.Step(1), 48, Tone.Secondary);
            // Placed 58 px from the left edge, which is the 48 px Prev button plus a 10 px gap.
            UIFactory.Anchor(next.GetComponent<RectTransform>(), new Vector2(0, 0), new Vector2(58, 4), new Vector2(48, 48));
            _prev = prev.gameObject;
            _next = next.gameObject;

            var hint = UIFactory.Text(root, "Hint", "Swipe for another angler · tap to switch view", 12,
                UIFactory.Hex(0xFBF1DAu, 0.7f), TextAlignmentOptions.Center, false);
            UIFactory.Anchor(hint.rectTransform, new Vector2(.5f, 0), new Vector2(0, 8), new Vector2(400, 16));

            // A clip build offers the full-game store overlay in the bottom-right corner; other
            // builds put a Menu button there that exits through the director.
            if (AppClip.IsClip)
                UIFactory.Anchor(UIFactory.Button(root, "GetGame", "Get the full game", AppClip.ShowStoreOverlay,
                    new Vector2(210, 54), Tone.Primary, icon: "arrow-down-to-line").GetComponent<RectTransform>(),
                    new Vector2(1, 0), new Vector2(0, 4), new Vector2(210, 54));
            else
                UIFactory.Anchor(UIFactory.Button(root, "Menu", "Menu",
                    () => SpectatorDirector.I?.Exit(), new Vector2(110, 44), Tone.Secondary, icon: "chevron-left").GetComponent<RectTransform>(),
                    new Vector2(1, 0), new Vector2(0, 4), new Vector2(110, 44));

            // The plate is parented to the canvas rather than the safe-area root and is centered
            // on screen.
            _statusPanel = UIFactory.HudPlate(c, "Status");
            _statusPanel.raycastTarget = false;                  // over the game scene, must not eat taps
            var sr = _statusPanel.rectTransform;
            UIFactory.Anchor(sr, new Vector2(.5f, .5f), Vector2.zero, new Vector2(10, 40));
            sr.pivot = new Vector2(.5f, .5f);
            UIFactory.Row(sr, 0, TextAnchor.MiddleCenter, new RectOffset(18, 18, 10, 10));
            UIFactory.Hug(sr, width: true, height: true);

            // Shows this placeholder until Update first copies the director's status into it.
            _status = UIFactory.Text(_statusPanel.transform, "StatusText", "Connecting…", 15, Theme.Paper,
                TextAlignmentOptions.Center, false);
        }

        void Update()
        {
            var d = SpectatorDirector.I;
            if (d == null) return;

            // Name and location show while following a target or in demo; any other state clears
            // them.
            bool watching = d.State == SpectatorState.Following;
            bool demo = d.State == SpectatorState.Demo;
            string who = demo || watching ? d.TargetName : "";
            if (_who.text != who) _who.text = who;
            // The plate is visible exactly when a name is shown.
            if (_whoPlate.activeSelf != who.Length > 0) _whoPlate.SetActive(who.Length > 0);

            string where = "";
            if (demo || watching)
            {
                where = d.IslandName;
                // For example, a followed angler at sea off "Kelp Reef" with 3 online reads "At
                // sea, off Kelp Reef · 3 anglers online". In demo with no island and not at sea,
                // it reads "Demo · ".
                if (d.TargetAtSea)
                    where = string.IsNullOrEmpty(where) ? "At sea" : "At sea, off " + where;
                if (demo)
                    where = "Demo · " + where;
                else
                    where = where + " · " + d.OnlineCount + (d.OnlineCount == 1 ? " angler online" : " anglers online");
            }
            if (_where.text != where) _where.text = where;

            // Status stays hidden only while following a target; every other state, including demo,
            // shows it.
            bool showStatus = d.State != SpectatorState.Following;
            if (_statusPanel.gameObject.activeSelf != showStatus)
                _statusPanel.gameObject.SetActive(showStatus);

            // _lastStatus is updated only while the plate shows, so a status change made while
            // hidden is still picked up when the plate reappears.
            if (showStatus && _lastStatus != d.Status)
            {
                _lastStatus = d.Status;
                _status.text = d.Status;
            }

            // Nothing to step to until a second boat is at sea with you.
            bool showSteps = !demo && d.OnlineCount > 1;
            // Both buttons are toggled together, keyed off Prev's state.
            if (_prev.activeSelf != showSteps) { _prev.SetActive(showSteps); _next.SetActive(showSteps); }
        }
    }

    /// <summary>
    /// A clearly horizontal swipe steps to the next or previous target; a short touch that barely
    /// moves is a tap.
    /// </summary>
    public class SwipeSurface : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler,
                                               UnityEngine.EventSystems.IPointerUpHandler
    {
        /// <summary>A finger's sideways travel, in inches.</summary>
        public const float SwipeInches = 0.35f;
        /// <summary>
        /// Longest press, in unscaled seconds, that still counts as a tap.
        /// </summary>
        public const float TapS = 0.3f;
        public System.Action<int> OnSwipe;             // +1 next, -1 previous
        public System.Action OnTap;

        /// <summary>
        /// Screen.dpi is 0 when the device does not report it, so 160 is assumed. That gives 0.35 ×
        /// 160 = 56 px; at 460 dpi the threshold is 161 px.
        /// </summary>
        private static float SwipePx => SwipeInches * (Screen.dpi > 0 ? Screen.dpi : 160f);

        private Vector2 _down;
        /// <summary>
        /// Unscaled time keeps tap timing independent of Time.timeScale, including while the game
        /// is paused.
        /// </summary>
        private float _downAt;

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData e)
        {
            _down = e.position;
            _downAt = Time.unscaledTime;
        }

        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData e)
        {
            var d = e.position - _down;
            float px = SwipePx;

            // Clearly more horizontal than vertical, and long enough to mean it.
            if (Mathf.Abs(d.x) > px && Mathf.Abs(d.x) > Mathf.Abs(d.y))
            {
                // Dragging left means next. For example, a delta of (-80, 20) at 160 dpi passes
                // both tests (80 > 56 and 80 > 20) and sends +1.
                OnSwipe?.Invoke(d.x < 0 ? 1 : -1);
                return;
            }

            // A tap must last under 0.3 s and move less than a quarter of the swipe threshold, 14
            // px at 160 dpi. Longer or wider releases that are not swipes are ignored.
            if (Time.unscaledTime - _downAt < TapS && d.magnitude < px * 0.25f)
                OnTap?.Invoke();
        }
    }

    /// <summary>
    /// A button whose face drops when pressed, with a fill that darkens and a border that
    /// shows hover, focus and selection.
    /// </summary>
    public class StencilButton : MonoBehaviour,
        UnityEngine.EventSystems.IPointerDownHandler,
        UnityEngine.EventSystems.IPointerUpHandler,
        UnityEngine.EventSystems.IPointerEnterHandler,
        UnityEngine.EventSystems.IPointerExitHandler,
        UnityEngine.EventSystems.ISelectHandler,
        UnityEngine.EventSystems.IDeselectHandler
    { 
        /// <summary>
        /// The face rect that is shifted down while pressed.
        /// </summary>
        public RectTransform Face;
        public UnityEngine.UI.Image Fill;
        public UnityEngine.UI.Image Border;

        public UnityEngine.UI.Image Drop;

        /// <summary>
        /// At full press the face travels DropHeight − 1 px, so 3 gives a 2 px drop.
        /// </summary>
        public float DropHeight = 3;
        /// <summary>
        /// Corner radius passed to the ring sprite that draws the border.
        /// </summary>
        public float Radius = 12;
        public UnityEngine.Color BorderColor = Theme.Ink;
        public UnityEngine.Color HoverColor = Theme.Water;
        /// <summary>
        /// When set, the face never moves on press.
        /// </summary>
        public bool Flat;

        private UnityEngine.Color _fill;
        /// <summary>
        /// Setting the colour reapplies it at once, keeping the darkening if the button is
        /// currently held.
        /// </summary>
        public UnityEngine.Color FillColor
        {
            get => _fill;
            set { _fill = value; ApplyFill(); }
        }

        private bool _down, _hover, _selected, _focus;

        public bool Selected
        {
            get => _selected;
            set { _selected = value; ApplyBorder(); }
        }

        /// <summary>
        /// _t runs from 0 to 1 as the press eases from _from to _to; _t at 1 means no animation is
        /// running.
        /// </summary>
        private float _t, _from, _to;
        private UnityEngine.UI.Selectable _selectable;
        private UnityEngine.CanvasGroup _group;

        private const float DisabledAlpha = 0.4f;

        void Awake()
        {
            // With no Selectable, the button counts as always interactable.
            _selectable = GetComponent<UnityEngine.UI.Selectable>();
            _group = GetComponent<UnityEngine.CanvasGroup>();
            // A CanvasGroup is added if missing, because Update fades the whole button through its
            // alpha when disabled.
            if (_group == null) _group = gameObject.AddComponent<UnityEngine.CanvasGroup>();
            // The Fill image's starting colour becomes the base colour that pressing darkens.
            if (Fill != null) _fill = Fill.color;
        }

        void OnEnable()
        {
            // Clears pointer state that a release or exit missed while disabled, and snaps the
            // face to rest; Selected is kept.
            _down = false;
            _hover = false;
            _focus = false;
            Snap(0);
            ApplyFill();
            ApplyBorder();
        }

        private bool Interactable => _selectable == null || _selectable.IsInteractable();

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData _)
        {
            // A disabled button ignores presses, but OnPointerUp still releases, so a press can
            // never stick.
            if (!Interactable) return;
            _down = true;
            Go(1);
            ApplyFill();
        }

        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData _)
        {
            _down = false;
            Go(0);
            ApplyFill();
        }

        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData _)
        {
            _hover = true;
            ApplyBorder();
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData _)
        {
            _hover = false;
            if (_down) { _down = false; Go(0); ApplyFill(); }   // drag out cancels the press
            ApplyBorder();
        }

        public void OnSelect(UnityEngine.EventSystems.BaseEventData _)
        {
            // Focus only shows while a gamepad is driving, not under touch.
            _focus = !FishOrDie.Gameplay.TouchInput.Active && UnityEngine.InputSystem.Gamepad.current != null;
            ApplyBorder();
        }

        public void OnDeselect(UnityEngine.EventSystems.BaseEventData _)
        {
            _focus = false;
            ApplyBorder();
        }

        /// <summary>
        /// Starts from the current eased position, so reversing mid-animation continues smoothly
        /// instead of jumping.
        /// </summary>
        private void Go(float to) { _from = Current; _to = to; _t = 0; }

        private void Snap(float v)
        {
            _from = _to = v; _t = 1;
            SetPress(v);
        }

        /// <summary>
        /// The eased progress is used with unclamped lerp, so any overshoot from Theme.EaseOut
        /// carries through to the face offset.
        /// </summary>
        private float Current => Mathf.LerpUnclamped(_from, _to, Theme.EaseOut(_t));

        private void Update()
        {
            // Checked every frame because the Selectable's interactable state can change without
            // notifying this component.
            float a = Interactable ? 1f : DisabledAlpha;
            if (_group != null && !Mathf.Approximately(_group.alpha, a))
                _group.alpha = a;

            if (_t >= 1) return;
            // The press animation lasts Theme.DurFast seconds of unscaled time.
            _t = Mathf.Min(1, _t + Time.unscaledDeltaTime / Theme.DurFast);
            SetPress(Current);
        }

        private void SetPress(float k)
        {
            if (Face == null || Flat) return;
            // Moving both offsets by the same amount translates the face without resizing it; with
            // DropHeight 3, k = 0.5 shifts it 1 px.
            float drop = (DropHeight - 1f) * k;
            Face.offsetMin = new Vector2(0, -drop);
            Face.offsetMax = new Vector2(0, -drop);
        }

        private void ApplyFill()
        {
            if (Fill == null) return;
            var c = _fill;
            // Pressing darkens RGB by 6% and leaves alpha unchanged.
            if (_down) { c.r *= 0.94f; c.g *= 0.94f; c.b *= 0.94f; }
            Fill.color = c;
        }

        private void ApplyBorder()
        {
            if (Border == null) return;

            // Selection draws a thicker 3 px ring in Water and overrides both hover and focus.
            if (_selected)
            {
                Border.sprite = Shapes.Ring(Radius, 3f);
                Border.color = Theme.Water;
            }
            else
            {
                Border.sprite = Shapes.Ring(Radius, 2f);
                // Hover shows only off mobile platforms, and neither hover nor focus shows on a
                // disabled button.
                Border.color = (_focus || (_hover && !UnityEngine.Application.isMobilePlatform)) && Interactable
                    ? HoverColor : BorderColor;
            }
        }
    }
}
