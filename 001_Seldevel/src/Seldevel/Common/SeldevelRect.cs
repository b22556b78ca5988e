namespace Seldevel.Common
{
    /// <summary>
    /// A rectangle the engine stores, such as a window's place on screen.
    /// </summary>
    public class SeldevelRect
    {
        public SeldevelRect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }
}
