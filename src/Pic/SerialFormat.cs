/*
 * Holds one pixel's sequence number and colour in RGB565 form, and converts between that packed
 * value and a System.Drawing.Color. The Color setter packs R, G and B into color16 and stores A in
 * alpha. The getter unpacks color16 into an opaque Color. SimpleBmp sends every pixel of a bitmap
 * through that round trip, so the copy shows only the colours the 16-bit form can hold.
 */
using System;
using System.Drawing;

namespace Hidpanel.Pic
{
    /// <summary>
    /// 串口数据格式类
    /// </summary>
    class SerialFormat
    {
        /// <summary>
        /// 序号
        /// </summary>
        public byte num = 0x00;
        /// <summary>
        /// 颜色值
        /// </summary>
        public UInt16 color16;
        /// <summary>
        /// 颜色值
        /// </summary>
        public UInt32 color8;
        /// <summary>
        /// 透明度
        /// </summary>
        public byte alpha;
        /// <summary>
        /// Draw.Color对象
        /// </summary>
        public Color Color
        {
            get
            {
                // 16位转颜色
                Int32 r = 0;
                Int32 g = 0;
                Int32 b = 0;
                // Unpacking shifts each field back up to 8 bits with its low bits zero, so 0xFFFF
                // gives R 248, G 252, B 248; alpha is not used here, so the result is always
                // opaque.
                r = ((color16 & 0xF800) >> 11) << 3;
                g = ((color16 & 0x7E0) >> 5) << 2;
                b = (color16 & 0x1F) << 3;
                return Color.FromArgb(r, g, b);
            }
            set
            {
                // 颜色转16位
                UInt16 tmp = 0;
                UInt16 color = 0;
                // Packing keeps the top 5 bits of R, the top 6 of G and the top 5 of B, so pure
                // red (255, 0, 0) gives 0xF800.
                tmp |= (UInt16)(value.R >> 3);
                color |= (UInt16)(tmp << 11);
                tmp = 0;
                tmp |= (UInt16)(value.G >> 2);
                color |= (UInt16)(tmp << 5);
                tmp = 0;
                tmp |= (UInt16)(value.B >> 3);
                color |= tmp;
                this.alpha = value.A;
                color16 = color;
            }
        }

        /// <summary>
        /// 序列化构造函数
        /// </summary>
        /// <param name="num"></param>
        /// <param name="color"></param>
        public SerialFormat(byte num, Color color)
        {
            this.num = num;
            this.Color = color;
        }

        public SerialFormat() { }
      
        /// <summary>
        /// 简单转换位图显示为系列化需要的普通位图
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static Bitmap SimpleBmp(Bitmap bmp)
        {
            
            Bitmap tmp = new Bitmap(bmp.Width, bmp.Height);
            // One instance serves every pixel, because setting Color and reading it back is all
            // that is needed to quantize a pixel.
            SerialFormat data = new SerialFormat();
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {                 
                    // Alpha is lost in this round trip, so a translucent source pixel becomes
                    // opaque in the copy.
                    data.Color = bmp.GetPixel(x, y);
                    tmp.SetPixel(x, y, data.Color);                    
                }               
            }
            return tmp;
        }
    }
}
