using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Which build this process is: the App Clip or the full game.</summary>
    public static class AppClip
    {
        static bool? _isClip;

        /// <summary>True when the bundle identifier ends in <c>.Clip</c> (any case).
        /// Worked out once and then cached.</summary>
        public static bool IsClip
        {
            get
            {
                if (_isClip == null)
                {
                    string id = Application.identifier;
                    _isClip = !string.IsNullOrEmpty(id) && id.EndsWith(".Clip", System.StringComparison.OrdinalIgnoreCase);
                }
                return _isClip.Value;
            }
        }

        // Forces the answer; null goes back to reading the bundle identifier.
        public static void Override(bool? isClip) => _isClip = isClip;

        /// <summary>The store overlay. Only logs the request here.</summary>
        public static void ShowStoreOverlay()
        {
            Debug.Log("[FOD] store overlay (iOS only)");
        }
    }
}
