// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, onEnabled, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled != value) { _enabled = value; EngineHost.Refresh(this); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineHost.FindMethod(GetType(), methodName, value != null);
			if (m == null) { EngineHost.Output("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var r = EngineHost.Call(this, m, value) as IEnumerator;
			return r == null ? null : Begin(r, methodName);
		}

		Coroutine Begin(IEnumerator routine, string name)
		{
			if (!go.activeInHierarchy)
			{
				EngineHost.Output("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, name = name };
			co.stack.Push(routine);
			EngineHost.coroutines.Add(co);
			EngineHost.Advance(co);
			return co;
		}

		public void StopCoroutine(string methodName) { Stop(c => c.name == methodName); }
		public void StopAllCoroutines() { Stop(c => true); }
		void Stop(Predicate<Coroutine> which)
		{
			foreach (var c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this) && which(c)) c.done = true;
		}

		/// <summary>
		/// Invoke is a one-shot InvokeRepeating with rate 0. If the named method does not exist,
		/// nothing happens at the due time, whereas Unity logs a "couldn't be called" error then.
		/// </summary>
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, name = methodName, due = Time.t + time, rate = repeatRate });
		}
	}
}
