// Stand-in for UnityEngine.Input: a device with no touches, no mouse button and no keys held, its mouse where the host last pointed; the host may simulate key presses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Keys the host presses: a key in keysDown reads as pressed and, in keysUp, as released during the next frame; both are
        // cleared after that frame's LateUpdate. A key in keysHeld stays held until removed.
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        static Input() { Runtime.onLateUpdate += () => { keysDown.Clear(); keysUp.Clear(); _pressedNow = _releasedNow = false; }; }

        // The host's pointer is the mouse's left button: pressed on a pointer-down event, released on
        // a pointer-up, each read as just pressed or released during the next frame.
        static bool _held, _pressedNow, _releasedNow;
        internal static void PressPointer(bool down)
        {
            if (down == _held) return;
            _held = down;
            if (down) _pressedNow = true; else _releasedNow = true;
        }

        // A press and release within one frame, the way a tap on the back key arrives.
        internal static void SimulateKeyTap(KeyCode key) { keysDown.Add(key); keysUp.Add(key); }

        public static int touchCount { get { return 0; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; }
        // The pointer the host sends events with (ExecuteEvents) is where the mouse is.
        internal static Vector3 pointerPosition;
        public static Vector3 mousePosition { get { return pointerPosition; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetMouseButton(int button) { return button == 0 && _held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _pressedNow; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _releasedNow; }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key) || keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
