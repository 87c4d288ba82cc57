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
		internal IEnumerator root;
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
		public float progress { get { return isDone ? 1f : 0.9f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public static class Time
	{
		internal static double t, fixedT, unscaledT, levelT;
		internal static bool inFixed;
		static float dt = 0.02f, udt = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float time { get { return (float)(inFixed ? fixedT : t); } }
		public static float fixedTime { get { return (float)fixedT; } }
		public static float unscaledTime { get { return (float)unscaledT; } }
		public static float realtimeSinceStartup { get { return (float)unscaledT; } }
		public static float timeSinceLevelLoad { get { return (float)levelT; } }
		public static float smoothDeltaTime { get { return dt; } }

		internal static void Advance(float step)
		{
			udt = step;
			dt = step * timeScale;
			t += dt;
			levelT += dt;
			unscaledT += step;
			frameCount++;
		}
		internal static void Reset()
		{
			t = fixedT = unscaledT = levelT = 0;
			dt = udt = 0.02f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixed = false;
		}
	}
}
