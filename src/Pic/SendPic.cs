using System.Drawing;

namespace Hidpanel.Pic
{
    /// <summary>
    /// One picture for the panel and where it goes. Right and Bottom are the exclusive edges, so
    /// the window always matches the pixels that are sent.
    /// </summary>
    public class SendPic
    {
        private Bitmap _pic;

        public Bitmap Pic
        {
            get => _pic;
            set => _pic = value;
        }

        private int _left;

        public int Left
        {
            get => _left;
            set => _left = value;
        }

        private int _top;

        public int Top
        {
            get => _top;
            set => _top = value;
        }

        public int Right
        {
            get => _left + _pic.Width;
        }

        public int Bottom
        {
            get => _top + _pic.Height;
        }
    }
}
