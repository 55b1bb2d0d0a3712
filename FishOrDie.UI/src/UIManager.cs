using System;
using System.Collections.Generic;
using FishOrDie.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    public enum UIState
    {
        Menu,
        Gameplay,
        Pause,
        Shop,
        Roulette,
        Death,
        Settings,
        Console,
        Store
    }

    /// <summary>
    /// Single state machine for all client panels. Invariants:
    /// * Only one panel visible at a time, besides the Gameplay panel which stays up under
    ///   every state except Menu.
    /// * Escape: from Pause -> Gameplay; from any other menu -> back out; from
    ///   Gameplay -> Pause; from Death it is a no-op.
    /// * Cursor is only locked while Gameplay is the active state.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager I { get; private set; }
        public UIState State { get; private set; }
        public Canvas Canvas { get; private set; }
        public bool IsGameplay { get { return State == UIState.Gameplay; } }
        public StoreView Store { get; private set; }
        public event Action<UIState> StateChanged;

        readonly Dictionary<UIState, GameObject> _panels = new Dictionary<UIState, GameObject>();
        Image _focusRing;
        RectTransform _selectHint;

        void Awake()
        {
            I = this;
            Hud.UiOpen = () => I != null && !I.IsGameplay;
            Canvas = UIFactory.CreateCanvas(transform, "Canvas", 0);
            EnsureEventSystem();
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                gameObject.AddComponent<MainMenuView>().Build(this);
                gameObject.AddComponent<SettingsView>().Build(this);
                BuildStore();
                Open(UIState.Menu);
            }
            else
            {
                var hud = gameObject.AddComponent<HudView>();
                hud.Build(this);
                gameObject.AddComponent<NameTagsView>().Build(this);
                gameObject.AddComponent<PauseView>().Build(this);
                gameObject.AddComponent<ConsoleView>().Build(this);
                var death = gameObject.AddComponent<DeathView>();
                death.Build(this);
                hud.BindDeath(death);
                var shop = gameObject.AddComponent<ShopView>();
                shop.Build(this);
                var roulette = gameObject.AddComponent<RouletteView>();
                roulette.Build(this);
                hud.BindHut(shop, roulette);
                BuildStore();
                if (TouchInput.Active) gameObject.AddComponent<TouchControlsView>().Build(this);
                Open(UIState.Gameplay);
            }
            BuildGamepadCues();
        }

        void BuildStore()
        {
            Store = gameObject.AddComponent<StoreView>();
            Store.Build(this);
        }

        void OnDestroy()
        {
            if (I == this)
            {
                I = null;
                Hud.UiOpen = () => false;
            }
        }

        // Defensive backstop: a scene without an EventSystem would leave the panels' Buttons
        // unclickable and gamepad navigation dead. Adopt a UI action asset if one exists;
        // otherwise the module's defaults still serve mouse and touch.
        public static void EnsureEventSystem()
        {
            // Returns early when any EventSystem exists, even one with no UI action asset, so an
            // existing one is never touched.
            if (EventSystem.current != null || FindAnyObjectByType<EventSystem>() != null) return;
            var module = new GameObject("EventSystem",
                typeof(EventSystem),
                typeof(InputSystemUIInputModule)).GetComponent<InputSystemUIInputModule>();
            var actions = UnityEngine.InputSystem.InputSystem.actions;
            // Without a "UI" map the new module keeps its default actions, which still serve mouse
            // and touch.
            if (actions == null || actions.FindActionMap("UI", false) == null) return;
            module.actionsAsset = actions;
            actions.FindActionMap("UI", false).Enable();
        }

        public void Register(UIState state, GameObject panel)
        {
            _panels[state] = panel;
            panel.SetActive(false);
        }

        public void Open(UIState state)
        {
            State = state;
            foreach (var kv in _panels)
            {
                // Gameplay stays active under every state except Menu, so the overlay remains
                // visible beneath Pause, Shop, Death and the rest; every other panel is on only
                // when it matches the state.
                bool on = kv.Key == state || (kv.Key == UIState.Gameplay && state != UIState.Menu);
                kv.Value.SetActive(on);
            }
            // Cursor and gameplay input are applied before StateChanged fires, so listeners
            // already see the lock that matches the new state.
            ApplyCursor();
            if (StateChanged != null) StateChanged(state);
        }

        void KeepGamepadFocus()
        {
            if (IsGameplay || TouchInput.Active || Gamepad.current == null) return;
            EventSystem events = EventSystem.current;
            GameObject panel;
            if (events == null || !_panels.TryGetValue(State, out panel) || panel == null) return;

            GameObject selected = events.currentSelectedGameObject;
            // Selection counts as stale when it is empty, hidden, or belongs to a panel other than
            // the open one, e.g. a button left selected on a panel that just closed.
            bool stale = selected == null || !selected.activeInHierarchy || !selected.transform.IsChildOf(panel.transform);
            if (!stale) return;

            // Prefer buttons over any other interactable control.
            Selectable target = null;
            var candidates = panel.GetComponentsInChildren<Selectable>();
            for (int i = 0; i < candidates.Length; i++)
            {
                Selectable candidate = candidates[i];
                if (!candidate.IsInteractable()) continue;
                if (candidate is Button)
                {
                    target = candidate;
                    break;
                }
                // The first interactable non-button is kept as a fallback while the scan continues
                // looking for a Button.
                if (target == null) target = candidate;
            }
            // When the panel has no interactable control, the current selection is left as it is.
            if (target != null) events.SetSelectedGameObject(target.gameObject);
        }

        // Gamepad carries a focus ring (drawn as the buoy loop) and an "A Select" hint,
        // both hidden unless a gamepad is present outside gameplay.
        void BuildGamepadCues()
        {
            _focusRing = UIFactory.Image(Canvas.transform, "FocusRing", Theme.BuoyD);
            _focusRing.sprite = Shapes.Ring(12f, 3f);
            _focusRing.type = Image.Type.Sliced;
            UIFactory.Anchor(_focusRing.rectTransform, new Vector2(.5f, .5f), Vector2.zero, Vector2.zero);
            _focusRing.gameObject.SetActive(false);

            Image plate = UIFactory.HudPlate(Canvas.transform, "SelectHint");
            _selectHint = plate.rectTransform;
            // Bottom-right corner, 24 units in from the right and 21 up, 34 tall; the width comes
            // from Hug.
            UIFactory.Anchor(_selectHint, new Vector2(1, 0), new Vector2(-24, 21), new Vector2(0, 34));
            UIFactory.Row(_selectHint, 8, TextAnchor.MiddleCenter,
                new RectOffset(6, 12, 0, 0));
            UIFactory.Hug(_selectHint);
            var chip = UIFactory.Surface(_selectHint, "AButton", Theme.InkD, 11f);
            UIFactory.Size(chip, 22, 22);
            UIFactory.Stretch(UIFactory.Text(chip.transform, "A", "A", 14, Theme.PaperD,
                TMPro.TextAlignmentOptions.Center).rectTransform);
            UIFactory.Size(UIFactory.Text(_selectHint, "Label", "Select", 14, Theme.InkD,
                TMPro.TextAlignmentOptions.Left), -1, 22);
            _selectHint.gameObject.SetActive(false);
        }

        void LateUpdate()
        {
            if (_focusRing == null) return;
            // Mirrors the early-return test in KeepGamepadFocus, so the cues show only while that
            // method manages focus.
            bool gamepad = !IsGameplay && !TouchInput.Active && Gamepad.current != null;
            _selectHint.gameObject.SetActive(gamepad);
            GameObject target = gamepad && EventSystem.current != null
                ? EventSystem.current.currentSelectedGameObject : null;
            bool ring = target != null && target.activeInHierarchy
                && target.transform is RectTransform;
            _focusRing.gameObject.SetActive(ring);
            if (!ring) return;

            // World corners project straight into Canvas-child space, whatever the Canvas
            // parent's transform happens to be, so the ring lands exactly on the control.
            var corners = new Vector3[4];
            ((RectTransform)target.transform).GetWorldCorners(corners);
            var parent = (RectTransform)Canvas.transform;
            var min = (Vector2)parent.InverseTransformPoint(corners[0]);
            var max = (Vector2)parent.InverseTransformPoint(corners[2]);
            var ringRect = _focusRing.rectTransform;
            ringRect.anchoredPosition = (min + max) * .5f;
            // Eight extra units on each axis leave a 4-unit margin on every side, e.g. a 200x40
            // button gets a 208x48 ring.
            ringRect.sizeDelta = (max - min) + new Vector2(8f, 8f);
        }

        // Returns to the scene's base state: Menu in the main menu, Gameplay elsewhere.
        public void Close()
        {
            Open(SceneManager.GetActiveScene().name == "MainMenu"
                ? UIState.Menu : UIState.Gameplay);
        }

        /// <summary>The Escape / B-button back-out: an open Store closes itself first;
        /// anything else returns to the scene's base state.</summary>
        void Back()
        {
            // The Store closes through its own Close rather than Open, so any closing work it does
            // still runs.
            if (State == UIState.Store && Store != null) { Store.Close(); return; }
            Close();
        }

        void ApplyCursor()
        {
            bool play = IsGameplay;
            Cursor.lockState = play ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !play;

            var local = PlayerAvatar.Local;
            // Gameplay input follows the cursor lock, so menus receive input the player avatar
            // does not also act on.
            if (local != null && local.Input != null) local.Input.SetGameplayEnabled(play);
        }

        void Update()
        {
            KeepGamepadFocus();
            // Secondary back-out on the gamepad's east button.
            var pad = Gamepad.current;
            if (pad != null && !TouchInput.Active && pad.buttonEast.wasPressedThisFrame
                && State != UIState.Menu && State != UIState.Gameplay && State != UIState.Death)
            {
                Back();
                // Returning skips the pause check below, so a single frame never runs two
                // back-outs.
                return;
            }

            // The Menu state ignores the pause button and needs no player checks.
            if (State == UIState.Menu) return;
            var player = PlayerAvatar.Local;
            if (player == null || player.Input == null) return;

            // Defensive: gameplay input can be left disabled (cross-scene handoff, an OS focus bounce).
            if (IsGameplay && !player.Input.GameplayEnabled) player.Input.SetGameplayEnabled(true);

            // A free cursor still counts as Gameplay state. Relock on a left click, which is the
            // user gesture a browser requires before pointer lock may be requested.
            if (IsGameplay && Cursor.lockState != CursorLockMode.Locked
                && Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
            {
                // Marks this frame so the relocking click is not also taken as gameplay input.
                Hud.SuppressInputFrame = Time.frameCount;
                ApplyCursor();
            }

            if (player.Input.PausePressed)
            {
                if (State == UIState.Gameplay) Open(UIState.Pause);
                else if (State == UIState.Pause) Open(UIState.Gameplay);
                else if (State != UIState.Death) Back(); // Escape/Start closes the open menu
            }
            // Backquote opens the dev console; ConsoleView strips the ` it leaves in the field.
            else if (IsGameplay && Keyboard.current != null && Keyboard.current.backquoteKey.wasPressedThisFrame)
                Open(UIState.Console);
        }
    }
}
