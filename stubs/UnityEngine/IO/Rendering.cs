// Stand-in for Unity's renderers, sprites, textures, materials, TextMesh, Animator, ParticleSystem and audio:
// they keep their settings and report sizes and timings; nothing is drawn, animated or heard.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; }
		internal Texture2D() : this(100, 100) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
		}
		Color[] P { get { return pixels ?? (pixels = new Color[width * height]); } }
		public Color GetPixel(int x, int y) { return P[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) P[y * width + x] = c; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void Apply() { }
		// Nothing is drawn, so the screen reads as the main camera's background colour.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Camera cam = Camera.main;
			Color bg = cam != null ? cam.backgroundColor : Color.black;
			bg.a = 1f;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, bg);
		}

		// An RGBA PNG, rows stored top first with no filter.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color c = GetPixel(x, y);
						z.Write(new[] { B(c.r), B(c.g), B(c.b), B(c.a) });
					}
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new MemoryStream();
			WriteInt(ihdr, width); WriteInt(ihdr, height);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			data.CopyTo(td, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in td)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, data.Length);
			s.Write(td);
			WriteInt(s, (int)~crc);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { name = "Default-Material"; }
	}

	public class Sprite : Object
	{
		Rect _rect = new Rect(0, 0, 100, 100);
		Vector2 _pivot = new Vector2(0.5f, 0.5f);   // normalised
		float ppu = 100f;
		Texture2D tex;
		// A sprite made without a texture (a placeholder) gets a blank one of its own size.
		public Texture2D texture { get { return tex ?? (tex = new Texture2D((int)_rect.width, (int)_rect.height) { name = name }); } }
		// Local bounds in world units around the pivot.
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(_rect.width / ppu, _rect.height / ppu);
				return new Bounds(new Vector3((0.5f - _pivot.x) * size.x, (0.5f - _pivot.y) * size.y, 0), size);
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { tex = texture, _rect = rect, _pivot = pivot, ppu = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class ParticleSystemRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public override Bounds bounds
		{
			get { return sprite == null ? base.bounds : Physics2D.WorldBox(transform, sprite.bounds); }
		}
	}

	// Text size is estimated: a glyph is half as wide as a line is tall, a line is characterSize * fontSize / 10.
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				TextMesh tm = GetComponent<TextMesh>();
				if (tm == null || string.IsNullOrEmpty(tm.text)) return base.bounds;
				string[] lines = tm.text.Split('\n');
				int longest = 0;
				foreach (string l in lines) longest = Math.Max(longest, l.Length);
				float lineH = tm.characterSize * (tm.fontSize > 0 ? tm.fontSize : 13) / 10f;
				float w = longest * lineH * 0.5f, h = lines.Length * lineH;
				int col = (int)tm.anchor % 3, row = (int)tm.anchor / 3;
				var local = new Bounds(new Vector3((1 - col) * w / 2, (row - 1) * h / 2, 0), new Vector3(w, h, 0));
				return Physics2D.WorldBox(transform, local);
			}
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public int fontSize;
		public float characterSize = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public void SetTrigger(string name) { }
		public void ResetTrigger(string name) { }
	}

	// Emits nothing; a non-looping system is alive for duration + startLifetime of scaled time after it starts.
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		float startTime = -1f;
		bool playing, controlled;
		public bool loop, playOnAwake = true, enableEmission = true;
		public float duration = 1f, startLifetime = 1f;

		public bool isPlaying
		{
			get
			{
				if (!controlled && playOnAwake) { controlled = playing = true; startTime = Time.time; }
				if (playing && !loop && Time.time - startTime >= duration + startLifetime) playing = false;
				return playing;
			}
		}
		public bool IsAlive(bool withChildren = true) { return isPlaying; }
		public void Play(bool withChildren = true) { controlled = playing = true; startTime = Time.time; }
	}

	public class AudioClip : Object
	{
		public float length { get; } = 1f;
	}

	// isPlaying holds from Play until Stop, or until the clip's length of unscaled time has gone (never when looping).
	public class AudioSource : Behaviour
	{
		float endTime;
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying
		{
			get { return playing && (loop || Time.realtimeSinceStartup < endTime); }
		}
		public void Play()
		{
			playing = true;
			endTime = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
		}
		public void Stop() { playing = false; }
		// As in the engine: a "One shot audio" object plays the clip there and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip != null ? clip.length : 0f);
		}
	}
}
