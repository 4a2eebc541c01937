// Stand-in for the AlphaFS file system library (Alphaleonis.Win32.Filesystem), whose served
// build calls kernel32 and cannot run under Mono on Linux. Only the members BackupLibrary2 calls
// are here; each hands on to System.IO. As AlphaFS does on Windows, it accepts a \\?\ prefix on
// the paths it is given and returns the given folder joined with '\' to the entries below it.
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using IO = System.IO;

namespace Alphaleonis.Win32.Filesystem
{
    public static class Directory
    {
        public static bool Exists(string path) { return IO.Directory.Exists(Path.Plain(path)); }

        public static IO.DirectoryInfo CreateDirectory(string path) { return IO.Directory.CreateDirectory(Path.Plain(path)); }

        public static string[] GetDirectories(string path) { return GetDirectories(path, "*", SearchOption.TopDirectoryOnly); }

        public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            string dir = Path.Plain(path);
            return IO.Directory.GetDirectories(dir, searchPattern, searchOption).Select(d => Path.Joined(dir, d)).ToArray();
        }

        public static string[] GetFiles(string path) { return GetFiles(path, "*", SearchOption.TopDirectoryOnly); }

        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            string dir = Path.Plain(path);
            return IO.Directory.GetFiles(dir, searchPattern, searchOption).Select(f => Path.Joined(dir, f)).ToArray();
        }
    }

    public static class File
    {
        public static bool Exists(string path) { return IO.File.Exists(Path.Plain(path)); }

        public static FileStream Create(string path) { return IO.File.Create(Path.Plain(path)); }

        public static FileStream OpenRead(string path) { return IO.File.OpenRead(Path.Plain(path)); }

        public static FileSecurity GetAccessControl(string path, AccessControlSections includeSections) { return IO.File.GetAccessControl(Path.Plain(path), includeSections); }

        public static void SetAccessControl(string path, FileSecurity fileSecurity) { IO.File.SetAccessControl(Path.Plain(path), fileSecurity); }

        public static FileAttributes GetAttributes(string path) { return IO.File.GetAttributes(Path.Plain(path)); }

        public static void SetAttributes(string path, FileAttributes fileAttributes) { IO.File.SetAttributes(Path.Plain(path), fileAttributes); }

        public static System.DateTime GetCreationTimeUtc(string path) { return IO.File.GetCreationTimeUtc(Path.Plain(path)); }

        public static System.DateTime GetLastWriteTimeUtc(string path) { return IO.File.GetLastWriteTimeUtc(Path.Plain(path)); }

        public static void SetCreationTime(string path, System.DateTime creationTime) { IO.File.SetCreationTime(Path.Plain(path), creationTime); }

        public static void SetLastWriteTime(string path, System.DateTime lastWriteTime) { IO.File.SetLastWriteTime(Path.Plain(path), lastWriteTime); }
    }

    public class FileInfo
    {
        private readonly IO.FileInfo info;

        public FileInfo(string fileName) { info = new IO.FileInfo(Path.Plain(fileName)); }

        public long Length { get { return info.Length; } }

        public FileAttributes Attributes { get { return info.Attributes; } }
    }

    internal static class Path
    {
        private const string LongPathPrefix = @"\\?\";

        /// <summary>The path without the long path prefix, which System.IO does not take here.</summary>
        internal static string Plain(string path)
        {
            while (path.StartsWith(LongPathPrefix))
                path = path.Substring(LongPathPrefix.Length);
            return path;
        }

        /// <summary>The folder as given, then '\' and the entry's path below it, '\'-joined.</summary>
        internal static string Joined(string dir, string entry)
        {
            string below = entry.Substring(dir.Length).TrimStart('/', '\\').Replace('/', '\\');
            return dir.TrimEnd('/', '\\') + "\\" + below;
        }
    }
}
