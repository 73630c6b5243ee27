using System;
using System.Drawing;

namespace NBSCLib
{
    /// <summary>
    /// The size of the spot that paints one sample, as fractions of one column and one line; 1 by 1
    /// is exactly one cell.
    /// </summary>
    public class ApertureDefinition
    {
        private double width;
        private double height;

        public double Width { get { return width; } }
        public double Height { get { return height; } }

        public ApertureDefinition(double width, double height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// The spot that paints one sample. A line is rasterHeight pixels high and a sample
    /// rasterHeight pixels wide; the weights are flat, 1 / the width in pixels, so spots one pixel
    /// apart along a line add up to 1.
    /// </summary>
    public class Aperture
    {
        private Size size;
        private double[,] pixels;

        public Size Size { get { return size; } }
        public double[,] Pixels { get { return pixels; } }

        public Aperture(int lines, int columns, ApertureDefinition definition, int rasterHeight, int samplesPerLine)
        {
            double columnPixels = samplesPerLine * rasterHeight / (double)columns;

            size = new Size(Math.Max(1, (int)Math.Round(definition.Width * columnPixels)), Math.Max(1, (int)Math.Round(definition.Height * rasterHeight)));

            pixels = new double[size.Width, size.Height];

            for (int x = 0; x < size.Width; x++)
                for (int y = 0; y < size.Height; y++)
                    pixels[x, y] = 1.0 / size.Width;
        }
    }
}
