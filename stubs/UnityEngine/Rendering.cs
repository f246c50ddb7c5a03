// Stand-in for Unity's rendering types: Camera (an orthographic mapping between screen and world),
// renderers, materials, shaders, textures (a pixel array), meshes and fonts. They keep their values
// and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public int cullingMask { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; }
		public float nearClipPlane { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }

		public Camera()
		{
			cullingMask = -1;
			// Unity creates a camera as a perspective one with orthographicSize 5; this stub
			// starts orthographic with size 1, and its screen mappings below rely on those values.
			orthographic = true;
			orthographicSize = 1f;
			nearClipPlane = 0.3f;
		}

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera camera in allCameras)
					if (camera.gameObject.tag == "MainCamera") return camera;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		/// <summary>The enabled cameras on active objects of the scene.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Object found in FindObjectsOfType(typeof(Camera)))
					if (((Camera)found).enabled) cameras.Add((Camera)found);
				return cameras.ToArray();
			}
		}

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		/// <summary>
		/// Draws nothing; Unity's Render draws the camera's view into its target.
		/// </summary>
		public void Render() { }

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			// The mapping is always orthographic, even when orthographic is false; Unity uses a
			// perspective projection in that case.
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * HalfWidth, (position.y / Screen.height * 2f - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / HalfWidth + 1f) * 0.5f * Screen.width, (local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 screen = WorldToScreenPoint(position);
			return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(new Vector3(position.x * Screen.width, position.y * Screen.height, 0f));
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; }
		public Material material { get; set; }
		/// <summary>
		/// Both properties share one field here; Unity's material getter gives the renderer its own
		/// copy of the shared material.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }

		public Renderer() { enabled = true; }
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float startWidth { get; set; }
		public float endWidth { get; set; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Always gives a new shader named as asked; Unity's Shader.Find gives null for a name
			// it does not know.
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }

		public Material(Shader shader) { this.shader = shader; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>A texture holding its pixels; nothing is read from the screen and PNG encoding gives no bytes.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[Math.Max(0, width * height)];
		}

		/// <summary>
		/// A pixel outside the texture reads as Color.clear here; Unity clamps or repeats the
		/// coordinates by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return Inside(x, y) ? pixels[y * width + x] : Color.clear; }

		public void SetPixel(int x, int y, Color color)
		{
			if (Inside(x, y)) pixels[y * width + x] = color;
		}

		bool Inside(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		public void Apply() { }

		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector3[] normals { get; set; }
		public Vector4[] tangents { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Color[] colors { get; set; }
		public Color32[] colors32 { get; set; }

		public void Clear()
		{
			vertices = null;
			normals = null;
			tangents = null;
			uv = null;
			triangles = null;
			colors = null;
			colors32 = null;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public struct CharacterInfo
	{
		public float width;
	}

	/// <summary>A font: every character is half the font size wide.</summary>
	public class Font : Object
	{
		public Material material { get; set; }

		public void RequestCharactersInTexture(string characters, int size) { }

		public bool GetCharacterInfo(char character, out CharacterInfo info, int size)
		{
			info = new CharacterInfo();
			info.width = size * 0.5f;
			return true;
		}
	}

	/// <summary>
	/// Layers by name: Unity's built-in ones, the game's own as its project numbers them (Tile 8, Hero 9, Enemy 10,
	/// Item 11, Barrier 12, Box 13, so views can name masks by number), then each new name gets the next free number.
	/// </summary>
	[System.Serializable]
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Tile", "Hero", "Enemy", "Item", "Barrier", "Box" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int index = names.IndexOf(layerName);
			if (index >= 0) return index;
			if (names.Count >= 32) return -1;
			// Unity gives -1 for a layer name the project does not define.
			names.Add(layerName);
			return names.Count - 1;
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }

		public static implicit operator LayerMask(int value)
		{
			LayerMask mask = new LayerMask();
			mask.value = value;
			return mask;
		}
	}

	/// <summary>The immediate-mode GUI: no button is ever pressed, a text area keeps its text.</summary>
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }

		public static string TextArea(Rect position, string text) { return text; }
	}
}
