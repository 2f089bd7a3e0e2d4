/*
 * File helpers for the licence and debug folders; every failure throws and is reported by the
 * caller.
 */
using System.IO;
using System.Linq;

namespace SOLNOTEC.Support
{
    public static class SOLNOTECFile
    {
        public static void EnsureDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The names, without their folder, of the files in folder that match pattern.
        /// </summary>
        public static string[] List(string folder, string pattern)
        {
            return Directory.GetFiles(folder, pattern).Select(Path.GetFileName).ToArray();
        }

        public static bool Exists(string folder, string name)
        {
            return File.Exists(Path.Combine(folder, name));
        }

        /// <summary>
        /// Writes to a temporary file beside the target, then moves it into place, so a reader
        /// never sees a half-written file.
        /// </summary>
        public static void WriteAtomic(string folder, string name, string text)
        {
            var path = Path.Combine(folder, name);
            var temp = path + ".tmp";

            File.WriteAllText(temp, text);
            File.Move(temp, path, true);
        }

        public static void Delete(string folder, string name)
        {
            File.Delete(Path.Combine(folder, name));
        }
    }
}
