// Stand-in for the Unity engine: renderers, sprites, textures with real pixels, meshes, the camera, the cursor, the screen and the animator.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object {
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32 }

	public class Texture2D : Texture {
		Color[] _Pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		Color[] pixels { get { return _Pixels ?? (_Pixels = new Color[width * height]); } }

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// The mip level is ignored and the full texture comes back, unlike Unity, which returns
		/// the pixels of that mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }

		// A block, row by row from its bottom left corner.
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			Check(x, y, blockWidth, blockHeight);
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) { Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth); }
			return block;
		}

		public void SetPixels(Color[] colors) {
			if (colors.Length != width * height) { throw new ArgumentException("SetPixels: wrong number of pixels"); }
			colors.CopyTo(pixels, 0);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			Check(x, y, blockWidth, blockHeight);
			for (int j = 0; j < blockHeight; j++) { Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth); }
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		/// <summary>
		/// Does nothing in this stub, since pixels are read straight from the array; Unity uploads
		/// the pixel changes to the GPU here.
		/// </summary>
		public void Apply() { }

		void Check(int x, int y, int w, int h) {
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height) {
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot and pixelsPerUnit are ignored in this stub, while Unity uses them to place and
		/// size the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { texture = texture, rect = rect, name = texture.name };
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public void Clear() {
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component {
		Mesh _Mesh;
		public Mesh mesh { get { return _Mesh ?? (_Mesh = new Mesh()); } set { _Mesh = value; } }
	}

	// Orthographic only.
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public Color backgroundColor;
		Rect? _PixelRect;

		public Rect pixelRect {
			get { return _PixelRect ?? new Rect(0, 0, Screen.width, Screen.height); }
			set { _PixelRect = value; }
		}

		/// <summary>
		/// The first active object with a Camera is returned here, with no tag or enabled check;
		/// Unity returns the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in PlayerLoop.objects) {
					Camera c = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
					if (c != null) { return c; }
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Rect r = pixelRect;
			float unit = r.height / 2 / orthographicSize;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - r.x - r.width / 2) / unit, c.y + (p.y - r.y - r.height / 2) / unit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Rect r = pixelRect;
			float unit = r.height / 2 / orthographicSize;
			Vector3 c = transform.position;
			return new Vector3(r.x + r.width / 2 + (p.x - c.x) * unit, r.y + r.height / 2 + (p.y - c.y) * unit, p.z - c.z);
		}
	}

	public enum CursorMode { Auto }

	public static class Cursor {
		// The stand-in's record: the texture last set.
		public static Texture2D current { get; internal set; }

		/// <summary>
		/// Only the texture is kept; the hotspot and mode are ignored, and no cursor is shown, as
		/// Unity would do.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { current = texture; }
	}

	public static class Screen {
		public static int width { get; internal set; } = 800;
		public static int height { get; internal set; } = 600;
	}

	// Holds its parameters; a clip given by the scene starts when its bool turns true (or at once, without one)
	// and sends its end message when its length has passed.
	public class Animator : Behaviour {
		[Serializable]
		class Clip {
			public string Parameter;
			public float Length;
			public string EndMessage;
			public float StartTime = -1;
			public bool Done;
		}

		[NonSerialized]
		readonly Dictionary<string, bool> _Bools = new Dictionary<string, bool>();
		Clip[] _Clips = new Clip[0];

		public void SetBool(string name, bool value) { _Bools[name] = value; }
		public bool GetBool(string name) { return _Bools.TryGetValue(name, out bool v) && v; }

		// For the scene: a clip of this length, played while the bool is true, that sends this message at its end.
		public void AddClip(string parameter, float length, string endMessage) {
			Array.Resize(ref _Clips, _Clips.Length + 1);
			_Clips[_Clips.Length - 1] = new Clip { Parameter = parameter, Length = length, EndMessage = endMessage };
		}

		internal void Tick() {
			if (!enabled) { return; }
			foreach (Clip clip in _Clips) {
				bool on = clip.Parameter == null || GetBool(clip.Parameter);
				if (!on) {
					clip.StartTime = -1;
					clip.Done = false;
				} else if (clip.StartTime < 0 && !clip.Done) {
					clip.StartTime = Time.time;
				} else if (clip.StartTime >= 0 && Time.time >= clip.StartTime + clip.Length) {
					clip.StartTime = -1;
					clip.Done = true;
					if (clip.EndMessage != null) { gameObject.SendMessage(clip.EndMessage); }
				}
			}
		}
	}
}
