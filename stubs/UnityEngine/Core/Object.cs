// Stand-in for UnityEngine.Object: names, ids, "fake null", Destroy, DontDestroyOnLoad, Instantiate, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is null || o is Object ? this == (Object)o : false; }
		public override int GetHashCode() { return id; }

		static bool Alive(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			if (x is null) return !Alive(y);
			if (y is null) return !Alive(x);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineHost.destroyQueue.Add(new KeyValuePair<Object, double>(obj, t > 0 ? Time.t + t : double.MinValue)); }

		/// <summary>
		/// For a child object this marks its root as kept. Unity instead warns that
		/// DontDestroyOnLoad only works for root GameObjects or components on them.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (Alive(go)) go.transform.root.gameObject.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type t)
		{
			var found = new List<Object>();
			foreach (var go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components) if (t.IsInstanceOfType(c)) found.Add(c);
			}
			Array a = Array.CreateInstance(t, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, Tuple.Create(position, rotation)); }

		// ---- cloning ----
		static Object Clone(Object original, Tuple<Vector3, Quaternion> at)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo is null)
			{
				// An object that is neither a GameObject nor a component is copied member by
				// member, so lists and other reference fields stay shared with the original. Unity
				// copies such objects by serialization, giving the copy its own lists.
				var copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone;
			EngineHost.suspend++;
			try
			{
				clone = CloneTree(srcGo, map);
				foreach (var kv in map.ToArray())
					if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
				clone.name = srcGo.name + "(Clone)";
				Transform st = srcGo.transform, ct = clone.transform;
				ct.localPosition = at == null ? st.position : at.Item1;
				ct.localRotation = at == null ? st.rotation : at.Item2;
				ct.localScale = st.localScale;
			}
			finally { EngineHost.suspend--; }
			EngineHost.UpdateState(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, src.transform.GetType());
			g.activeSelf = src.activeSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
				if (!(c is Transform)) map[c] = g.AddComponent(c.GetType(), false);
			foreach (var child in src.transform.children)
				CloneTree(child.gameObject, map).transform.SetParentRaw(g.transform);
			return g;
		}

		static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Serialized fields: public or [SerializeField] in game types; every storable field in engine types.
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var r)) return r;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !coreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						&& !f.IsNotSerialized && !f.IsInitOnly && Storable(f.FieldType)) list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		static bool Storable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Storable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
				&& t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			// A null field stays null in the clone. Unity's serializer has no null for a
			// [Serializable] class field, so there the clone gets a fresh instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList l)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (v.GetType().Assembly == typeof(Object).Assembly && v.GetType().IsValueType) return v;
			var copy = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
