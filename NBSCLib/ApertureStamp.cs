using System.Drawing;

namespace NBSCLib
{
    /// <summary>
    /// The sum of a run of apertures, each one pixel further right, so a run of pixels is painted
    /// in one pass. The managed twin of ApertureStampCpp.
    /// </summary>
    public class ApertureStamp
    {
        private Size size;
        private double[,] pixels;

        public Size Size { get { return size; } }
        public double[,] Pixels { get { return pixels; } }

        public ApertureStamp(int repetitions, Aperture aperture)
        {
            size = new Size(aperture.Size.Width + repetitions - 1, aperture.Size.Height);
            pixels = new double[size.Width, size.Height];

            for (int i = 0; i < repetitions; i++)
                for (int x = 0; x < aperture.Size.Width; x++)
                    for (int y = 0; y < aperture.Size.Height; y++)
                        pixels[x + i, y] += aperture.Pixels[x, y];
        }
    }
}
