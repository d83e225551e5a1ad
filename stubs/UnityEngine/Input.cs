// Stand-in for the Unity engine (UnityEngine): keyboard and mouse, fed by the start's typed commands
// (PressKey); a key pressed counts as down for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		/// <summary>This machine has no touch screen.</summary>
		public static int touchCount { get { return 0; } }
		public static bool touchSupported { get { return false; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

		/// <summary>The start's typed command: the key is down during the next frame.</summary>
		public static void PressKey(KeyCode key) { queued.Add(key); }

		internal static void BeginFrame()
		{
			down = queued;
			queued = new HashSet<KeyCode>();
		}
		internal static void Reset()
		{
			queued.Clear();
			down.Clear();
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButton(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return false; }
	}
}
