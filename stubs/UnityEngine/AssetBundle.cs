// Stand-in for Unity's AssetBundle and its download cache (Caching, used by WWW.LoadFromCacheOrDownload).
// A bundle is a plain zip archive of resource files: Load(name) answers the file of that name (without its
// extension) as a TextAsset when it is text, else null (no art or sound). The cache keeps each downloaded
// bundle as a file per URL and version in the "Bundles" folder of Application.temporaryCachePath.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
		readonly Dictionary<string, byte[]> texts = new Dictionary<string, byte[]>();

		/// <summary>Reads the archive; bytes that are not a zip make an empty bundle.</summary>
		internal AssetBundle(byte[] archive)
		{
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(archive), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (System.Array.IndexOf(textExtensions, Path.GetExtension(entry.Name).ToLowerInvariant()) < 0) continue;
						MemoryStream content = new MemoryStream();
						using (Stream stream = entry.Open()) stream.CopyTo(content);
						texts[Path.GetFileNameWithoutExtension(entry.Name)] = content.ToArray();
					}
			}
			catch (InvalidDataException)
			{
				Debug.Log("AssetBundle: not an archive");
			}
		}

		public Object Load(string name)
		{
			byte[] content;
			if (!texts.TryGetValue(name, out content)) return null;
			TextAsset asset = new TextAsset(content);
			asset.name = name;
			return asset;
		}
	}

	public static class Caching
	{
		public static int expirationDelay { get; set; }
		public static long maximumAvailableDiskSpace { get; set; }

		static string Folder
		{
			get
			{
				string folder = Path.Combine(Application.temporaryCachePath, "Bundles");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		public static long spaceOccupied
		{
			get
			{
				long size = 0;
				foreach (string file in Directory.GetFiles(Folder)) size += new FileInfo(file).Length;
				return size;
			}
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(FileOf(url, version)); }

		/// <summary>The cache file of a URL and version.</summary>
		internal static string FileOf(string url, int version)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(url));
			return Path.Combine(Folder, System.Convert.ToHexString(hash, 0, 8) + "_" + version);
		}
	}
}
