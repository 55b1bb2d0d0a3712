// Stands in for the engine: the input system's UI module (pointer steps) and its layout attribute.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.InputSystem.Layouts
{
    /// <summary>Marks the control path field of an on-screen control with the layout it expects.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public sealed class InputControlAttribute : System.Attribute
    {
        public string layout { get; set; }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>Turns pointer input into UI events. No screen is raycast here: the host or a test names
    /// the object under the pointer, and Press, Move and Release run the pointer steps on it
    /// (enter, deselect, down, drag, up, click, exit) as the engine's module does.</summary>
    public class InputSystemUIInputModule : MonoBehaviour
    {
        public InputActionAsset actionsAsset { get; set; }

        /// <summary>A press on the object under the pointer; null when it has no graphic that
        /// catches raycasts there.</summary>
        public static PointerEventData Press(GameObject hit, Vector2 position, int pointerId = -1)
        {
            Graphic graphic = hit != null ? hit.GetComponent<Graphic>() : null;
            if (graphic == null || !graphic.Raycastable) return null;
            EventSystem system = EventSystem.current;
            var e = new PointerEventData(system) { pointerId = pointerId, position = position, pointerEnter = hit };
            for (Transform t = hit.transform; t != null; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerEnterHandler);
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(hit) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, e);
            e.pointerPress = ExecuteEvents.ExecuteHierarchy(hit, e, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
            return e;
        }

        /// <summary>The held pointer moves: the drag handler gets the new position and delta.</summary>
        public static void Move(PointerEventData e, Vector2 position)
        {
            e.delta = position - e.position;
            e.position = position;
            if (e.pointerDrag != null && e.delta != Vector2.zero) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
        }

        /// <summary>The pointer lifts: up to the pressed object, a click if it is the click handler
        /// of what the pointer was over, then exit.</summary>
        public static void Release(PointerEventData e)
        {
            e.delta = Vector2.zero;
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            if (e.pointerPress != null && e.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(e.pointerEnter))
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerClickHandler);
            for (Transform t = e.pointerEnter != null ? e.pointerEnter.transform : null; t != null; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerExitHandler);
            e.pointerPress = e.pointerDrag = null;
        }

        /// <summary>A press and release at the centre of the object; false if nothing was hit.</summary>
        public static bool Click(GameObject hit)
        {
            PointerEventData e = Press(hit, ScreenPoint(hit));
            if (e != null) Release(e);
            return e != null;
        }

        /// <summary>Where the centre of an object's rect is on the screen.</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            if (!(go != null && go.transform is RectTransform rt)) return Vector2.zero;
            rt.Sync();
            return rt.TransformPoint(rt.rect.center);
        }
    }
}
