using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Tiles this window on the first display's work area when
    /// -winslot I:N is given, so several instances can run side by side.
    /// The window is resized first, then moved into its slot.</summary>
    public class WindowPlacer : MonoBehaviour
    {
        public static RectInt SlotRect(RectInt area, int index, int count)
        {
            // At most 4 slots in a 2x2 grid; 1 uses the full width, and 2 sit side by side.
            count = Mathf.Clamp(count, 1, 4);
            index = Mathf.Clamp(index, 0, count - 1);
            int cols = count == 1 ? 1 : 2, rows = count <= 2 ? 1 : 2;
            int w = (area.width - Gap*(cols+1)) / cols;
            int h = (area.height - TopMargin - Gap*(rows+1)) / rows;
            // Keep each slot 16:9 inside its cell.
            if ((float)w / h > 16f/9f) w = Mathf.RoundToInt(h * 16f/9f);
            else                       h = Mathf.RoundToInt(w * 9f/16f);
            int col = index % cols, row = index / cols;
            return new RectInt(area.x + Gap + col*(w+Gap),
                               area.y + TopMargin + row*(h+Gap), w, h);
        }

        public const int Gap = 10;
        /// <summary>Room above the first row.</summary>
        public const int TopMargin = 38;

        IEnumerator Start()
        {
            LaunchArgs.Parse();
            // Skipped in the Editor and whenever no valid -winslot was given.
            if (LaunchArgs.WinSlots <= 0 || Application.isEditor) yield break;
            yield return null;
            var displays = new List<DisplayInfo>();
            Screen.GetDisplayLayout(displays);
            if (displays.Count == 0) yield break;
            DisplayInfo d = displays[0];
            RectInt r = SlotRect(d.workArea, LaunchArgs.WinSlot, LaunchArgs.WinSlots);
            // Resizes before moving, so the move uses the final size.
            Screen.SetResolution(r.width, r.height, FullScreenMode.Windowed);
            yield return null;                       // let the new size settle first
            yield return null;
            var move = Screen.MoveMainWindowTo(ref d, new Vector2Int(r.x, r.y));
            while (move != null && !move.isDone) yield return null;
            yield return null;
            Debug.Log($"[FOD] window {LaunchArgs.WinSlot+1}/{LaunchArgs.WinSlots}: asked for {r.width}x{r.height} at {r.x},{r.y} on a {d.workArea.width}x{d.workArea.height} desktop; got {Screen.width}x{Screen.height} at {Screen.mainWindowPosition}");
        }
    }
}
