/*
 * Reads and writes JSON files under Application.persistentDataPath with MiniJSON. Both methods
 * take paths relative to that folder and report most failures as null or false.
 */
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
    public static class FileCacheUtil
    {
        public static object LoadJsonFile(string jsonFilePath)
        {
            string jsonFile = Path.Combine(Application.persistentDataPath, jsonFilePath);
            if (File.Exists(jsonFile))
            {
                try
                {
                    StreamReader streamReader = File.OpenText(jsonFile);
                    StringBuilder stringBuilder = new StringBuilder(1000);
                    // Lines are joined with no separator, so line breaks are dropped; a string
                    // value that spans lines loses its break.
                    while (streamReader.Peek() >= 0)
                    {
                        stringBuilder.Append(streamReader.ReadLine());
                    }
                    streamReader.Close();
                    return MiniJSON.jsonDecode(stringBuilder.ToString());
                }
                catch (System.Exception)
                {
                    // A read or parse exception returns null, the same as a missing file, so
                    // callers cannot tell the two apart.
                    return null;
                }
            }
            return null;
        }

        public static bool SaveObjectToFile(string path, Hashtable saveObject)
        {
            string file = Path.Combine(Application.persistentDataPath, path);

            string directory = Path.GetDirectoryName(file);
            // Missing parent folders are created first; this step is outside the try, so a failure
            // here throws instead of returning false.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            try
            {
                // File.Create replaces any existing file. GetBytes emits no byte-order mark even
                // though the encoding is built with one enabled.
                var file_stream = File.Create(file);
                byte[] bytes = new UTF8Encoding(true).GetBytes(MiniJSON.jsonEncode(saveObject));
                file_stream.Write(bytes, 0, bytes.Length);
                file_stream.Close();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
