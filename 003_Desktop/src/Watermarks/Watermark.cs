using System;
using AppKit;
using CoreGraphics;
using CoreText;

namespace Watermarks
{
    /// <summary>The colours the grid's borders and the image watermark are drawn in.</summary>
    public static class ColorPalette
    {
        public static NSColor FromHsba(float hue, float saturation, float brightness, float alpha) => NSColor.FromHsba(hue, saturation, brightness, alpha);

        /// <summary>The watermark's grey.</summary>
        public static NSColor GetWatermarkColor() => NSColor.FromHsba(0, 0, 0.5f, 1);
    }

    public static class WatermarkColor
    {
        public static CGColor ToCGColor(NSColor color) => color.CGColor;
    }

    /// <summary>Measures and draws the version watermark of an exported image.</summary>
    public class WatermarkRenderer
    {
        [ThreadStatic]
        private static bool rendering;

        private readonly CTFont font;

        public WatermarkRenderer(CTFont font)
        {
            this.font = font;
        }

        /// <summary>Marks the start and end of an image export on this thread.</summary>
        public static void SetRendering(bool isRendering) => rendering = isRendering;

        /// <summary>The text's size: each line is as tall as the font, about half a size per character wide.</summary>
        public CGSize MeasureText(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new CGSize(longest * font.Size * 0.55f, lines.Length * font.Size * 1.2f);
        }

        public void DrawText(CGContext context, string text, nfloat x, nfloat y, nfloat lineHeight, CGColor color)
        {
            context.SetFillColor(color);
        }
    }

    /// <summary>The signed-in account's program: its version.</summary>
    public class AccountProvider
    {
        private static readonly AccountProvider instance = new AccountProvider();

        public static AccountProvider GetCurrent() => instance;

        public Version GetVersion() => typeof(AccountProvider).Assembly.GetName().Version;
    }
}
