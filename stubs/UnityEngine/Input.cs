// Part of the plain stand-in of the Unity engine for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendDown = new HashSet<KeyCode>(), pendUp = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown == held.Contains(key)) return;
            if (isDown) held.Add(key); else held.Remove(key);
            (Engine.inFrame ? (isDown ? pendDown : pendUp) : (isDown ? down : up)).Add(key);
        }
        internal static void BeginFrame() { down.UnionWith(pendDown); up.UnionWith(pendUp); pendDown.Clear(); pendUp.Clear(); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); pendDown.Clear(); pendUp.Clear(); }
        public static void ResetInputAxes() => Reset();

        static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["space"] = KeyCode.Space,
            ["return"] = KeyCode.Return, ["escape"] = KeyCode.Escape, ["tab"] = KeyCode.Tab, ["backspace"] = KeyCode.Backspace, ["delete"] = KeyCode.Delete,
            ["insert"] = KeyCode.Insert, ["home"] = KeyCode.Home, ["end"] = KeyCode.End, ["page up"] = KeyCode.PageUp, ["page down"] = KeyCode.PageDown,
            ["left shift"] = KeyCode.LeftShift, ["right shift"] = KeyCode.RightShift, ["left ctrl"] = KeyCode.LeftControl, ["right ctrl"] = KeyCode.RightControl,
            ["left alt"] = KeyCode.LeftAlt, ["right alt"] = KeyCode.RightAlt, ["mouse 0"] = KeyCode.Mouse0, ["mouse 1"] = KeyCode.Mouse1, ["mouse 2"] = KeyCode.Mouse2
        };
        static KeyCode Key(string name)
        {
            var n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
            if (names.TryGetValue(n, out var k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(Key(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// mousePosition is always zero in this stub, unlike Unity, which reports the pointer's
        /// position in pixels.
        /// </summary>
        public static bool anyKey => held.Count > 0; public static bool anyKeyDown => down.Count > 0; public static Vector3 mousePosition => Vector3.zero;

        static KeyCode[] Keys(string axis) => axis switch
        {
            "Horizontal" => new[] { KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A },
            "Vertical" => new[] { KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S },
            "Fire1" => new[] { KeyCode.LeftControl, KeyCode.Mouse0 },
            "Fire2" => new[] { KeyCode.LeftAlt, KeyCode.Mouse1 },
            "Fire3" => new[] { KeyCode.LeftShift, KeyCode.Mouse2 },
            "Jump" => new[] { KeyCode.Space },
            "Submit" => new[] { KeyCode.Return },
            "Cancel" => new[] { KeyCode.Escape },
            _ => new KeyCode[0]
        };
        /// <summary>
        /// A button name missing from the switch gives false here for GetButton, GetButtonDown and
        /// GetButtonUp, where Unity throws for a button that is not set up.
        /// </summary>
        static bool Any(string axis, HashSet<KeyCode> set) { foreach (var k in Keys(axis)) if (set.Contains(k)) return true; return false; }
        /// <summary>
        /// Any name other than Horizontal or Vertical gives 0 here, so even a held Fire1 reads 0.
        /// Unity reports such buttons as 1 while held and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            if (axisName != "Horizontal" && axisName != "Vertical") return 0f;
            var k = Keys(axisName);
            return (held.Contains(k[0]) || held.Contains(k[1]) ? 1f : 0f) - (held.Contains(k[2]) || held.Contains(k[3]) ? 1f : 0f);
        }
        /// <summary>
        /// Unlike Unity, which smooths keyboard axes over several frames, this stub returns the raw
        /// value, so the result jumps straight between -1, 0 and 1.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static bool GetButton(string buttonName) => Any(buttonName, held);
        public static bool GetButtonDown(string buttonName) => Any(buttonName, down);
        public static bool GetButtonUp(string buttonName) => Any(buttonName, up);
    }
}
