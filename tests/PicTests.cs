/*
 * Exercises the drawing helpers: SerialFormat's 16-bit colour packing, and GdiUtil's bar, ring and
 * spaced-text drawing, all checked pixel by pixel on small in-memory bitmaps. Each test draws onto
 * a new bitmap that starts transparent, so a pixel still at alpha 0 shows nothing was drawn there.
 */
using Hidpanel.Pic;
using Hidpanel.Util;
using System.Drawing;
using Xunit;

// The hardware and port tests share HIDPANEL_ROOT, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hidpanel.Tests
{
    public class PicTests
    {
        [Fact]
        public void SerialFormatPacksAndUnpacksRgb565()
        {
            // RGB565 keeps the top 5, 6 and 5 bits. 255>>3 = 31, 128>>2 = 32 and 64>>3 = 8, and
            // 31<<11 | 32<<5 | 8 = 0xFC08.
            SerialFormat format = new SerialFormat(0, Color.FromArgb(255, 128, 64));
            Assert.Equal(0xFC08, format.color16);
            // Unpacking shifts each field back up with the low bits left at zero, so all-ones
            // gives 31<<3 = 248, 63<<2 = 252 and 248.
            format.color16 = 0xFFFF;
            Assert.Equal(Color.FromArgb(248, 252, 248), format.Color);

            Bitmap source = new Bitmap(3, 2);
            // The alpha of 100 is dropped: the converted copy comes out opaque, with its colour
            // channels not scaled by alpha.
            source.SetPixel(1, 1, Color.FromArgb(100, 255, 128, 64));
            Bitmap panel = SerialFormat.SimpleBmp(source);
            Assert.Equal(source.Size, panel.Size);
            // 255 loses its low three red bits and becomes 248. 128 and 64 come through unchanged
            // because the bits RGB565 drops are already zero.
            Assert.Equal(Color.FromArgb(255, 248, 128, 64).ToArgb(), panel.GetPixel(1, 1).ToArgb());
        }

        [Fact]
        public void DrawProgressFillsValuePercentOverTheBackground()
        {
            Bitmap bitmap = new Bitmap(220, 10);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // A 200 by 10 bar at value 40 fills 40 percent, columns 0 to 79, in the first
                // colour. Columns 80 to 199 take the second colour, and column 200 lies outside
                // the bar.
                GdiUtil.DrawProgress(graphics, Color.Red, Color.Blue, 200, 10, 40, 0, 0);
            }
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(79, 5).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(80, 5).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(199, 5).ToArgb());
            Assert.Equal(0, bitmap.GetPixel(200, 5).A);
        }

        [Fact]
        public void DrawProgressRingDrawsNothingWhenTheRadiusIsSmallerThanTheWidth()
        {
            Bitmap bitmap = new Bitmap(40, 40);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // A radius of 5 with a ring width of 6 leaves no room for a ring, so the whole
                // bitmap must stay transparent.
                GdiUtil.DrawProgressRing(graphics, Color.Red, Color.Blue, 5, 6, 50, 0, 0);
                for (int x = 0; x < 40; x++)
                {
                    for (int y = 0; y < 40; y++)
                    {
                        Assert.Equal(0, bitmap.GetPixel(x, y).A);
                    }
                }
                // Radius 20 fills the 40 by 40 bitmap. Both checked pixels lie about 18 from its
                // middle (20,20), inside the 4-wide band. Value 25 inks the upper-right one at
                // (33,7) but not the left one at (2,20).
                GdiUtil.DrawProgressRing(graphics, Color.Red, Color.Blue, 20, 4, 25, 0, 0);
            }
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(33, 7).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(2, 20).ToArgb());
        }

        [Fact]
        public void GetRectangleFMeasuresWhatDrawStringWithSpaceDraws()
        {
            Bitmap bitmap = new Bitmap(200, 80);
            RectangleF box;
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericMonospace, 20))
            {
                // Empty text measures as a zero-size box at the given origin.
                Assert.Equal(new RectangleF(10, 5, 0, 0), GdiUtil.GetRectangleF(graphics, "", font, 3, 10, 5));
                box = GdiUtil.GetRectangleF(graphics, "1 2", font, 3, 10, 5);
                SizeF glyph = graphics.MeasureString("1", font, int.MaxValue, StringFormat.GenericTypographic);
                // The three characters, space included, are three monospace glyph widths plus two
                // gaps of 3, checked to three decimal places.
                Assert.Equal(3 * glyph.Width + 2 * 3, box.Width, 3);
                Assert.Equal(glyph.Height, box.Height, 3);

                GdiUtil.DrawStringWithSpace(graphics, "1 2", font, Brushes.Black, 3, box, StringAlignment.Near);
                // Far ends the text at the box's right edge, 190.
                GdiUtil.DrawStringWithSpace(graphics, "1 2", font, Brushes.Black, 3, new RectangleF(0, 45, 190, 30), StringAlignment.Far);
            }
            int[] near = Inked(bitmap, 0, 40);
            int[] far = Inked(bitmap, 40, 80);
            // Ink drawn with Near must stay inside the measured box.
            Assert.InRange(near[0], box.Left, box.Right);
            Assert.InRange(near[1], box.Left, box.Right);
            // With Far the text moves right by 190 minus its width. Each ink edge must keep the
            // same offset from the text start that Near gave it, within a pixel of rasterising.
            Assert.InRange(far[0] - (190 - box.Width) - (near[0] - box.Left), -1, 1);
            Assert.InRange(far[1] - (190 - box.Width) - (near[1] - box.Left), -1, 1);
        }

        /// <summary>
        /// The first and last columns with ink between the rows top and bottom.
        /// </summary>
        private static int[] Inked(Bitmap bitmap, int top, int bottom)
        {
            // Starting at int.MaxValue and -1 marks a band with no ink. Because x only grows, the
            // last inked x is the rightmost.
            int[] columns = { int.MaxValue, -1 };
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = top; y < bottom; y++)
                {
                    if (bitmap.GetPixel(x, y).A > 0)
                    {
                        columns[0] = System.Math.Min(columns[0], x);
                        columns[1] = x;
                    }
                }
            }
            return columns;
        }
    }
}
