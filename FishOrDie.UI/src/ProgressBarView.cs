using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// Bars grow — they never pop to a value. Set() tweens; SetImmediate()
    /// lands. The fill is anchor-scaled inside the track, and the tween
    /// has a minimum speed so small changes still finish.
    /// </summary>
    public class ProgressBarView : MonoBehaviour
    {
        public TMP_Text Label;          // left: the stat's name
        public TMP_Text Value;          // right: "32 / 50"
        public RectTransform Track;     // the groove; its rect is the bar's travel
        public RectTransform FillRect;  // anchor-scaled
        public Image Fill;              // tinted; owned by the view
        public bool Vertical;           // bottom-start fill

        float _shown, _target;

        public void Set(float t01, string valueLabel = null)
        {
            // Only the target changes here; Update tweens the shown value towards it.
            _target = Mathf.Clamp01(t01);
            // The label updates at once and only when it differs, to avoid rebuilding the text
            // mesh every call.
            if (valueLabel != null && Value != null && Value.text != valueLabel)
                Value.text = valueLabel;
        }

        public void SetImmediate(float t01)
        {
            _target = _shown = Mathf.Clamp01(t01);
            Apply();
        }

        public void SetColor(Color c)
        {
            if (Fill != null) Fill.color = c;
        }

        void OnEnable()
        {
            // Without this a bar reopened after a change would animate from its old value.
            _shown = _target;   // reopen lands, doesn't replay
            Apply();
        }

        void Update()
        {
            if (Mathf.Approximately(_shown, _target)) return;
            _shown = Mathf.MoveTowards(_shown, _target,
                Mathf.Max(Mathf.Abs(_target - _shown), 0.02f) * Time.unscaledDeltaTime / 0.36f * 3f);
            Apply();
        }

        void Apply()
        {
            if (FillRect == null) return;
            // An empty bar hides its fill; a non-empty one is at least as long as it is thick.
            if (Fill != null) Fill.enabled = _shown > 0.001f;
            // Without a track the rect is 1x1, so the minimum-length ratio comes out as 1 and any
            // non-empty bar fills fully.
            var track = Track != null ? Track.rect : new Rect(0, 0, 1, 1);
            if (Vertical)
            {
                // The ratio of thickness to length, both less a 4 px inset: a 20x204 track gives
                // 16/200 = 0.08, so a tiny value still draws a square end.
                float th = track.height > 0 ? Mathf.Min(1f, (track.width - 4f) / (track.height - 4f)) : 0f;
                FillRect.anchorMax = new Vector2(1, Mathf.Max(_shown, _shown > 0.001f ? th : 0f));
            }
            else
            {
                float tw = track.width > 0 ? Mathf.Min(1f, (track.height - 4f) / (track.width - 4f)) : 0f;
                FillRect.anchorMax = new Vector2(Mathf.Max(_shown, _shown > 0.001f ? tw : 0f), 1);
            }
        }
    }
}
