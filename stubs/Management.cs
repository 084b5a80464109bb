// Stand-in for WMI's System.Management, whose Mono build throws NotImplementedException, with only
// the members that SearchCom calls. "select * from Win32_SerialPort" lists this machine's USB serial
// ports from /sys/class/tty, under the same HIDPANEL_ROOT as the sensor replacement.
using OpenHardwareMonitor.Hardware;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        [DllImport("libc")]
        private static extern IntPtr realpath(string path, StringBuilder resolved);

        /// <summary>
        /// Each tty whose device has a USB parent with idVendor and idProduct is one serial port.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection ports = new ManagementObjectCollection();
            string ttys = Computer.PathOf("sys/class/tty");
            if (!_query.EndsWith("Win32_SerialPort") || !Directory.Exists(ttys))
            {
                return ports;
            }
            foreach (string tty in Directory.GetFileSystemEntries(ttys).OrderBy(t => t))
            {
                StringBuilder device = new StringBuilder(4096);
                string usb = realpath(Path.Combine(tty, "device"), device) == IntPtr.Zero ? null : device.ToString();
                while (usb != null && !(File.Exists(Path.Combine(usb, "idVendor")) && File.Exists(Path.Combine(usb, "idProduct"))))
                {
                    usb = Path.GetDirectoryName(usb);
                }
                if (usb != null)
                {
                    string vid = File.ReadAllText(Path.Combine(usb, "idVendor")).Trim().ToUpper();
                    string pid = File.ReadAllText(Path.Combine(usb, "idProduct")).Trim().ToUpper();
                    ManagementObject port = new ManagementObject();
                    port.Properties["DeviceID"] = new PropertyData { Value = "/dev/" + Path.GetFileName(tty) };
                    port.Properties["PNPDeviceID"] = new PropertyData { Value = "USB\\VID_" + vid + "&PID_" + pid + "\\" + Path.GetFileName(usb) };
                    ports.Add(port);
                }
            }
            return ports;
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : List<ManagementObject> { }

    public class ManagementObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    public class PropertyDataCollection : Dictionary<string, PropertyData> { }

    public class PropertyData
    {
        public object Value { get; set; }
    }
}
