/*
 * Shows a text overlay of frame timing and display settings, toggled with F7 or the static Toggle.
 * Ensure gives a single instance, and SetVisible stores the choice in PlayerPrefs and builds the
 * canvas on first show. While visible, Update writes each unscaled frame time into a 240-slot ring
 * buffer and smooths CPU and GPU times from FrameTimingManager. Every quarter second Repaint turns
 * the buffer into mean FPS and a 1% low, then rebuilds the rich-text label.
 */
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

namespace FishOrDie.Gameplay
{
    /// <summary>F7 debug overlay: FPS, frame time, 1 % low, GPU/CPU ms, screen/API/vsync, server line.</summary>
    public class PerfOverlay : MonoBehaviour
    {
        public static PerfOverlay I { get; private set; }
        public static bool Shown => I != null && I._visible;

        /// <summary>
        /// Reuses the current instance, otherwise the PerfOverlay already on the GameSession
        /// object, otherwise adds one to that object or to a new one, so repeated calls never stack
        /// a second component.
        /// </summary>
        public static PerfOverlay Ensure()
        {
            if (I != null) return I;
            var host = GameSession.I != null ? GameSession.I.gameObject : new GameObject("PerfOverlay");
            var p = host.GetComponent<PerfOverlay>();
            return p != null ? p : host.AddComponent<PerfOverlay>();
        }

        private const int Window = 240;
        private const float RepaintS = 0.25f;
        private const string Pref = "fod.overlay";
        /// <summary>
        /// Ring buffer of unscaled frame times in seconds; _next is the slot to write next and
        /// _count stops growing at Window, so the first _count slots are always the filled ones.
        /// </summary>
        private readonly float[] _samples = new float[Window];
        /// <summary>
        /// Scratch copy that Repaint sorts, leaving the ring order in _samples untouched.
        /// </summary>
        private readonly float[] _sorted = new float[Window];
        private int _count, _next;
        private float _repaint;
        private readonly FrameTiming[] _timings = new FrameTiming[4];
        private double _gpuMs, _cpuMs;
        private Canvas _canvas;
        private TMP_Text _text;
        private bool _visible;
        private readonly StringBuilder _sb = new StringBuilder(320);

        private void Awake()
        {
            // A second overlay removes only its own component and leaves the GameObject in place.
            if (I != null && I != this) { Destroy(this); return; }
            I = this;
            // A launch flag forces the overlay on; otherwise the last stored choice is used, and
            // SetVisible writes that choice back.
            SetVisible(LaunchArgs.ShowFps || PlayerPrefs.GetInt(Pref, 0) == 1);
        }

        private void OnDestroy() { if (I == this) I = null; }

        // ---------------------------------------------------------- visibility

        public static void Toggle() => Ensure().SetVisible(!Ensure()._visible);

        public void SetVisible(bool on)
        {
            _visible = on;
            PlayerPrefs.SetInt(Pref, on ? 1 : 0);
            // The canvas is built lazily on the first show, so _text exists before Update can
            // reach Repaint.
            if (on && _canvas == null) Build();
            if (_canvas != null) _canvas.gameObject.SetActive(on);
            // Turning the overlay on clears old samples and smoothed times, and a zero _repaint
            // makes the next Update repaint at once.
            if (on) { _count = 0; _next = 0; _repaint = 0; _cpuMs = 0; _gpuMs = 0; }
        }

        // ---------------------------------------------------------- sampling

        private void Update()
        {
            var kb = Keyboard.current;
            if (kb != null && kb.f7Key.wasPressedThisFrame) SetVisible(!_visible);
            if (!_visible) return;

            _samples[_next] = Time.unscaledDeltaTime;
            _next = (_next + 1) % Window;
            if (_count < Window) _count++;

            // Asks for up to four recent timings, then keeps the first entry with a positive value
            // for CPU and, separately, for GPU, since one timing can have a zero in either field.
            FrameTimingManager.CaptureFrameTimings();
            uint n = FrameTimingManager.GetLatestTimings((uint)_timings.Length, _timings);
            for (int i = 0; i < (int)n; i++)
                if (_timings[i].cpuFrameTime > 0) { _cpuMs = Smooth(_cpuMs, _timings[i].cpuFrameTime); break; }
            for (int i = 0; i < (int)n; i++)
                if (_timings[i].gpuFrameTime > 0) { _gpuMs = Smooth(_gpuMs, _timings[i].gpuFrameTime); break; }

            // Counts down in unscaled time, so a paused timeScale does not stop the refresh.
            _repaint -= Time.unscaledDeltaTime;
            if (_repaint <= 0f) { _repaint = RepaintS; Repaint(); }
        }

