using UnityEngine;

namespace FishOrDie.Gameplay {
/// <summary>
/// The phone test path: ONE switch decides whether the touch
/// layer exists at all. Native mobile counts too — the device target is Android
/// and the joystick is still the reason that build needs to exist.
/// </summary>
public static class TouchInput
{
    /// <summary>
    /// Parse runs on every read, so any launch flag or mobile platform turns the touch layer on.
    /// </summary>
    public static bool Active { get { LaunchArgs.Parse(); return LaunchArgs.Touch || Application.isMobilePlatform; } }
}
}
