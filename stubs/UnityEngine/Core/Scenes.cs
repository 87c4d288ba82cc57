// Stand-in for UnityEngine.SceneManagement, Resources, the Inspector attributes, Physics.gravity and the Android bridge.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			int i = EngineHost.activeScene;
			return new Scene { name = i < 0 ? "" : EngineHost.scenes[i].Key };
		}
		public static void LoadScene(string sceneName) { EngineHost.QueueLoad(EngineHost.SceneIndex(sceneName)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.QueueLoad(EngineHost.SceneIndex(sceneName)); }
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		static readonly HashSet<string> placeholderTypes = new HashSet<string> { "Sprite", "AudioClip", "Texture2D", "Material", "TextAsset" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (!EngineHost.resourceCache.TryGetValue(path, out o) && EngineHost.resources.TryGetValue(path, out var make))
				EngineHost.resourceCache[path] = o = make();
			if (systemTypeInstance.IsInstanceOfType(o)) return o;
			// A missing asset of one of these five types, or a stored one of another type, gives
			// an empty placeholder named after the last path segment and cached per type and path,
			// unlike Unity, which returns null.
			if (!placeholderTypes.Contains(systemTypeInstance.Name)) return null;
			string key = systemTypeInstance.Name + ":" + path;
			if (!EngineHost.resourceCache.TryGetValue(key, out o))
			{
				o = (Object)Activator.CreateInstance(systemTypeInstance, true);
				o.name = path.Substring(path.LastIndexOf('/') + 1);
				EngineHost.resourceCache[key] = o;
			}
			return o;
		}
		/// <summary>
		/// Nothing is unloaded here, and the operation comes back already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
	}

	// No Java VM runs here: classes, fields and calls find nothing.
	public class AndroidJavaObject
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
