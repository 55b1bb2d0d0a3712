/*
 * Saves screenshots as numbered PNGs under the persistent data path, on F12 or every N seconds
 * when an interval is set. Start creates the folder before Update can capture into it.
 */
using System.Globalization;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Takes screenshots to disk: on F12, and every N seconds when
    /// started with -shot N.</summary>
    public class ScreenshotService : MonoBehaviour
    {
        float _timer;
        int _count;
        /// <summary>
        /// An empty or "default" profile uses "shots"; any other profile gets its own folder.
        /// </summary>
        public static string ShotDir =>
            System.IO.Path.Combine(Application.persistentDataPath,
                string.IsNullOrEmpty(LaunchArgs.Profile) || LaunchArgs.Profile == "default" ? "shots" : "shots_" + LaunchArgs.Profile);

        void Start()
        {
            LaunchArgs.Parse();
            System.IO.Directory.CreateDirectory(ShotDir);
            // The first timed shot comes three seconds after start.
            _timer = LaunchArgs.ShotIntervalS > 0 ? 3f : float.PositiveInfinity;
        }

        void Update()
        {
            if (UnityEngine.InputSystem.Keyboard.current != null &&
                UnityEngine.InputSystem.Keyboard.current.f12Key.wasPressedThisFrame)
                Capture();
            if (LaunchArgs.ShotIntervalS > 0)
            {
                _timer -= Time.unscaledDeltaTime;
                // With -shot 2, timed shots land at 3, 5 and 7 seconds.
                if (_timer <= 0) { Capture(); _timer = LaunchArgs.ShotIntervalS; }
            }
        }

        public void Capture()
        {
            // Numbering restarts at 000 on each run, so file names repeat across runs.
            string path = System.IO.Path.Combine(ShotDir, string.Format(CultureInfo.InvariantCulture, "shot_{0:000}.png", _count++));
            ScreenCapture.CaptureScreenshot(path);
            Debug.Log("[FOD] screenshot -> " + path);
        }
    }
}
