// Stand-in for Unity's uGUI pieces the game and its host touch: Text, Image, Button, RectTransform,
// CanvasRenderer, and UnityEvent/UnityAction. Nothing is laid out or drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine
{
	// Anchors are taken as the parent's centre, so anchoredPosition is the local x, y.
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public class CanvasRenderer : Component
	{
		float alpha = 1f;
		public void SetAlpha(float a) { alpha = a; }
		public float GetAlpha() { return alpha; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { }

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
	}
}
