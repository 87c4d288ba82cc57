// Stand-in for Unity's Camera (orthographic), Screen, SleepTimeout, SystemInfo, Application, Debug and RuntimePlatform.

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 20 }

	public class Camera : Behaviour
	{
		static Camera cachedMain;
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		public static Camera main
		{
			get
			{
				if (IsMain(cachedMain)) return cachedMain;
				cachedMain = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (IsMain(c)) { cachedMain = c; break; }
				return cachedMain;
			}
		}
		static bool IsMain(Camera c) { return c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera"; }

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Viewport (0..1) <-> world for an orthographic view centred on the camera's position; z is depth from the camera.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// Ignores the camera's rotation and viewport rect, unlike Unity, which applies both;
			// this stub assumes an unrotated camera looking along +z.
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2f * orthographicSize) + 0.5f, w.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }
		public static int height { get { return EngineHost.ScreenHeight; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return EngineHost.SystemMemorySize; } }
		/// <summary>
		/// Fixed values, unlike Unity, which reports the running device.
		/// </summary>
		public static int graphicsMemorySize { get { return 512; } }
		public static string operatingSystem { get { return "Android OS 8.0.0 / API-26"; } }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Output("OpenURL: " + url); }
		public static void Quit() { EngineHost.Output("Application.Quit"); EngineHost.Quit(); }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Output(message == null ? "Null" : message.ToString()); }
	}
}
