// Stand-in for Unity's Resources and TextAsset. Resources.Load reads files under the
// Resources root folder: text files become TextAssets, "<name>.texture" files ("width height") blank
// textures; other assets ("<name>.asset") and views (GameObjects) come from LoadAsset and LoadView (Views.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The first of the Resources folders.</summary>
		public static string Root { get { return Roots[0]; } }

		/// <summary>
		/// The folders TELRETO_RESOURCES lists (separated as in PATH; a file is taken from the first that
		/// holds it, so a locale's folder can lay its few files over the common one), else the first
		/// "Resources" folder found walking up from the current directory, then from the program's folder.
		/// </summary>
		public static string[] Roots
		{
			get
			{
				string roots = Environment.GetEnvironmentVariable("TELRETO_RESOURCES");
				if (!string.IsNullOrEmpty(roots))
					return Array.ConvertAll(roots.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries), Path.GetFullPath);
				return new string[] { FindRoot() };
			}
		}

		/// <summary>The file under the first root that holds it (the path under the first root when none does).</summary>
		internal static string Find(string path)
		{
			foreach (string root in Roots)
				if (File.Exists(Path.Combine(root, path)) || Directory.Exists(Path.Combine(root, path))) return Path.Combine(root, path);
			return Path.Combine(Root, path);
		}

		static string FindRoot()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo directory = new DirectoryInfo(start); directory != null; directory = directory.Parent)
				{
					string candidate = Path.Combine(directory.FullName, "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		/// <summary>The asset at the path (without extension) under the root, or null. The same path gives the same object.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset) && !Object.IsNull(asset)) return asset;
			asset = null;
			foreach (string extension in textExtensions)
				if (File.Exists(Find(path + extension)))
				{
					asset = new TextAsset(File.ReadAllBytes(Find(path + extension)));
					asset.name = Path.GetFileName(path);
					break;
				}
			if ((object)asset == null && File.Exists(Find(path + ".texture")))
			{
				// A blank texture of the size the file gives ("width height"), as the art stays blank.
				string[] size = File.ReadAllText(Find(path + ".texture")).Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				asset = new Texture2D(int.Parse(size[0]), int.Parse(size[1]));
				asset.name = Path.GetFileName(path);
			}
			if ((object)asset == null) asset = LoadAsset(path);
			if ((object)asset == null) asset = LoadView(path);
			if ((object)asset == null) return null;
			loaded[path] = asset;
			return asset;
		}

		/// <summary>A GameObject outside the scene, as a loaded prefab: no Awake/Update, not found by Find; Instantiate makes a live copy.</summary>
		public static GameObject NewAssetObject(string name) { return new GameObject(name, true); }

		public static Object Load(string path, Type type)
		{
			Object asset = Load(path);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>Every asset directly in the folder.</summary>
		public static Object[] LoadAll(string path)
		{
			List<Object> assets = new List<Object>();
			string folder = Find(path);
			if (!Directory.Exists(folder)) return assets.ToArray();
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(folder))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (names.Contains(name)) continue;
				names.Add(name);
				Object asset = Load(path.TrimEnd('/') + "/" + name);
				if ((object)asset != null) assets.Add(asset);
			}
			return assets.ToArray();
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			if (type != typeof(Font)) return null;
			Font font = new Font();
			font.name = path;
			return font;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			loaded.Clear();
			AsyncOperation operation = new AsyncOperation();
			operation.isDone = true;
			return operation;
		}

		internal static void Reset() { loaded.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] content;

		internal TextAsset(byte[] content) { this.content = content; }

		public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text); }

		/// <summary>The content read as UTF-8 (a byte order mark is dropped).</summary>
		public string text { get { return new StreamReader(new MemoryStream(content), Encoding.UTF8, true).ReadToEnd(); } }

		public override string ToString() { return text; }
	}
}
