/*
 * Connects to the panel, asks for its info and waits up to three seconds for a reply, then draws
 * the CPU readings onto a white 320 by 240 bitmap and sends it as one picture. Replies arrive
 * through MesgEvent off the main thread, and an AutoResetEvent hands each one back to the waiting
 * main thread. Each HardwareInfo item gets its reading through a fixed name map and a row down the
 * left edge, and is drawn as a bar or as text by its ShowType.
 */
using Hidpanel.COM;
using Hidpanel.Hardware;
using Hidpanel.Pic;
using Hidpanel.Util;
using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;

namespace Hidpanel.Example
{
    /// <summary>
    /// Shows this machine's CPU readings on the panel once: the port from the first argument, else
    /// the one with the panel's USB ids.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Com com = new Com();
            com.PortName = args.Length > 0 ? args[0] : SearchCom.GetMeanCOM("1A86", "7584");
            AutoResetEvent replied = new AutoResetEvent(false);
            com.MesgEvent += mesg =>
            {
                Console.WriteLine("panel: " + Encoding.ASCII.GetString(mesg));
                replied.Set();
            };
            com.Start();
            // Mono never raises DataReceived; on Windows the runtime's own thread does.
            Stubs.DataReceivedThread.Start(com.serialPort);
            com.GetInfo();
            replied.WaitOne(3000);

            Computer computer = new Computer();
            computer.Open();
            computer.Accept(new HardwareVistitor());
            Dictionary<string, string> readings = HardwareUtil.GetHardwareInfo(computer);
            // An item name missing from these keys, or a key missing from readings, makes the
            // indexer below throw KeyNotFoundException.
            Dictionary<string, string> keys = new Dictionary<string, string>
            {
                ["CPU temperature"] = "cpu_temperature",
                ["CPU usage"] = "cpu_load",
                ["CPU HZ"] = "cpu_clock",
                ["CPU fan"] = "cpu_fan",
                ["CPU power"] = "cpu_power",
            };
            List<HardwareInfo> items = new HardwareInfoPar("CPU").Children;
            items.Add(new HardwareInfoPar("StatusBar").Children.First(item => item.Name == "CPU usage"));

            Bitmap picture = new Bitmap(320, 240);
            using (Graphics graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < items.Count; i++)
                {
                    HardwareInfo item = items[i];
                    item.Visible = true;
                    item.Value = readings[keys[item.Name]];
                    item.X = 10;
                    // Rows are 36 pixels apart from y = 10, so item i = 4 sits at y = 154 and its
                    // 30-high text box ends at 184.
                    item.Y = 10 + 36 * i;
                    Console.WriteLine(item.Name + ": " + item.Value);
                    if (item.ShowType == 1)
                    {
                        // The bar needs a whole-number value: int.Parse throws FormatException on
                        // a reading such as "37.5".
                        GdiUtil.DrawProgress(graphics, item.Foreground, item.Background, item.ItemLength, item.ItemWidth, int.Parse(item.Value), item.X, item.Y);
                    }
                    else
                    {
                        using (Font font = new Font(item.Font, item.FontSize))
                        {
                            GdiUtil.DrawStringWithSpace(graphics, item.Name + ": " + item.Value, font, new SolidBrush(item.FontColor), item.FontSpace,
                                new RectangleF(item.X, item.Y, 300, 30), StringAlignment.Near);
                        }
                    }
                }
            }

            com.sendPics.Add(new SendPic { Pic = picture, Left = 0, Top = 0 });
            com.SetPic();
            // SetPic returns before the transfer ends, so SpinUntil first waits up to 3 s for
            // sendingPic to turn true, and the loop then polls until it is false again. Without
            // the first wait the loop could see false before sending begins, and an early Close
            // would end the transfer.
            SpinWait.SpinUntil(() => com.sendingPic, 3000);
            while (com.sendingPic)
            {
                Thread.Sleep(100);
            }
            com.Close();
        }
    }
}
