/*
 * Disk helpers for archive paths: free and total space of the drive holding a path, folder size,
 * recursive deletion, a write probe, and a bytes-to-gigabytes conversion. Both space queries
 * resolve the drive through DriveOf, so they throw InvalidOperationException from First when no
 * ready drive root is a prefix of the full path.
 */
using System;
using System.IO;
using System.Linq;

namespace JALTEVIK.BusinessLogic.Helpers
{
    public static class DriveHelper
    {
        public static long GetFreeSpaceOnDrive(string path)
        {
            return DriveOf(path).AvailableFreeSpace;
        }

        public static long GetTotalSpaceOnDrive(string path)
        {
            return DriveOf(path).TotalSize;
        }

        /// <summary>The bytes of the files in the folder and below; 0 when it does not exist.</summary>
        public static long FolderSize(string path)
        {
            if (!Directory.Exists(path))
            {
                return 0;
            }
            return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        public static void DeleteDirectory(string path)
        {
            Directory.Delete(path, true);
        }

        public static bool IsDirectoryWritable(string path)
        {
            try
            {
                // The probe name is a new Guid in "N" form, 32 hex digits. Any failure to create
                // or delete the probe file, including a folder that does not exist, makes the
                // method return false.
                var probe = Path.Combine(path, Guid.NewGuid().ToString("N"));
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // The ready drive whose root is the longest start of the full path.
        private static DriveInfo DriveOf(string path)
        {
            var fullPath = Path.GetFullPath(path);
            // On a path such as /mnt/data/x with ready roots / and /mnt/data, both roots match,
            // and ordering by length picks /mnt/data.
            return DriveInfo.GetDrives()
                .Where(d => d.IsReady && fullPath.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .First();
        }
    }

    public static class ConvertHelper
    {
        public static double BytesToGigabytes(long bytes)
        {
            // Divides by 1024 three times, so 1073741824 bytes gives 1.0.
            return bytes / 1024.0 / 1024.0 / 1024.0;
        }
    }
}
