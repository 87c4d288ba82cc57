// Stand-in for UnityEngine.GameObject: components, activation, tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true, kept, isAsset;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineHost.assetDepth > 0;
			if (!isAsset) EngineHost.objects.Add(this);
			Type tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			AddComponent(tt, false);
			foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelf_; } internal set { activeSelf_ = value; } }
		public bool activeInHierarchy
		{
			get { return activeSelf_ && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			activeSelf_ = value;
			EngineHost.UpdateState(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, true); }
		internal Component AddComponent(Type type, bool required)
		{
			if (required)
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (GetComponent(rc.m_Type0) is null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			if (_transform is null) _transform = (Transform)c;
			components.Add(c);
			EngineHost.Refresh(c);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> list, bool inactive)
		{
			if (!inactive && !g.activeInHierarchy) return;
			list.AddRange(g.components.OfType<T>());
			foreach (var c in g._transform.children) Collect(c.gameObject, list, inactive);
		}

		public static GameObject Find(string name)
		{
			var live = EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy);
			if (!name.Contains("/")) return live.FirstOrDefault(g => g.name == name);
			var parts = name.TrimStart('/').Split('/');
			foreach (var root in live.Where(g => g._transform.parent is null && g.name == parts[0]))
			{
				Transform t = root._transform;
				for (int i = 1; i < parts.Length && !(t is null); i++)
					t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
				if (!(t is null)) return t.gameObject;
			}
			return null;
		}
	}
}
