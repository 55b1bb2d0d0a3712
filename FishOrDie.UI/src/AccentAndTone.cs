/*
 * Declares two enums: five accent values and four tone values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace FishOrDie.UI
{
    public enum Accent { Water, Buoy, Rope, Ink, Paper }
    public enum Tone { Primary, Danger, Secondary, Ghost }
}
