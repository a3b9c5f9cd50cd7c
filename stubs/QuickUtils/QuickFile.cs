// Stand-in for QuickUtils' file and path helpers over System.IO.
using System;
using System.IO;

namespace QuickUtils
{
    public static class QuickFile
    {
        // Whole file as UTF-8 text, or null when it cannot be read.
        public static string ReadFile(string path)
        {
            try { return File.ReadAllText(path, System.Text.Encoding.UTF8); }
            catch (Exception e) { UnityEngine.Debug.LogWarning("QuickFile.ReadFile " + path + ": " + e.Message); return null; }
        }
    }

    public static class QuickPath
    {
        public static string GetDirectoryName(string path) { return System.IO.Path.GetDirectoryName(path); }

        public static string GetFileName(string path) { return System.IO.Path.GetFileName(path); }

        // Files under root matching pattern (with subfolders when recursive); none when root is missing.
        public static string[] SearchFiles(string root, bool recursive, string pattern)
        {
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return new string[0];
            var files = Directory.GetFiles(root, string.IsNullOrEmpty(pattern) ? "*" : pattern,
                recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }
    }
}
