// Stand-in for Unity's Time, coroutine handles and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Implemented by yieldable objects that finish on their own (WWW): a coroutine waits until IsDone.
	internal interface IWaitable { bool IsDone { get; } }

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		internal static double t, fixedT, unscaledT, levelT;
		internal static bool inFixed;
		static float dt = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float time { get { return (float)(inFixed ? fixedT : t); } }
		public static float fixedTime { get { return (float)fixedT; } }
		/// <summary>
		/// Sums only the unscaled steps passed to Time.Advance, so it stands still between steps,
		/// unlike Unity, where it is wall-clock time since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledT; } }
		public static float timeSinceLevelLoad { get { return (float)levelT; } }

		internal static void Advance(float step)
		{
			dt = step * timeScale;
			t += dt;
			levelT += dt;
			unscaledT += step;
			frameCount++;
		}
		internal static void Reset()
		{
			t = fixedT = unscaledT = levelT = 0;
			dt = 0.02f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixed = false;
		}
	}
}
