/*
 * Writes a debug message as one line to standard console output.
 */
using System;

namespace Hidpanel.debug
{
    class Debuglog
    {
        public static void Log(String msg) {
            Console.WriteLine(msg);
        }
    }
}
