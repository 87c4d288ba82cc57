// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: fed by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		struct MouseEvent { public bool down; public Vector3 pos; }

		static readonly Queue<MouseEvent> mouseQueue = new Queue<MouseEvent>();
		static readonly Queue<Touch[]> touchQueue = new Queue<Touch[]>();
		static readonly HashSet<KeyCode> keyQueue = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];
		static bool buttonDown;

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Only button 0 can read true, and only in the frame its queued press is taken; Unity also
		/// reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int b) { return b == 0 && buttonDown; }
		public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int i) { return current[i]; }

		internal static void QueueMouse(bool down, Vector3 pos) { mouseQueue.Enqueue(new MouseEvent { down = down, pos = pos }); }
		internal static void QueueTouches(Touch[] t) { touchQueue.Enqueue(t ?? new Touch[0]); }
		internal static void QueueKey(KeyCode k) { keyQueue.Add(k); }

		// Frame step 2: one queued mouse event and one queued touch set per frame; queued keys all at once.
		internal static void BeginFrame()
		{
			buttonDown = false;
			current = touchQueue.Count > 0 ? touchQueue.Dequeue() : new Touch[0];
			keysDown.Clear();
			keysDown.UnionWith(keyQueue);
			keyQueue.Clear();
			if (mouseQueue.Count == 0) return;
			MouseEvent e = mouseQueue.Dequeue();
			mousePosition = e.pos;
			if (!e.down) return;
			buttonDown = true;
			Camera cam = Camera.main;
			if (cam == null) return;
			Collider2D hit = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(e.pos));
			if (hit != null) EngineHost.SendMouseDown(hit.gameObject);
		}

		internal static void ResetState()
		{
			mouseQueue.Clear(); touchQueue.Clear(); keyQueue.Clear(); keysDown.Clear();
			current = new Touch[0];
			buttonDown = false;
			mousePosition = Vector3.zero;
		}
	}
}
