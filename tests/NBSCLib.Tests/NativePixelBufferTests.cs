using System.Drawing;
using NBSCLibCpp;
using NBSCLibCppInt;
using Xunit;

namespace NBSCLib.Tests
{
    public class NativePixelBufferTests
    {
        // One cell of the NBTVA raster: 120 samples a line, 48 columns, 5 pixels a line.
        private static readonly Aperture aperture = new Aperture(32, 48, new ApertureDefinition(1, 1), 5, 120);

        [Fact]
        public void FixedPointBufferShowsColourWherePainted()
        {
            // The sizes match the aperture above: 120 samples, 5 pixels high, 32 lines.
            using (PixelOutBufferCppInt buffer = new PixelOutBufferCppInt(aperture, 120, 5, 32))
            {
                buffer.ClearBuffers();
                // Eight touching 5-pixel runs cover x 100-139 at y 50; row 52 lies inside their
                // height.
                for (int x = 100; x < 140; x += 5)
                    buffer.AddPixels(new Point(x, 50), 5, 1, 0, 0);
                // A single 40-pixel run over the same columns, which is longer than the stamp
                // table.
                buffer.AddPixels(new Point(100, 100), 40, 0, 0, 1);
                buffer.BuffersToImage();

                Bitmap image = (Bitmap)buffer.Image;
                // The touching runs come out exactly red, with no rounding loss.
                Assert.Equal(Color.FromArgb(255, 0, 0), image.GetPixel(120, 52));
                // Stamped pixel by pixel, the eight fractional bits of each weight round away a little.
                Color blue = image.GetPixel(120, 102);
                Assert.True(blue.R == 0 && blue.G == 0 && blue.B > 250, blue.ToString());
                // Row 60 is between the two painted bands and must stay black.
                Assert.Equal(Color.FromArgb(0, 0, 0), image.GetPixel(120, 60));

                // ClearBuffers starts the next frame from black.
                buffer.ClearBuffers();
                buffer.BuffersToImage();
                // The image is taken once, so this reads the same bitmap after the clear.
                Assert.Equal(Color.FromArgb(0, 0, 0), image.GetPixel(120, 52));
            }
        }

        [Fact]
        public void DoubleBufferShowsColourWherePainted()
        {
            using (PixelOutBufferCpp buffer = new PixelOutBufferCpp(aperture, 120, 5, 32))
            {
                buffer.ClearBuffers();
                for (int x = 100; x < 140; x += 5)
                    buffer.AddPixels(new Point(x, 50), 5, 1, 0.5, 0);
                buffer.BuffersToImage();

                Bitmap image = (Bitmap)buffer.Image;
                Color orange = image.GetPixel(120, 52);
                Assert.True(orange.R > 250 && orange.G > 120 && orange.G < 130 && orange.B == 0, orange.ToString());
                // Row 60 between the bands stays black.
                Assert.Equal(Color.FromArgb(0, 0, 0), image.GetPixel(120, 60));
            }
        }
    }
}