        private void Repaint()
        {
            float sum = 0f;
            for (int i = 0; i < _count; i++) { _sorted[i] = _samples[i]; sum += _samples[i]; }
            System.Array.Sort(_sorted, 0, _count);
            float mean = _count > 0 ? sum / _count : 0f;
            // The 1% low comes from the frame time at the 99th percentile of the sorted samples.
            // With 240 samples, ceil(237.6) minus 1 gives index 237, the third-slowest frame. With
            // one sample the index is 0.
            float p99 = _count > 0 ? _sorted[Mathf.Min(_count - 1, Mathf.CeilToInt(_count * 0.99f) - 1)] : 0f;
            float fps = mean > 0 ? 1f / mean : 0f;
            float low = p99 > 0 ? 1f / p99 : 0f;

            _sb.Clear();
            _sb.Append("<mspace=0.58em>").Append(Hex(fps)).Append(fps.ToString("0")).Append(" fps</color>  ")
               .Append((mean * 1000f).ToString("0.0")).Append(" ms   1% low ").Append(low.ToString("0")).Append(" fps\n")
               .Append("cpu ").Append(_cpuMs > 0 ? _cpuMs.ToString("0.0") : "--").Append(" ms   gpu ")
               .Append(_gpuMs > 0 ? _gpuMs.ToString("0.0") : "--").Append(" ms</mspace>\n")
               .Append(SystemInfo.graphicsDeviceType).Append("  ").Append(Screen.width).Append('x').Append(Screen.height)
               .Append(Screen.fullScreen ? " fs" : " win")
               .Append("  vsync ").Append(QualitySettings.vSyncCount)
               .Append("  cap ").Append(Application.targetFrameRate < 0 ? "off" : Application.targetFrameRate.ToString())
               .Append('\n').Append(SystemInfo.graphicsDeviceName)
               .Append('\n').Append(DevCommands.ServerLine());
            _text.text = _sb.ToString();
        }

        /// <summary>
        /// Exponential moving average with weight 0.15. The first positive value is taken as it is;
        /// after that, prev 10 and next 20 give 11.5.
        /// </summary>
        private static double Smooth(double prev, double next) => prev <= 0 ? next : prev + (next - prev) * 0.15;

        /// <summary>
        /// Green at 90 fps or more, yellow from 55, red below. Repaint closes the tag after the
        /// number.
        /// </summary>
        private static string Hex(float fps) =>
            fps >= 90f ? "<color=#7CFF9B>" : fps >= 55f ? "<color=#FFE066>" : "<color=#FF6B6B>";

        // ---------------------------------------------------------- build (runtime, no prefab)

        private void Build()
        {
            var cGo = new GameObject("PerfCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            cGo.transform.SetParent(transform, false);
            _canvas = cGo.GetComponent<Canvas>();
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order draws this overlay above screen-space canvases that use lower
            // orders.
            _canvas.sortingOrder = 30000;
            var scaler = cGo.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.matchWidthOrHeight = 0.5f;

            var bg = new GameObject("Bg", typeof(RectTransform), typeof(Image));
            bg.transform.SetParent(cGo.transform, false);
            var rt = (RectTransform)bg.transform;
            // Pinned to the bottom-left corner at 40,40 reference pixels, with text inset 12 by 8
            // inside a translucent box. Raycasts are off so the overlay never catches clicks.
            rt.pivot = rt.anchorMax = rt.anchorMin = new Vector2(0f, 0f);
            rt.anchoredPosition = new Vector2(40f, 40f);
            rt.sizeDelta = new Vector2(760f, 184f);
            var img = bg.GetComponent<Image>();
            img.color = new Color(0f, 0f, 0f, 0.55f);
            img.raycastTarget = false;

            var tGo = new GameObject("Text", typeof(RectTransform), typeof(TextMeshProUGUI));
            tGo.transform.SetParent(bg.transform, false);
            var tr = (RectTransform)tGo.transform;
            tr.anchorMin = Vector2.zero; tr.anchorMax = Vector2.one;
            tr.offsetMin = new Vector2(12, 8); tr.offsetMax = new Vector2(-12, -8);
            _text = tGo.GetComponent<TextMeshProUGUI>();
            _text.font = TMP_Settings.defaultFontAsset;
            _text.fontSize = 26;
            _text.color = new Color(0.96f, 0.95f, 0.9f);
            _text.alignment = TextAlignmentOptions.BottomLeft;
            _text.raycastTarget = false;
            _text.textWrappingMode = TextWrappingModes.NoWrap;
            _text.overflowMode = TextOverflowModes.Overflow;
            _text.richText = true;
        }
    }
}
