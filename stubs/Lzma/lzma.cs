// Stand-in for the lzma (7-Zip) plug-in: real 7z extraction through SharpCompress; progress[0] counts the files written so far.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors.LZMA;

public static class lzma
{
    // Set by the app at start; this stand-in needs no temporary folder of its own.
    public static string persitentDataPath;
    // Number of files (directories left out) found by the last get7zInfo.
    public static int trueTotalFiles;
    // Names of those files, as the archive holds them, found by the last get7zInfo.
    public static List<string> ninfo = new List<string>();

    // Total unpacked size of the archive's files, or -1 if it cannot be read.
    public static long get7zInfo(string filePath, string tempPath = null, byte[] FileBuffer = null)
    {
        try
        {
            using (var archive = ArchiveFactory.Open(filePath, null))
            {
                var files = archive.Entries.Where(e => !e.IsDirectory).ToList();
                trueTotalFiles = files.Count;
                ninfo = files.Select(e => e.Key).ToList();
                return files.Sum(e => e.Size);
            }
        }
        catch (Exception) { trueTotalFiles = 0; ninfo = new List<string>(); return -1; }
    }

    public static long get7zSize(string filePath, string tempPath = null, string fileName = null, byte[] FileBuffer = null)
    {
        try
        {
            using (var archive = ArchiveFactory.Open(filePath, null))
                return archive.Entries.Where(e => !e.IsDirectory && (fileName == null || e.Key == fileName)).Sum(e => e.Size);
        }
        catch (Exception) { return -1; }
    }

    // Writes the file LZMA-compressed (.lzma: 5 property bytes, the 8-byte size, the stream); 1 when written, -2 when not.
    public static int LzmaUtilEncode(string inFile, string outFile)
    {
        try
        {
            using (var input = File.OpenRead(inFile))
            using (var output = File.Create(outFile))
            {
                var encoder = new LzmaStream(new LzmaEncoderProperties(), false, output);
                output.Write(encoder.Properties, 0, encoder.Properties.Length);
                output.Write(BitConverter.GetBytes(input.Length), 0, 8);
                input.CopyTo(encoder);
                encoder.Dispose();
            }
            return 1;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("lzma: " + inFile + ": " + e.Message);
            return -2;
        }
    }

    // Returns 1 when every file is written, -1 when the archive is missing, -2 when it cannot be read or written.
    // Folders inside the archive are always kept; largeFiles and fullPaths change nothing here.
    public static int doDecompress7zip(string filePath, string exctractionPath, int[] progress, bool largeFiles = false, bool fullPaths = false)
    {
        if (!File.Exists(filePath)) return -1;
        try
        {
            Directory.CreateDirectory(exctractionPath);
            if (progress != null && progress.Length > 0) progress[0] = 0;
            using (var archive = ArchiveFactory.Open(filePath, null))
                foreach (var entry in archive.Entries.Where(e => !e.IsDirectory))
                {
                    entry.WriteToDirectory(exctractionPath, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                    if (progress != null && progress.Length > 0) progress[0]++;
                }
            return 1;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("lzma: " + filePath + ": " + e.Message);
            return -2;
        }
    }
}
