using System;
using System.Drawing;

namespace Hidpanel.Util
{
    public class GdiUtil
    {
        /// <summary>
        /// 绘制进度环
        /// </summary>
        /// <param name="graphics">画布</param>
        /// <param name="foreground">进度条颜色</param>
        /// <param name="radius">半径</param>
        /// <param name="width">线宽度</param>
        /// <param name="value">进度</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        public static void DrawProgressRing(Graphics graphics, Color foreground, Color background, int radius, int width, int value, int x, int y)
        {
            // Draws nothing when the stroke is wider than the radius.
            if(radius < width)
            {
                return;
            }
            Pen foregroundPen = new Pen(foreground, width);
            Pen backgroundPen = new Pen(background, width);

            // GDI+ measures angles clockwise from 3 o'clock, so -90 starts the arc at 12 o'clock.
            int startAngle = -90;
            // The ellipse box is moved in by width/2 and shrunk by width, because the pen stroke is
            // centred on the path; this keeps the ring inside the 2*radius square. For example,
            // radius 20 and width 4 give a 36x36 box at (x+2, y+2), and the outer edge reaches x+40.
            int diameter = 2 * radius;

            // value is a percentage at 3.6 degrees each: 25 sweeps 90 degrees, 100 draws a full
            // circle.
            float sweepAngle = value * 3.6f;

            //设置矩阵
            RectangleF rect = new RectangleF(x + width / 2f, y + width / 2f, diameter - width, diameter - width);

            //绘图
            graphics.DrawEllipse(backgroundPen, rect);

            //绘制弧线
            graphics.DrawArc(foregroundPen, rect, startAngle, sweepAngle);
            foregroundPen.Dispose();
            backgroundPen.Dispose();
        }

        /// <summary>
        /// 绘制进度条
        /// </summary>
        /// <param name="graphics">画布</param>
        /// <param name="foreground">进度条颜色</param>
        /// <param name="length">长度</param>
        /// <param name="width">宽度</param>
        /// <param name="value">进度值</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        public static void DrawProgress(Graphics graphics, Color foreground, Color background, int length, int width, int value, int x, int y)
        {
            // Filled length is proportional to value out of 100: value 40 on a length of 200 fills
            // 80 pixels.
            float filledLength = value / 100.00f * length;
            // The background spans the full length and must be drawn first so the foreground
            // covers it.
            using (SolidBrush brush = new SolidBrush(background)) graphics.FillRectangle(brush, x, y, length, width);
            using (SolidBrush brush = new SolidBrush(foreground)) graphics.FillRectangle(brush, x, y, filledLength, width);
        }
        /// <summary>
        /// 绘制带字间距的字
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="brush"></param>
        /// <param name="space"></param>
        /// <param name="rectangleF"></param>
        /// <param name="stringAlignment"></param>
        public static void DrawStringWithSpace(Graphics graphics, string text, Font font, Brush brush, float space, RectangleF rectangleF, StringAlignment stringAlignment)
        {
            char[] sub = text.ToCharArray();
            SizeF size;
            // Only Far is right-aligned, walking from the box's right edge; Near and Center both
            // start at the box's left edge. Only the box's X, Y and, for Far, Width are used.
            if(stringAlignment == StringAlignment.Far)
            {
                PointF point = new PointF(rectangleF.X + rectangleF.Width, rectangleF.Y);
                for (int i = sub.Length - 1; i >= 0; i--)
                {
                    // A space is given the width of "1", because GenericTypographic does not
                    // measure trailing spaces and a lone space would take no room.
                    if (sub[i].Equals(' '))
                    {
                        size = graphics.MeasureString("1", font, Int32.MaxValue, StringFormat.GenericTypographic);
                    }
                    else
                    {
                        size = graphics.MeasureString(sub[i].ToString(), font, Int32.MaxValue, StringFormat.GenericTypographic);
                    }
                    // DrawString anchors at the glyph's left edge, so the pen moves left by the
                    // glyph width before drawing.
                    point.X -= size.Width;
                    graphics.DrawString(sub[i].ToString(), font, brush, point, StringFormat.GenericTypographic);
                    point.X -= space;
                }
            }
            else
            {
                PointF point = new PointF(rectangleF.X, rectangleF.Y);
                foreach (char c in sub)
                {
                    if (c.Equals(' '))
                    {
                        size = graphics.MeasureString("1", font, Int32.MaxValue, StringFormat.GenericTypographic);
                    }
                    else
                    {
                        size = graphics.MeasureString(c.ToString(), font, Int32.MaxValue, StringFormat.GenericTypographic);
                    }
                    graphics.DrawString(c.ToString(), font, brush, point, StringFormat.GenericTypographic);
                    point.X += size.Width + space;
                }
            }
        }

        /// <summary>
        /// 获取使用适配Font绘制字符串到画布的RectangleF
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="space"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static RectangleF GetRectangleF(Graphics graphics, string text, Font font, float space, float x, float y)
        {

            // Measures exactly as DrawStringWithSpace does, so the returned box fits that drawing.
            // Empty text gives a zero-size box at (x, y).
            RectangleF rectangleF = new RectangleF(x, y, 0, 0);
            SizeF size;
            char[] sub = text.ToCharArray();
            foreach (char c in sub)
            {
                if (c.Equals(' '))
                {
                    size = graphics.MeasureString("1", font, Int32.MaxValue, StringFormat.GenericTypographic);
                }
                else
                {
                    size = graphics.MeasureString(c.ToString(), font, Int32.MaxValue, StringFormat.GenericTypographic);
                }
                rectangleF.Width += size.Width + space;
                rectangleF.Height = Math.Max(rectangleF.Height, size.Height);
            }
            // Gaps are only needed between characters, so the extra one is removed: three glyphs
            // 10 wide with space 2 give 3*12-2 = 34.
            if(rectangleF.Width > 0)
            {
                rectangleF.Width -= space;
            }
            return rectangleF;
        }

    }
}
