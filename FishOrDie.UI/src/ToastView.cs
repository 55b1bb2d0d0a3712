using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FishOrDie.UI
{
    /// <summary>
    /// A short message card that fades in, holds for a while and fades out again.
    /// </summary>
    public class ToastView : MonoBehaviour
    {
        public TMP_Text Text;
        public Image Bar;
        public Image Icon;
        public CanvasGroup Group;
        public RectTransform Body;

        float _until;
        float _born;
        bool _showing;

        public void Show(string text, Color accent, string icon, float seconds = 3.6f)
        {
            // An empty message hides any toast currently showing instead of showing a blank card.
            if (string.IsNullOrEmpty(text))
            {
                Hide();
                return;
            }

            Text.text = text;
            Bar.color = accent;
            Icon.color = accent;
            var sprite = Shapes.Icon(icon);
            if (sprite != null)
            {
                Icon.sprite = sprite;
            }

            // Seconds count from the end of the fade-in start; the fade-out runs 0.2 s beyond this
            // time.
            _until = Time.unscaledTime + seconds;
            _born = Time.unscaledTime;
            _showing = true;
            gameObject.SetActive(true);
            // Rebuilt at once so the card is sized to the new text in the same frame it appears.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
        }

        public void Hide()
        {
            _showing = false;
            gameObject.SetActive(false);
        }

        void Update()
        {
            if (!_showing)
            {
                return;
            }

            var now = Time.unscaledTime;
            // Hidden only after the 0.2 s fade-out has finished.
            if (now > _until + Theme.DurBase)
            {
                Hide();
                return;
            }

            // Sits in for 200 ms, holds, out for another 200. Unscaled, since the game
            // can be paused while the message still has to be read.
            var into = Theme.EaseOut((now - _born) / Theme.DurBase);
            // Past the deadline alpha drops linearly: 0.1 s past gives 0.5.
            var out_ = now > _until ? 1f - (now - _until) / Theme.DurBase : 1f;
            Group.alpha = Mathf.Clamp01(Mathf.Min(into, out_));
            if (Body != null)
            {
                // Slides up 8 points as it fades in, ending at rest.
                Body.anchoredPosition = new Vector2(0f, 8f * (1f - into));
            }
        }
    }
}
