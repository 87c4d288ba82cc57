// Object-building helper of the start: what Unity's scene and prefab deserialisation does (objects, components,
// Inspector fields), plus a generic filler for unset art and sound fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Static helper for building objects from code. Every creation path ends in Go or Ui, and both
	/// record the new object in made. That lets FillMade later give placeholder values to the unset
	/// fields of just the objects built for one scene or prefab.
	/// </summary>
	public static class B
	{
		/// <summary>
		/// Holds the objects created since the last clear. Scene clears it before a build and
		/// FillMade empties it afterwards. Prefab saves and restores it around its own build, so a
		/// prefab built during a scene build neither takes nor loses the scene's pending objects.
		/// </summary>
		static readonly List<GameObject> made = new List<GameObject>();
		/// <summary>
		/// Field names that Fill skips, so a field named MyPicture keeps null even when it is a
		/// Sprite.
		/// </summary>
		static readonly HashSet<string> keepNull = new HashSet<string> { "MyPicture" };

		public static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
		{
			GameObject g = new GameObject(name);
			made.Add(g);
			// With worldPositionStays false the local transform is kept, so the localPosition set
			// next is relative to the parent, or to the world when there is no parent.
			if (parent != null) g.transform.SetParent(parent.transform, false);
			g.transform.localPosition = new Vector3(x, y, 0);
			if (!active) g.SetActive(false);
			return g;
		}

		// A visible sprite object (placeholder sprite named after it).
		public static GameObject Spr(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
		{
			GameObject g = Go(name, parent, x, y, active);
			// The sprite is loaded from Resources under "placeholder/" plus the object's own name.
			g.AddComponent<SpriteRenderer>().sprite = Sprite(name);
			return g;
		}

		// A tap target: sprite + box collider + the game's Button (click effect).
		public static GameObject Tap(string name, GameObject parent, float x, float y, float w = 1.5f, float h = 1f, bool active = true)
		{
			GameObject g = Spr(name, parent, x, y, active);
			// The collider box is w by h, centred on the object. TapName in Game taps the bounds
			// centre.
			g.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
			// global:: selects the game's own Button class, not uGUI's. RateUs and Shop call
			// ShowClickEffect on this component when the object is hit.
			g.AddComponent<global::Button>();
			return g;
		}

		// A particle effect object (ParticleSystem + Renderer).
		public static GameObject Fx(string name, GameObject parent = null, bool active = false)
		{
			GameObject g = Go(name, parent, 0, 0, active);
			g.AddComponent<ParticleSystem>();
			// A renderer is added only when adding the ParticleSystem did not already bring one,
			// which avoids a second renderer.
			if (g.GetComponent<Renderer>() == null) g.AddComponent<ParticleSystemRenderer>();
			return g;
		}

		public static GameObject Text(string name, GameObject parent, float x, float y, string text = "")
		{
			GameObject g = Go(name, parent, x, y);
			// The MeshRenderer is added first, so the TextMesh has a renderer to draw through.
			g.AddComponent<MeshRenderer>();
			g.AddComponent<TextMesh>().text = text;
			return g;
		}

		// uGUI objects (RectTransform): a plain one, a Text, a Button whose onClick calls click.
		public static GameObject Ui(string name, GameObject parent, bool active = true)
		{
			// Passing RectTransform to the constructor gives the object a RectTransform from the
			// start. No position is set, unlike Go. Ui does not go through Go, so it adds the
			// object to made itself.
			GameObject g = new GameObject(name, typeof(RectTransform));
			g.AddComponent<CanvasRenderer>();
			made.Add(g);
			if (parent != null) g.transform.SetParent(parent.transform, false);
			if (!active) g.SetActive(false);
			return g;
		}

		public static UnityEngine.UI.Text UiText(string name, GameObject parent, string text = "")
		{
			UnityEngine.UI.Text t = Ui(name, parent).AddComponent<UnityEngine.UI.Text>();
			t.text = text;
			return t;
		}

		public static GameObject UiButton(string name, GameObject parent, UnityEngine.Events.UnityAction click)
		{
			GameObject g = Ui(name, parent);
			g.AddComponent<UnityEngine.UI.Image>();
			// The listener is attached at build time. Game's "click" command fires it by invoking
			// onClick directly.
			g.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(click);
			return g;
		}

		/// <summary>
		/// Fill passes field names (with an index for array elements) as these names, so a
		/// placeholder file must match the field's name.
		/// </summary>
		public static Sprite Sprite(string name) { return Resources.Load<Sprite>("placeholder/" + name); }
		public static AudioClip Clip(string name) { return Resources.Load<AudioClip>("placeholder/" + name); }

		// Creates children for Inspector fields of c: spec "[flags]Field[:count]"; flags '*' particle effect,
		// '-' inactive. GameObject fields get a sprite child, component fields a child with that component.
		public static void Kids(Component c, params string[] specs) { KidsIn(c.gameObject, c, specs); }

		/// <summary>
		/// Example: "-LockedSprited" trims to "LockedSprited", with off true and fx false.
		/// "digits:3" on an array field makes digits0, digits1 and digits2 at x 0, 0.5 and 1.
		/// "*-Burst" is an inactive particle effect.
		/// </summary>
		public static void KidsIn(GameObject parent, Component c, params string[] specs)
		{
			foreach (string spec in specs)
			{
				string s = spec.TrimStart('*', '-');
				bool fx = spec.Contains("*"), off = spec.StartsWith("-") || spec.StartsWith("*-");
				string[] p = s.Split(':');
				// Private fields are searched too, so non-public fields can be set. A name that
				// matches no field leaves f null, and the next line throws a
				// NullReferenceException.
				FieldInfo f = c.GetType().GetField(p[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				int n = p.Length > 1 ? int.Parse(p[1]) : 1;
				Array arr = Array.CreateInstance(t, n);
				for (int i = 0; i < n; i++)
				{
					string name = f.FieldType.IsArray ? p[0] + i : p[0];
					// Particle effects sit at the origin. GameObject, SpriteRenderer and Renderer
					// fields get a visible sprite object, so the Renderer lookup below finds its
					// SpriteRenderer. Any other type gets a bare object.
					GameObject g = fx ? Fx(name, parent, !off) : (t == typeof(GameObject) || t == typeof(SpriteRenderer) || t == typeof(Renderer))
						? Spr(name, parent, i * 0.5f, 0, !off) : Go(name, parent, i * 0.5f, 0, !off);
					object v = g;
					// Transform fields take the object's transform. TextMesh fields get a
					// MeshRenderer as well. Other component types reuse a component the object
					// already has, such as the SpriteRenderer from Spr or the ParticleSystem from
					// Fx, before a new one is added.
					if (t == typeof(Transform)) v = g.transform;
					else if (t == typeof(TextMesh)) { g.AddComponent<MeshRenderer>(); v = g.AddComponent<TextMesh>(); }
					else if (t != typeof(GameObject)) v = g.GetComponent(t) ?? g.AddComponent(t);
					arr.SetValue(v, i);
				}
				// An array field receives the whole array; a single field receives element 0.
				f.SetValue(c, f.FieldType.IsArray ? arr : arr.GetValue(0));
			}
		}

		// Unity's deserialisation leaves no null arrays or strings; unset art and sounds get placeholders.
		static void Fill(GameObject g)
		{
			// Only serialized fields are filled: public ones or ones marked [SerializeField].
			// Readonly fields and keepNull names are skipped. A null string becomes "", and a null
			// Sprite or AudioClip is loaded by the field's name.
			foreach (MonoBehaviour c in g.GetComponents<MonoBehaviour>())
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || keepNull.Contains(f.Name)) continue;
					object v = f.GetValue(c);
					Type t = f.FieldType;
					if (t == typeof(string)) { if (v == null) f.SetValue(c, ""); }
					else if (t == typeof(Sprite) || t == typeof(AudioClip)) { if ((UnityEngine.Object)v == null) f.SetValue(c, Asset(t, f.Name)); }
					else if (t.IsArray && (v == null || (((Array)v).Length == 0 && (t == typeof(Sprite[]) || t == typeof(AudioClip[])))))
					{
						Type e = t.GetElementType();
						bool art = e == typeof(Sprite) || e == typeof(AudioClip);
						// Art arrays get 10 placeholders, named after the field plus an index.
						// Example: a null AudioClip[] called Sounds gets Sounds0 to Sounds9. Any
						// other null array becomes empty; a null int[] gets length 0.
						Array a = Array.CreateInstance(e, art ? 10 : 0);
						for (int i = 0; i < a.Length; i++) a.SetValue(Asset(e, f.Name + i), i);
						f.SetValue(c, a);
					}
				}
		}

		static object Asset(Type t, string name) { return t == typeof(Sprite) ? (object)Sprite(name) : Clip(name); }

		static void FillMade()
		{
			// The null test skips objects that were destroyed while the scene was being built.
			foreach (GameObject g in made.ToArray()) if (g != null) Fill(g);
			made.Clear();
		}

		public static void Scene(string name, Action build)
		{
			// Each load of the scene clears made, runs build and then fills, so only that build's
			// objects get placeholders.
			EngineHost.RegisterScene(name, () => { made.Clear(); build(); FillMade(); });
		}

		// A prefab asset built by build (in no scene; Instantiate clones it).
		public static GameObject Prefab(Func<GameObject> build)
		{
			using (EngineHost.BuildingAssets())
			{
				// The enclosing build's pending objects are set aside while the prefab is built.
				// The prefab's own objects are filled, and then the outer objects are put back so
				// the enclosing FillMade still reaches them.
				List<GameObject> outer = new List<GameObject>(made);
				made.Clear();
				GameObject g = build();
				FillMade();
				made.AddRange(outer);
				return g;
			}
		}

		public static void Res(string path, Func<GameObject> build)
		{
			// Registers a factory that builds the prefab through Prefab, which also fills the
			// prefab's objects.
			EngineHost.RegisterResource(path, () => Prefab(build));
		}
	}
}
