/*
 * Builds a fake sysfs with two USB serial ports and one on-board serial port. It then checks that
 * SearchCom.GetMeanCOM maps a vendor and product id pair to the matching /dev path, or to null.
 */
using Hidpanel.COM;
using Xunit;

namespace Hidpanel.Tests
{
    public class SearchComTests
    {
        [Fact]
        public void GetMeanComGivesThePathOfThePortWithBothIds()
        {
            const string usb = "sys/devices/pci0000:00/usb1/";
            // The id files sit two directories above ttyUSB0's device target but only one above
            // ttyACM0's, and ttyS0 has none, so the lookup must handle both depths.
            using (new Tree()
                .Write(usb + "1-1/idVendor", "1a86\n").Write(usb + "1-1/idProduct", "7523\n")
                .Link(usb + "1-1/1-1:1.0/ttyUSB0/tty/ttyUSB0/device", usb + "1-1/1-1:1.0/ttyUSB0")
                .Link("sys/class/tty/ttyUSB0", usb + "1-1/1-1:1.0/ttyUSB0/tty/ttyUSB0")
                .Write(usb + "1-2/idVendor", "1a86\n").Write(usb + "1-2/idProduct", "7584\n")
                .Link(usb + "1-2/1-2:1.0/tty/ttyACM0/device", usb + "1-2/1-2:1.0")
                .Link("sys/class/tty/ttyACM0", usb + "1-2/1-2:1.0/tty/ttyACM0")
                .Link("sys/devices/platform/serial8250/tty/ttyS0/device", "sys/devices/platform/serial8250")
                .Link("sys/class/tty/ttyS0", "sys/devices/platform/serial8250/tty/ttyS0"))
            {
                // The ids are passed in upper case while the files hold lower case, so matching
                // must ignore case.
                Assert.Equal("/dev/ttyACM0", SearchCom.GetMeanCOM("1A86", "7584"));
                Assert.Equal("/dev/ttyUSB0", SearchCom.GetMeanCOM("1A86", "7523"));
                Assert.Null(SearchCom.GetMeanCOM("1A86", "5523"));
            }
        }
    }
}
