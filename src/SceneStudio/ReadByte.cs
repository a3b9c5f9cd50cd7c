using System;
using System.IO;

namespace SceneStudio
{
    /// <summary>
    /// Reads a whole project file as bytes, from a plain path or a file:// address.
    /// </summary>
    public class ReadByte : Singleton<ReadByte>
    {
        public byte[] GetBytes(string path)
        {
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                path = new Uri(path).LocalPath;
            return File.ReadAllBytes(path);
        }
    }
}
