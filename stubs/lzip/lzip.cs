/*
 * Stands in for the native zip plugin lzip (a compiled plugin, not in the source).
 * Only compressDir is here; the work is handed on to System.IO.Compression.
 */
using System;
using System.IO;
using System.IO.Compression;

#pragma warning disable CS8981 // the plugin's class name is lower case
public static class lzip
{
    /// <summary>
    /// Zips every file under sourceDir into zipArchive, replacing any file already there.
    /// levelOfCompression runs 0 (store) to 9 (smallest). includeRoot puts the folder itself
    /// at the top of the archive. If progress is given, progress[0] receives the number of
    /// files written. The last flag is accepted and ignored (the project passes false).
    /// Returns 1 on success, 0 if sourceDir does not exist, -1 if writing the archive failed.
    /// </summary>
    public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive,
        bool includeRoot = false, int[] progress = null, bool otherFlag = false)
    {
        if (string.IsNullOrEmpty(sourceDir) || !Directory.Exists(sourceDir))
        {
            return 0;
        }

        CompressionLevel level;
        if (levelOfCompression <= 0)
        {
            level = CompressionLevel.NoCompression;
        }
        else if (levelOfCompression <= 3)
        {
            level = CompressionLevel.Fastest;
        }
        else if (levelOfCompression <= 8)
        {
            level = CompressionLevel.Optimal;
        }
        else
        {
            level = CompressionLevel.SmallestSize;
        }

        try
        {
            if (File.Exists(zipArchive))
            {
                File.Delete(zipArchive);
            }
            ZipFile.CreateFromDirectory(sourceDir, zipArchive, level, includeRoot);
            if (progress != null && progress.Length > 0)
            {
                progress[0] = Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories).Length;
            }
            return 1;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
