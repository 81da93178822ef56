// Stand-in for the Java class File reached through AndroidJavaObject: a path on this machine and its partition's free space.
using System.IO;

namespace UnityEngine.AndroidReplacements
{
    public sealed class File
    {
        readonly string _path;

        public File(string pathname) { _path = pathname ?? string.Empty; }

        // Like Java: a relative path is resolved against the working folder, without canonicalising it.
        public string getAbsolutePath()
        {
            if (_path.Length == 0) return Directory.GetCurrentDirectory();
            return Path.IsPathRooted(_path) ? _path : Path.Combine(Directory.GetCurrentDirectory(), _path);
        }

        // Unallocated bytes on the partition holding the path; 0 when the path names nothing, as in Java.
        public long getFreeSpace()
        {
            string path = getAbsolutePath();
            if (_path.Length == 0 || !Directory.Exists(path) && !System.IO.File.Exists(path)) return 0;
            try { return new DriveInfo(path).TotalFreeSpace; }
            catch (IOException) { return 0; }
            catch (System.ArgumentException) { return 0; }
            catch (System.UnauthorizedAccessException) { return 0; }
        }
    }
}
