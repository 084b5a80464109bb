// Stand-in for the display panel itself: a virtual 320x240 panel on the other end of a socat pty
// pair. It reads the frames that Hidpanel's Com sends, replies as the panel does, keeps a frame
// buffer and writes it to a PNG after each picture and fill. Usage: Panel.exe PORT PNG
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace Stubs.Panel
{
    /// <summary>
    /// Reads commands from the port named by the first argument and answers most of them with ASCII
    /// "OK", or with a text line for 0x47. A 0x43 0x41 command stores an inclusive pixel window,
    /// and 0x44 sizes a two-byte-per-pixel buffer from it and enters picture mode. In picture mode,
    /// each packet's first byte is skipped and up to 63 data bytes fill the buffer. Once the buffer
    /// is full, the pixels are decoded as RGB565, drawn row by row into the window, and the frame
    /// is saved as a PNG to the second argument. End of stream or an IOException returns 0.
    /// </summary>
    public static class Program
    {
        private static Stream _input;
        private static Stream _output;

        private static byte[] Read(int count)
        {
            byte[] data = new byte[count];
            for (int read = 0; read < count;)
            {
                int got = _input.Read(data, read, count - read);
                if (got == 0)
                {
                    throw new EndOfStreamException();
                }
                read += got;
            }
            return data;
        }

        private static void Reply(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            _output.Write(data, 0, data.Length);
            _output.Flush();
        }

        private static Color Rgb565(int high, int low)
        {
            int color = high << 8 | low;
            return Color.FromArgb((color >> 11) << 3, ((color >> 5) & 0x3F) << 2, (color & 0x1F) << 3);
        }

        public static int Main(string[] args)
        {
            Bitmap frame = new Bitmap(320, 240);
            int left = 0, right = 0, top = 0, bottom = 0, sent = 0;
            bool picture = false;
            byte[] pixels = new byte[0];
            // One stream each way: a FileStream that both reads and writes a tty sends its read buffer back.
            using (_input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (_output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                try
                {
                    while (true)
                    {
                        byte[] command = Read(1);
                        if (picture)
                        {
                            // A data packet: 0x50 and up to 63 bytes, as many as the window still needs.
                            byte[] data = Read(Math.Min(63, pixels.Length - sent));
                            data.CopyTo(pixels, sent);
                            sent += data.Length;
                            Reply("OK");
                            if (sent == pixels.Length)
                            {
                                for (int i = 0; i < pixels.Length / 2; i++)
                                {
                                    frame.SetPixel(left + i % (right - left + 1), top + i / (right - left + 1), Rgb565(pixels[2 * i], pixels[2 * i + 1]));
                                }
                                frame.Save(args[1], ImageFormat.Png);
                                Console.WriteLine("picture {0}x{1} at ({2},{3}) written to {4}", right - left + 1, bottom - top + 1, left, top, args[1]);
                                picture = false;
                            }
                            continue;
                        }
                        command = new[] { command[0] }.Concat(Read(3)).ToArray();
                        if (command[0] == 0x43 && command[1] == 0x41)
                        {
                            byte[] window = Read(6);
                            left = command[2] << 8 | command[3];
                            right = window[0] << 8 | window[1];
                            top = window[2] << 8 | window[3];
                            bottom = window[4] << 8 | window[5];
                            Console.WriteLine("window x {0}-{1}, y {2}-{3}", left, right, top, bottom);
                        }
                        else if (command[0] == 0x43 && command[1] == 0x42)
                        {
                            using (Graphics graphics = Graphics.FromImage(frame))
                            {
                                graphics.Clear(Rgb565(command[2], command[3]));
                            }
                            frame.Save(args[1], ImageFormat.Png);
                            Console.WriteLine("fill 0x{0:X2}{1:X2}", command[2], command[3]);
                        }
                        else if (command[0] == 0x43 && command[1] == 0x43)
                        {
                            Console.WriteLine("backlight {0}", command[2] << 8 | command[3]);
                        }
                        else if (command[0] == 0x43)
                        {
                            Console.WriteLine("orientation 0x{0:X2}", command[1]);
                        }
                        else if (command[0] == 0x44)
                        {
                            pixels = new byte[2 * (right - left + 1) * (bottom - top + 1)];
                            sent = 0;
                            picture = true;
                            Console.WriteLine("into picture mode");
                        }
                        else if (command[0] == 0x41)
                        {
                            Console.WriteLine("out of picture mode");
                        }
                        else if (command[0] == 0x47)
                        {
                            Console.WriteLine("info");
                            Reply("virtual panel 320x240");
                            continue;
                        }
                        else
                        {
                            Console.WriteLine("unknown command 0x{0:X2}", command[0]);
                        }
                        Reply("OK");
                    }
                }
                catch (Exception e) when (e is EndOfStreamException || e is IOException)
                {
                    // The other end closed the port.
                    return 0;
                }
            }
        }
    }
}
