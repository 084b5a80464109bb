/*
 * Creates a temporary root under the system temp folder and builds fake /proc and /sys files in
 * it. Write and Link return the same Tree, so a test can chain its whole layout in one expression.
 * HIDPANEL_ROOT belongs to the whole process, so only one Tree can be active at a time.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Hidpanel.Tests
{
    /// <summary>
    /// A folder of /proc and /sys files that HIDPANEL_ROOT points at while a test runs.
    /// </summary>
    public sealed class Tree : IDisposable
    {
        /// <summary>
        /// A random name keeps each tree apart from those of other tests and runs.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Tree()
        {
            Environment.SetEnvironmentVariable("HIDPANEL_ROOT", Root);
        }

        /// <summary>
        /// Paths are relative to Root. Missing parent directories are created first and an existing
        /// file is overwritten, which lets a test rewrite a file between reads.
        /// </summary>
        public Tree Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, path)));
            File.WriteAllText(Path.Combine(Root, path), text);
            return this;
        }

        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        public Tree Link(string path, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, path)));
            // Both the link and its target are placed under Root, so the link is absolute and
            // points inside the tree. The libc symlink call ties this to a Unix system.
            symlink(Path.Combine(Root, target), Path.Combine(Root, path));
            return this;
        }

        public void Dispose()
        {
            // Clears the variable, then deletes the tree recursively.
            Environment.SetEnvironmentVariable("HIDPANEL_ROOT", null);
            Directory.Delete(Root, true);
        }
    }
}
