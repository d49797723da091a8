/*
 * Stores text files named by key under Application.persistentDataPath; a missing file reads as
 * null, and saving overwrites any earlier file.
 */
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Wind.Utils
{
    public static class FileUtils
    {
        public static string ReadData(string key)
        {
            var path = Path.Combine(Application.persistentDataPath, key);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public static void SaveData(string key, string data)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, key), data);
        }
    }
}
