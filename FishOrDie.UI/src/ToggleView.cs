using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// The switch: a sunk track, a water fill when on, and a round knob that slides with a slight settle
    /// instead of snapping. It is still a Toggle, so focus, keyboard and navigation come with it.
    /// </summary>
    public class ToggleView : MonoBehaviour
    {
        public Toggle Toggle;
        public Image Fill;
        public RectTransform Knob;
        public float KnobOff;
        public float KnobOn;
        public Image Check;
        /// <summary>
        /// Fill colour when off; on always uses water.
        /// </summary>
        public Color OffColor = Theme.SurfaceSunk;

        float _from;
        float _to;
        /// <summary>
        /// 1 means no animation is running; Update does nothing until Show resets it.
        /// </summary>
        float _t = 1f;

        public void Init(bool on)
        {
            Toggle.SetIsOnWithoutNotify(on);
            // Added once per Init; a second Init would add a second listener.
            Toggle.onValueChanged.AddListener(Show);
            Show(on);
            // The initial state should not animate, so the slide that Show started is cancelled
            // and the knob is put straight at its end.
            _t = 1f;
            if (Knob != null)
            {
                Knob.anchoredPosition = new Vector2(_to, 0f);
            }
        }

        void Show(bool on)
        {
            if (Fill != null)
            {
                Fill.color = on ? Theme.Water : OffColor;
            }

            if (Check != null)
            {
                Check.enabled = on;
            }

            if (Knob != null)
            {
                // Starts from where the knob is now, so flipping mid-slide continues smoothly
                // instead of jumping.
                _from = Knob.anchoredPosition.x;
                _to = on ? KnobOn : KnobOff;
                _t = 0f;
            }
        }

        void Update()
        {
            if (Knob == null || _t >= 1f)
            {
                return;
            }

            // A 0.2 s slide, on unscaled time so it animates while paused.
            _t = Mathf.Min(1f, _t + Time.unscaledDeltaTime / Theme.DurBase);
            // Unclamped, so EaseSnap's overshoot carries the knob past its end before it settles.
            Knob.anchoredPosition = new Vector2(Mathf.LerpUnclamped(_from, _to, Theme.EaseSnap(_t)), 0f);
        }
    }
}
