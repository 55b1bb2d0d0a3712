using System.Collections;
using FishOrDie.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.OnScreen;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// One thumb, many verbs. Sits on the look stick and re-labels itself
    /// whenever the local avatar's state makes a different verb the sensible
    /// one: use when there is something to interact with, fire when armed,
    /// reel while a cast is out, cast otherwise.
    /// </summary>
    public class TouchActionButton : MonoBehaviour
    {
        /// <summary>
        /// Shared by every press and release; OnScreenButton only needs some event to pass through,
        /// so one instance serves all of them.
        /// </summary>
        static readonly PointerEventData Synthetic = new PointerEventData(null);

        public enum Verb { Cast, Reel, Fire, Use }

        public OnScreenButton attack;
        public OnScreenButton interact;
        public UnityEngine.UI.Image icon;
        public TMP_Text label;
        public Image face;

        public Verb Current { get; private set; }
        public bool Held => _pressed != null;

        OnScreenButton _pressed;

        /// <summary>A press that is released on the next frame.</summary>
        public void Tap()
        {
            // Ignored while held, so a tap never stacks on a press the look stick is still
            // holding.
            if (Held) return;
            StartCoroutine(TapRoutine());
        }

        IEnumerator TapRoutine()
        {
            Press();
            // One frame down, so the gamepad button reads as pressed for at least one update
            // before it comes up.
            yield return null;
            Release();
        }

        public void Press()
        {
            if (Held) return;
            // The target is fixed at press time and kept in _pressed, so a verb change mid-hold
            // still releases the same button that went down.
            _pressed = Current == Verb.Use ? interact : attack;
            _pressed.OnPointerDown(Synthetic);
            // Paper while held; Apply restores the verb's tint on release.
            if (face != null) face.color = Theme.Paper;
        }

        public void Release()
        {
            if (!Held) return;
            _pressed.OnPointerUp(Synthetic);
            _pressed = null;
            // Re-applied here because Update skips Apply while held, so a verb that changed during
            // the hold only shows after release.
            Apply();
        }

        void Update()
        {
            var verb = Decide();
            if (verb == Current) return;
            Current = verb;
            // While held the face keeps its pressed colour; the new verb is drawn on release.
            if (!Held) Apply();
        }

        /// <summary>What this thumb is for right now. Interact first: while
        /// there is something to interact with, pressing it has to win over
        /// attacking.</summary>
        static Verb Decide()
        {
            var probe = InteractionProbe.Local;
            if (probe != null && probe.HasTarget) return Verb.Use;

            var avatar = PlayerAvatar.Local;
            var weapon = avatar != null ? avatar.GetComponent<WeaponController>() : null;
            // Fire needs a weapon in hand: neither the rod nor the wheel.
            if (weapon != null && !weapon.HoldingRod && !weapon.AtWheel) return Verb.Fire;

            var fishing = avatar != null ? avatar.GetComponent<FishingController>() : null;
            // Reel covers every phase in which line is out; any other phase, or no avatar, falls
            // through to Cast.
            if (fishing != null && (fishing.Phase == CastPhase.Flying
                || fishing.Phase == CastPhase.Soaking || fishing.Phase == CastPhase.Fighting))
                return Verb.Reel;

            return Verb.Cast;
        }

        void Apply()
        {
            string glyph, text;
            Color tint;
            switch (Current)
            {
                case Verb.Use:
                    glyph = "hammer"; text = "Use"; tint = Theme.Rope;
                    break;
                case Verb.Reel:
                    glyph = "rotate-ccw"; text = "Reel"; tint = Theme.Buoy;
                    break;
                case Verb.Fire:
                    glyph = "zap"; text = "Fire"; tint = Theme.Buoy;
                    break;
                default:
                    glyph = "anchor"; text = "Cast"; tint = Theme.Water;
                    break;
            }
            if (icon != null) icon.sprite = Shapes.Icon(glyph);
            if (label != null) label.text = text;
            if (face != null) face.color = tint;
        }
    }
}
