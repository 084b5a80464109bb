/*
 * Each test gets its own socat pair and Com from the constructor, with Com pointed at one end but
 * not started. Dispose closes both ends, stops socat and deletes the folder with its links. Start
 * opens Com and starts the DataReceivedThread pump, so a test calls it first, after any change of
 * PortName. The tests then compare the bytes read on the panel end with the expected frames and
 * write replies to move Com on.
 */
using Hidpanel.COM;
using Hidpanel.Pic;
using Stubs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Xunit;

namespace Hidpanel.Tests
{
    /// <summary>
    /// Com through a real port: one end of a socat pty pair, the test reading and replying on the
    /// other. The test process runs with stubs/bin/libptyserial.so preloaded (see README.md).
    /// </summary>
    public sealed class ComTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process _socat;
        private readonly Com _com = new Com();
        private readonly SerialPort _panel;
        private readonly List<byte[]> _replies = new List<byte[]>();

        public ComTests()
        {
            Directory.CreateDirectory(_folder);
            _socat = Process.Start("socat", "pty,raw,echo=0,link=" + _folder + "/com pty,raw,echo=0,link=" + _folder + "/panel");
            // Waits up to 100 times 50 ms, 5 s in all, for socat to make both links; if they never
            // appear, opening the panel end below fails.
            for (int i = 0; i < 100 && !(File.Exists(_folder + "/com") && File.Exists(_folder + "/panel")); i++)
            {
                Thread.Sleep(50);
            }
            _panel = new SerialPort(_folder + "/panel") { ReadTimeout = 5000 };
            _panel.Open();
            _com.PortName = _folder + "/com";
            _com.MesgEvent += mesg => { lock (_replies) _replies.Add(mesg); };
        }

        public void Dispose()
        {
            _com.Close();
            _panel.Close();
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(_folder, true);
        }

        private void Start()
        {
            _com.Start();
            DataReceivedThread.Start(_com.serialPort);
        }

        /// <summary>
        /// SerialPort.Read can return fewer bytes than asked, so this loops. A call with nothing to
        /// read throws TimeoutException after ReadTimeout, 5 s, which fails the test instead of
        /// hanging it.
        /// </summary>
        private byte[] Read(int count)
        {
            byte[] data = new byte[count];
            for (int read = 0; read < count;)
            {
                read += _panel.Read(data, read, count - read);
            }
            return data;
        }

        /// <summary>
        /// The two bytes are ASCII OK, the reply that Com waits for after the window and after each
        /// packet.
        /// </summary>
        private void Reply()
        {
            _panel.Write(new byte[] { 0x4F, 0x4B }, 0, 2);
        }

        [Fact]
        public void StartOnAMissingPortNamesThePort()
        {
            _com.PortName = _folder + "/missing";
            // Assert.Throws<Exception> passes only for exactly Exception, not a subclass such as
            // IOException, and the message must also name the missing port.
            Exception error = Assert.Throws<Exception>(() => _com.Start());
            Assert.Contains(_folder + "/missing", error.Message);
        }

        [Fact]
        public void CommandsSendTheirFramesAndRepliesReachMesgEvent()
        {
            Start();
            _com.GetInfo();
            Assert.Equal(new byte[] { 0x47, 0, 0, 0 }, Read(4));
            Reply();
            for (int i = 0; i < 100 && _replies.Count == 0; i++)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(new byte[] { 0x4F, 0x4B }, _replies.Single());

            _com.SetHf();
            _com.SetVf();
            _com.Set180();
            _com.SetOrg();
            _com.SetBl(0x1234);
            _com.DispColor(0xF81F);
            _com.BlockWrite(1, 0x0140, 2, 0x00F0);
            _com.intopicMode();
            _com.outpicMode();
            // Most commands are four bytes, and SetBl and DispColor end in their value, high byte
            // first (0x1234 as 0x12 0x34). BlockWrite sends ten bytes, with its four values as
            // big-endian 16-bit words. Eight four-byte frames and one ten-byte frame make the 42.
            Assert.Equal(new byte[] { 0x43, 0x44, 0, 0, 0x43, 0x46, 0, 0, 0x43, 0x47, 0, 0, 0x43, 0x48, 0, 0, 0x43, 0x43, 0x12, 0x34, 0x43, 0x42, 0xF8, 0x1F,
                0x43, 0x41, 0, 1, 0x01, 0x40, 0, 2, 0, 0xF0, 0x44, 0, 0, 0, 0x41, 0, 0, 0 }, Read(42));
        }

        [Fact]
        public void SetPicSendsTheWindowThenTheRgb565Packets()
        {
            // 8 by 4 pixels are 64 bytes: one full packet of 63 and one byte in the last; pixel 31
            // is split across the two.
            Bitmap pic = new Bitmap(8, 4);
            List<byte> pixels = new List<byte>();
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    pic.SetPixel(x, y, Color.FromArgb(x * 32, y * 64, 255 - x * 8));
                    // RGB565 keeps the top 5 bits of red, 6 of green and 5 of blue: pixel (1, 1)
                    // is 32, 64, 247, giving 4 << 11 | 16 << 5 | 30 = 0x221E, which is sent as
                    // 0x22 then 0x1E.
                    ushort color = (ushort)((x * 32 >> 3) << 11 | (y * 64 >> 2) << 5 | (255 - x * 8) >> 3);
                    pixels.Add((byte)(color >> 8));
                    pixels.Add((byte)color);
                }
            }
            Start();
            _com.sendPics.Add(new SendPic { Pic = pic, Left = 2, Top = 3 });
            // Queuing the picture twice lets the test see the second window follow the first
            // picture's last reply.
            _com.sendPics.Add(new SendPic { Pic = pic, Left = 2, Top = 3 });
            _com.SetPic();

            // The window runs from left 2 to right 2 + 8 - 1 = 9 and from top 3 to bottom 3 + 4 -
            // 1 = 6, each a big-endian 16-bit word after 0x43 0x41.
            byte[] window = { 0x43, 0x41, 0, 2, 0, 9, 0, 3, 0, 6 };
            Assert.Equal(window, Read(10));
            // No reply within a second: the window is sent again.
            Assert.Equal(window, Read(10));
            Reply();
            Assert.Equal(new byte[] { 0x44, 0, 0, 0 }, Read(4));
            Reply();
            byte[] packet = new byte[] { 0x50 }.Concat(pixels.Take(63)).ToArray();
            Assert.Equal(packet, Read(64));
            // A packet the panel does not answer within a second is sent again.
            Assert.Equal(packet, Read(64));
            Reply();
            Assert.Equal(new byte[] { 0x50, pixels[63] }, Read(2));
            // The last packet waits for its reply too, so the next picture's window gets its own.
            Thread.Sleep(300);
            Assert.Equal(0, _panel.BytesToRead);
            Reply();
            Assert.Equal(window, Read(10));

            // Closing the port ends the transfer.
            _com.Close();
            for (int i = 0; i < 100 && _com.sendingPic; i++)
            {
                Thread.Sleep(50);
            }
            Assert.False(_com.sendingPic);
        }
    }
}
