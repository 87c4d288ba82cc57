// Stand-in for the Unity player loop: the core half of the host API (scenes, resources, frame order, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static int suspend, assetDepth, activeScene = -1, pendingScene = -1;
		const double Eps = 1e-5;
		static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();

		internal class Invocation { public MonoBehaviour owner; public string name; public double due; public float rate; }

		// ---- host API ----
		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void LoadFirstScene(string name) { LoadNow(SceneIndex(name), false); }
		public static void RegisterResource(string path, Func<Object> make) { resources[path] = make; }
		public static IDisposable BuildingAssets() { assetDepth++; return new AssetScope(); }
		sealed class AssetScope : IDisposable { public void Dispose() { assetDepth--; } }

		// The app ends, once: OnApplicationQuit to the live behaviours, then PlayerPrefs saved. HasQuit tells the host.
		public static bool HasQuit { get; private set; }
		public static void Quit()
		{
			if (HasQuit) return;
			HasQuit = true;
			ForEachBehaviour(b => Send(b, "OnApplicationQuit"));
			PlayerPrefs.Save();
		}

		public static void Run(float seconds, float dt)
		{
			for (double done = 0; !HasQuit && done < seconds - 1e-6; done += dt) Step(dt);
		}

		public static void Step(float dt)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			ForEachBehaviour(b => { if (!b.started) RunStart(b); });
			// Every fixed step due by Time.t runs, however large the frame step; Unity caps the
			// time handled in one frame with Time.maximumDeltaTime. With dt 1 and fixedDeltaTime
			// 0.02, fifty FixedUpdates run here in one frame, and Unity would run fewer.
			while (Time.fixedT + Time.fixedDeltaTime <= Time.t + Eps && Time.fixedDeltaTime > 0)
			{
				Time.fixedT += Time.fixedDeltaTime;
				Time.inFixed = true;
				try
				{
					ForEachBehaviour(b => { if (b.started) Send(b, "FixedUpdate"); });
					Physics2D.Simulate(Time.fixedDeltaTime);
					Resume(w => w is WaitForFixedUpdate);
				}
				finally { Time.inFixed = false; }
			}
			ForEachBehaviour(b => { if (!b.started) RunStart(b); if (b.enabled && b.go.activeInHierarchy) Send(b, "Update"); });
			Resume(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
			foreach (var i in invokes.ToArray())
			{
				if (i.due > Time.t + Eps || !invokes.Contains(i)) continue;
				if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
				if (i.owner) Call(i.owner, FindMethod(i.owner.GetType(), i.name, false), null);
			}
			ForEachBehaviour(b => { if (b.started) Send(b, "LateUpdate"); });
			Resume(w => w is WaitForEndOfFrame);
			EndOfFrame();
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (go.transform.parent is null) DestroyGameObject(go);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingOps.Clear();
			scenes.Clear(); resources.Clear(); resourceCache.Clear();
			suspend = assetDepth = 0;
			activeScene = pendingScene = -1;
			HasQuit = false;
			Time.Reset();
			Input.ResetState();
			PlayerPrefs.Reload();
		}

		// ---- internal API for the io part ----
		internal static void SendMouseDown(GameObject go)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && b.enabled) Send(b, "OnMouseDown");
		}
		internal static void SendMessageToBehaviours(GameObject go, string method, object arg)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Send(b, method, arg);
		}

		// ---- scenes ----
		internal static int SceneIndex(string name)
		{
			int i = scenes.FindIndex(s => s.Key == name);
			if (i < 0) Output("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return i;
		}
		internal static AsyncOperation QueueLoad(int index)
		{
			if (index < 0 || index >= scenes.Count) return null;
			pendingScene = index;
			var op = new AsyncOperation();
			pendingOps.Add(op);
			return op;
		}
		static void LoadNow(int index, bool notify = true)
		{
			if (index < 0 || index >= scenes.Count) return;
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent is null && !go.kept) DestroyGameObject(go);
			objects.RemoveAll(g => g.destroyed);
			activeScene = index;
			Time.levelT = 0;
			suspend++;
			try { scenes[index].Value(); }
			catch (Exception e) { LogException(e); }
			finally { suspend--; }
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components.ToArray()) Refresh(c);
			if (notify) ForEachBehaviour(b => Send(b, "OnLevelWasLoaded", index));
			foreach (var op in pendingOps) op.isDone = true;
			pendingOps.Clear();
		}

		// ---- life cycle ----
		internal static void UpdateState(GameObject go)
		{
			if (suspend > 0 || go.isAsset || go.destroyed) return;
			foreach (var c in go.components.ToArray()) Refresh(c);
			foreach (var t in go.transform.children.ToArray()) UpdateState(t.gameObject);
		}

		internal static void Refresh(Component c)
		{
			var go = c.go;
			if (suspend > 0 || go.isAsset || c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (go.activeInHierarchy && !c.awoken)
			{
				c.awoken = true;
				if (mb) Send(mb, "Awake");
			}
			bool on = !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
			if (on && !c.onEnabled)
			{
				c.onEnabled = true;
				if (mb) Send(mb, "OnEnable");
			}
			else if (!on && c.onEnabled)
			{
				c.onEnabled = false;
				if (mb) Send(mb, "OnDisable");
			}
			if (mb && !go.activeInHierarchy) mb.StopAllCoroutines();
		}

		static void RunStart(MonoBehaviour b)
		{
			if (!b.enabled || !b.go.activeInHierarchy || !b.awoken) return;
			b.started = true;
			Send(b, "Start");
		}

		// Calls f on every enabled MonoBehaviour of every active scene object, in creation order.
		static void ForEachBehaviour(Action<MonoBehaviour> f)
		{
			// Unity promises no order between scripts unless Script Execution Order is set, so
			// code that passes here may still lean on an order Unity does not keep.
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && b.enabled && go.activeInHierarchy) f(b);
			}
		}

		// ---- destruction ----
		static void EndOfFrame()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = destroyQueue.Where(kv => kv.Value <= Time.t + Eps).ToList();
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(kv => kv.Value <= Time.t + Eps);
				foreach (var kv in due) if (kv.Key) DestroyNow(kv.Key);
			}
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.done);
			if (pendingScene >= 0) { int i = pendingScene; pendingScene = -1; LoadNow(i); }
		}

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject go) { DestroyGameObject(go); return; }
			if (o is Transform) { Output("Can't destroy Transform component of '" + o.name + "'."); return; }
			if (o is Component c)
			{
				if (c.onEnabled && c is MonoBehaviour mb) { c.onEnabled = false; Send(mb, "OnDisable"); }
				if (c.awoken && c is MonoBehaviour mb2) Send(mb2, "OnDestroy");
				Forget(c);
				c.go.components.Remove(c);
				return;
			}
			o.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			var all = new List<GameObject>();
			Gather(go, all);
			foreach (var g in all)
				foreach (var c in g.components.ToArray())
					if (c.onEnabled) { c.onEnabled = false; if (c is MonoBehaviour mb) Send(mb, "OnDisable"); }
			foreach (var g in all)
				foreach (var c in g.components.ToArray())
					if (c.awoken && c is MonoBehaviour mb) Send(mb, "OnDestroy");
			go.transform.SetParentRaw(null);
			foreach (var g in all)
			{
				g.destroyed = true;
				foreach (var c in g.components) Forget(c);
			}
		}
		static void Gather(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (var t in g.transform.children) Gather(t.gameObject, all);
		}
		static void Forget(Component c)
		{
			c.destroyed = true;
			if (!(c is MonoBehaviour)) return;
			foreach (var co in coroutines) if (ReferenceEquals(co.owner, c)) co.done = true;
			invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
		}

		// ---- coroutines ----
		static void Resume(Func<object, bool> kind)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || !kind(co.wait)) continue;
				if (!co.owner || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co)) Advance(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return true;
			if (w is Coroutine c) return c.done;
			if (co.yieldFrame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.t + Eps >= co.resumeAt;
			if (w is AsyncOperation op) return op.isDone;
			if (w is IWaitable iw) return iw.IsDone;
			return true;
		}

		internal static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) co.resumeAt = Time.t + ws.seconds;
				return;
			}
		}

		// ---- messages ----
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most-derived declaration named `name` (any access), taking one argument when hasArg, else none if possible.
		internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			if (!methodCache.TryGetValue(type, out var byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			string key = hasArg ? name + "/1" : name;
			if (byName.TryGetValue(key, out var m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod).ToArray();
				m = ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return byName[key] = m;
		}

		static object Send(MonoBehaviour b, string name, object arg = null)
		{
			var m = FindMethod(b.GetType(), name, arg != null);
			if (m == null) return null;
			object r = Call(b, m, arg);
			// Any message whose method returns IEnumerator is run as a coroutine here, Update
			// included. Unity accepts this only for some messages, such as Start, and reports an
			// error for an Update coroutine.
			if (r is IEnumerator e && b.go.activeInHierarchy) return b.StartCoroutine(e);
			return r;
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object arg)
		{
			if (m == null) return null;
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (Exception e) { LogException(e); }
			return null;
		}

		internal static void LogException(Exception e)
		{
			var lines = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.EngineHost."));
			Output(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", lines));
		}
	}
}
