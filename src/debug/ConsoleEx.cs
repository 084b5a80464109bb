/*
 * Wraps the kernel32 AllocConsole and FreeConsole calls, which create and release a console, and
 * holds a static logshow flag that starts true.
 */
using System.Runtime.InteropServices;

namespace Hidpanel.debug
{
    internal class ConsoleEx
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool AllocConsole();
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool FreeConsole();
        public static bool logshow = true;
    }
}
