using UnityEngine;

namespace FishOrDie.Gameplay
{
    // What the touch controls feed the body. Nothing else changed — the world, the prompts
    // and the fishing read the same reader fields a gamepad or a desk does.
    public class InputPuppet
    {
        public Vector2 Move;
        Vector2 _look;
        public bool Sprint;

        // Deltas, like the mouse's. One frame only — the camera takes it once.
        public Vector2 Look
        {
            // Each set value is seen only on the one frame after the set; reads on any other frame
            // get zero.
            get => _lookFrame == Time.frameCount ? _look : Vector2.zero;
            set { _look = value; _lookFrame = Time.frameCount + 1; }
        }

        int _lookFrame = -1;

        public readonly Button Attack = new Button();
        public readonly Button Jump = new Button();
        public readonly Button Interact = new Button();
        public readonly Button Reload = new Button();
        public readonly Button Next = new Button();

        // A press shows on the frame after it is set; the gap lets game code sample it from
        // its own Update whatever the ordering.
        public class Button
        {
            int _downFrame = -1, _upFrame = -1;
            bool _held;

            public bool Held => _held;
            /// <summary>
            /// Pressed and Released hold true for exactly one frame, counted from the Set or Tap
            /// call.
            /// </summary>
            public bool Pressed => _downFrame == Time.frameCount;
            public bool Released => _upFrame == Time.frameCount;

            public void Set(bool held)
            {
                // Repeating the same state records no new edge, so holding a button doesn't
                // re-press it every frame.
                if (held == _held) return;
                _held = held;
                if (held) _downFrame = Time.frameCount + 1; else _upFrame = Time.frameCount + 1;
            }

            public void Tap()
            {
                // A tap presses on the next frame and releases on the one after, while Held stays
                // false throughout.
                _held = false;
                _downFrame = Time.frameCount + 1;
                _upFrame = Time.frameCount + 2;
            }
        }
    }
}
