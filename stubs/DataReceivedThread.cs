// Stand-in for the event thread that .NET Framework runs for a SerialPort and Mono lacks (Mono
// never raises DataReceived): while the port is open, it raises the port's own DataReceived
// whenever bytes wait to be read, so the port's handlers run as they do on Windows.
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace Stubs
{
    public static class DataReceivedThread
    {
        public static void Start(SerialPort port)
        {
            MethodInfo raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            object chars = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
            Thread thread = new Thread(() =>
            {
                while (port.IsOpen)
                {
                    int waiting;
                    try
                    {
                        waiting = port.BytesToRead;
                    }
                    catch (Exception)
                    {
                        // The port was closed between the two checks.
                        return;
                    }
                    if (waiting > 0)
                    {
                        raise.Invoke(port, new[] { chars });
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
