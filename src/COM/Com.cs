/*
 * Drives a display panel over a serial port. It opens the port with stored settings, sends short
 * fixed-length command frames, and streams bitmaps to the panel on a background thread. Incoming
 * bytes are read in the DataReceived handler and passed to MesgEvent. While a picture is being
 * sent, each read also pulses the shared lock, so the sender thread, which waits after every
 * packet, can send the next one. Start must succeed before any send has effect, because sendbyte
 * writes nothing while the port is closed.
 */
using Hidpanel.debug;
using Hidpanel.Pic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Hidpanel.COM
{
    public class Com
    {
        public SerialPort serialPort;
        public delegate void ComMesgHandler(byte[] mesg);

        //定义串口操作类
        public Com()
        {
            //初始化
            this.serialPort = new System.IO.Ports.SerialPort();
            //添加数据接收事件
            this.serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.SerialPort_DataReceived);
        }
        /// <summary>
        /// Raised with every chunk of bytes read from the port, including the replies that
        /// SendPicByte treats as acknowledgements.
        /// </summary>
        public event ComMesgHandler MesgEvent;


        /// <summary>
        /// These property setters only store values. Start copies them into serialPort, so a change
        /// made while the port is open takes effect on the next Start.
        /// </summary>
        private string _portName;

        public string PortName
        {
            get => _portName;
            set => _portName = value;
        }


        private int _baudRate = 119200;
        public int BaudRate
        {
            get => _baudRate;
            set => _baudRate = value;
        }

        private StopBits _stopbit = StopBits.One;

        public StopBits Stopbit
        {
            get => _stopbit;
            set => _stopbit = value;
        }

        private Parity _parity = Parity.None;

        public Parity Parity
        {
            get => _parity;
            set => _parity = value;
        }

        private int _dataBits = 8;

        public int DataBits
        {
            get => _dataBits;
            set => _dataBits = value;
        }
        public bool isOpen
        {
            get
            {
                return serialPort != null && serialPort.IsOpen;
            }
        }


        /// <summary>
        /// Returns true after opening. Any failure in setup or Open is rethrown as a new exception
        /// carrying the port name and the original message, so false is never returned.
        /// </summary>
        public bool Start()
        {
            bool fopen = false;
            try
            {
                serialPort.PortName = _portName;
                serialPort.BaudRate = _baudRate;
                serialPort.Parity = _parity;
                serialPort.StopBits = _stopbit;
                serialPort.DataBits = _dataBits;
                // Must be set before Open, because SerialPort rejects a buffer-size change on an
                // open port.
                serialPort.WriteBufferSize = 921600;
                serialPort.Handshake = Handshake.None;
                serialPort.Open();
                // Clears any bytes left in the driver buffers, so the first reply read belongs to
                // this session.
                serialPort.DiscardOutBuffer();
                serialPort.DiscardInBuffer();
                fopen = true;
            }
            catch (Exception ex)
            {
                throw new Exception("打开串口：" + this._portName + " 失败" + "\n" + "错误信息：" + ex.Message);
            }


            return fopen;
        }
        /// <summary>
        /// Does nothing when the port is not open, so repeated calls are harmless. Closing also
        /// ends the retry loops in SendPicByte, since each of them checks isOpen.
        /// </summary>
        public void Close()
        {
            if (isOpen)
            {
                serialPort.Close();
                GC.Collect();
            }
        }

        /// <summary>
        /// 串口发送数据===带偏移量【二进制】
        /// </summary>
        /// <param name="offset">偏移量</param>
        /// <param name="data">需要发送的二进制数据</param>
        /// <param name="count">实际发送数据大小</param>
        public void sendbyte(int offset, byte[] data, int count)
        {
            //判定串口是否开启
            if (isOpen)
            {
                // When the port is closed, the data is dropped without error. A write failure is
                // rethrown with the original message.
                try
                {
                    serialPort.Write(data, offset, count);
                }
                catch (Exception ex)
                {
                    throw new Exception("发送失败" + "\n" + "错误信息：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every Com instance. It serializes the receive handler with
        /// the picture thread and is the monitor the sender waits on.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Regions to draw. SendPicByte enumerates this list on the background thread while holding
        /// locker.
        /// </summary>
        public List<SendPic> sendPics = new List<SendPic>();

        /// <summary>
        /// Runs on a SerialPort worker thread. It can take locker while SendPicByte is inside the
        /// lock, because Monitor.Wait releases the lock until the sender is woken or times out.
        /// </summary>
        private void SerialPort_DataReceived(object sender, EventArgs e)
        {


            lock (locker)
            {
                // An event can fire after an earlier one has already drained the buffer. In that
                // case there is nothing to read or report.
                if (serialPort.BytesToRead < 1)
                {
                    return;
                }
                byte[] recdata = new byte[serialPort.BytesToRead];
                serialPort.Read(recdata, 0, recdata.Length);
                // Any received bytes count as the panel's reply; their content is not checked. The
                // sender holds the lock from each write until it calls Wait, so a reply cannot be
                // handled before the sender is waiting.
                if (sendingPic)
                {
                    Monitor.Pulse(locker);
                }

                MesgEvent.Invoke(recdata);

            }
        }


        /// <summary>
        /// True for the whole run of SendPicByte. It tells the receive handler to pulse.
        /// </summary>
        public bool sendingPic = false;

        Thread sendPicThread;

        /// <summary>
        /// Each call starts a new background thread that sends every entry in sendPics. A
        /// background thread does not keep the process alive.
        /// </summary>
        public void SetPic()
        {
            sendPicThread = new Thread(new ThreadStart(SendPicByte));
            sendPicThread.IsBackground = true;
            sendPicThread.Start();

        }

        /// <summary>
        /// For each picture it sends, in order: the window command, the picture-mode command, then
        /// the pixel data in 64-byte packets. After each of these it waits for a reply before going
        /// on.
        /// </summary>
        private void SendPicByte()
        {
            sendingPic = true;
            lock (locker)
            {
                foreach (SendPic sendPic in sendPics)
                {
                    Bitmap pic = sendPic.Pic;
                    // Right and Bottom are exclusive, so 1 is subtracted to get inclusive ends:
                    // Left 0 and Right 240 give Xend 239. The ushort cast truncates, so a Right of
                    // 0 becomes 65535.
                    BlockWrite((ushort)sendPic.Left, (ushort)(sendPic.Right - 1), (ushort)sendPic.Top, (ushort)(sendPic.Bottom - 1));
                    // If no reply comes within one second, the window command is sent again until
                    // the panel answers or the port is closed. Every wait below does the same.
                    while (!Monitor.Wait(locker, 1000) && isOpen)
                    {
                        BlockWrite((ushort)sendPic.Left, (ushort)(sendPic.Right - 1), (ushort)sendPic.Top, (ushort)(sendPic.Bottom - 1));
                    }
                    intopicMode();
                    while (!Monitor.Wait(locker, 1000) && isOpen)
                    {
                        intopicMode();
                    }

                    SerialFormat sf = new SerialFormat();
                    // Each packet is one header byte at index 0 followed by 63 data bytes. The
                    // header is written once and reused for every packet.
                    byte[] buff = new byte[64];
                    buff[0] = 0x50;
                    int databuffIndex = 1;
                    for (int i = 0; i < pic.Height; i++)
                    {
                        // When the port closes, this loop stops. The remaining rows then pass
                        // without sending anything.
                        for (int j = 0; j < pic.Width && isOpen; j++)
                        {
                            sf.Color = pic.GetPixel(j, i);
                            buff[databuffIndex] = (byte)((sf.color16 & 0xff00) >> 8);
                            databuffIndex++;
                            // The 63-byte payload is odd, so a pixel's two bytes can fall in
                            // different packets, which is why the full-packet check runs after
                            // every byte. After 31 pixels the index is 63. The 32nd pixel's high
                            // byte fills the packet, which is then sent, and its low byte starts
                            // the next packet at index 1.
                            if (databuffIndex == 64)
                            {
                                sendbyte(0, buff, buff.Count());
                                while (!Monitor.Wait(locker, 1000) && isOpen)
                                {
                                    sendbyte(0, buff, buff.Count());
                                }
                                databuffIndex = 1;
                            }
                            buff[databuffIndex] = (byte)(sf.color16 & 0xff);
                            databuffIndex++;
                            if (databuffIndex == 64)
                            {
                                sendbyte(0, buff, buff.Count());
                                while (!Monitor.Wait(locker, 1000) && isOpen)
                                {
                                    sendbyte(0, buff, buff.Count());
                                }
                                databuffIndex = 1;
                            }


                        }




                    }


                    // Sends the remaining partial packet, including its header, and waits for its
                    // reply. A header with no pixels after it is not sent.
                    if (databuffIndex > 1)
                    {
                        sendbyte(0, buff, databuffIndex);
                        while (!Monitor.Wait(locker, 1000) && isOpen)
                        {
                            sendbyte(0, buff, databuffIndex);
                        }
                    }







                }

            }

            // Cleared after the lock is released. Replies that arrive later no longer pulse.
            sendingPic = false;
        }


        /// <summary>
        /// Only the first byte is set and the other three stay zero. Any reply arrives through
        /// MesgEvent, not as a return value.
        /// </summary>
        public void GetInfo()
        {
            byte[] data = new byte[4];
            data[0] = 0x47;
            sendbyte(0, data, data.Length);
        }


        /// <summary>
        /// SetHf, SetVf, Set180 and SetOrg each send a 4-byte frame with the same first byte and a
        /// different second byte. Bytes 2 and 3 stay zero.
        /// </summary>
        public void SetHf()
        {
            byte[] data = new byte[4];
            data[0] = 0x43;
            data[1] = 0x44;
            sendbyte(0, data, data.Length);
        }
        public void SetVf()
        {
            byte[] data = new byte[4];
            data[0] = 0x43;
            data[1] = 0x46;
            sendbyte(0, data, data.Length);
        }
        public void Set180()
        {
            byte[] data = new byte[4];
            data[0] = 0x43;
            data[1] = 0x47;
            sendbyte(0, data, data.Length);
        }
        /// <summary>
        /// 设置初始显示方向
        /// </summary>
        public void SetOrg()
        {
            byte[] data = new byte[4];
            data[0] = 0x43;
            data[1] = 0x48;
            sendbyte(0, data, data.Length);
        }

        /// <summary>
        /// The 16-bit value goes in high byte first: 300 (0x012C) becomes 0x01 at index 2 and 0x2C
        /// at index 3.
        /// </summary>
        public void SetBl(ushort bl)
        {
            byte[] data = new byte[4];
            data[0] = 0x43;
            data[1] = 0x43;
            data[2] = (byte)((bl >> 8) & 0xff);
            data[3] = (byte)(bl & 0xff);
            sendbyte(0, data, data.Length);
        }

        /// <summary>
        /// Uses the same layout as SetBl, with its own second byte.
        /// </summary>
        public void DispColor(ushort color)
        {
            byte[] data = new byte[4];
            data[0] = 0x43;
            data[1] = 0x42;
            data[2] = (byte)((color >> 8) & 0xff);
            data[3] = (byte)(color & 0xff);
            sendbyte(0, data, data.Length);
        }
        /// <summary>
        /// A 10-byte frame holding four 16-bit values, each high byte first, in the order Xstart,
        /// Xend, Ystart, Yend. SendPicByte passes inclusive end coordinates.
        /// </summary>
        public void BlockWrite(ushort Xstart, ushort Xend, ushort Ystart, ushort Yend)
        {
            byte[] data = new byte[10];
            data[0] = 0x43;
            data[1] = 0x41;
            data[2] = (byte)((Xstart >> 8) & 0xff);
            data[3] = (byte)(Xstart & 0xff);
            data[4] = (byte)((Xend >> 8) & 0xff);
            data[5] = (byte)(Xend & 0xff);
            data[6] = (byte)((Ystart >> 8) & 0xff);
            data[7] = (byte)(Ystart & 0xff);
            data[8] = (byte)((Yend >> 8) & 0xff);
            data[9] = (byte)(Yend & 0xff);
            sendbyte(0, data, data.Length);
        }

        /// <summary>
        /// A 4-byte frame with only the opcode set. SendPicByte sends it after the window command
        /// and before the pixel data.
        /// </summary>
        public void intopicMode()
        {
            byte[] data = new byte[4];
            data[0] = 0x44;
            sendbyte(0, data, data.Length);
        }
        /// <summary>
        /// A 4-byte frame with only the opcode set.
        /// </summary>
        public void outpicMode()
        {
            byte[] data = new byte[4];
            data[0] = 0x41;

            sendbyte(0, data, data.Length);
        }

    }
}
