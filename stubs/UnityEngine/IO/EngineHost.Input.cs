// Stand-in for the Unity player's device side: the io half of the host API (settings, input feeding, output).
using System;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static string SaveFolder = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SAVE_DIR")) ? "./save" : Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		public static int ScreenWidth = 720, ScreenHeight = 1280;
		public static int SystemMemorySize = 2048;
		public static Action<string> Output = Console.WriteLine;

		public static void MouseDown(Vector3 screenPos) { Input.QueueMouse(true, screenPos); }
		public static void MouseUp(Vector3 screenPos) { Input.QueueMouse(false, screenPos); }
		public static void SetTouches(params Touch[] touches) { Input.QueueTouches(touches); }
		public static void KeyDown(KeyCode key) { Input.QueueKey(key); }
	}
}
