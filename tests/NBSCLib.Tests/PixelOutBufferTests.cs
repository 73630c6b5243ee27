using System.Drawing;
using LazyWaveStreams;
using Xunit;

namespace NBSCLib.Tests
{
    public class PixelOutBufferTests
    {
        [Fact]
        public void RunsShowWhereTheyWerePainted()
        {
            // A single silent frame is enough; the decoder only supplies the buffer's geometry.
            string path = Recording.Write(16, 1, 1, (n, c) => 0);
            using (NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(NBSCStandard.NBTV_Club), new LazyWaveReader(path), false, new ApertureDefinition(1, 1)))
            using (PixelOutBuffer buffer = new PixelOutBuffer(decoder))
            {
                buffer.ClearBuffers();
                // Touching runs through the stamp table, as the decoder paints a line, then one run
                // longer than the table, stamped pixel by pixel.
                for (int x = 100; x < 140; x += 5)
                    buffer.AddPixels(new Point(x, 50), 5, 1, 1, 1);
                // A red run 40 wide, drawn below the white band.
                buffer.AddPixels(new Point(100, 100), 40, 1, 0, 0);
                buffer.BuffersToImage();

                Bitmap image = (Bitmap)buffer.Image;
                Color white = image.GetPixel(120, 52), red = image.GetPixel(120, 102);
                Assert.True(white.R > 250 && white.G > 250 && white.B > 250, white.ToString());
                Assert.True(red.R > 250 && red.G == 0 && red.B == 0, red.ToString());
                // Row 60 lies between the two bands.
                Assert.Equal(Color.FromArgb(0, 0, 0), image.GetPixel(120, 60));
                // Column 90 lies left of the first run, which starts at x 100.
                Assert.Equal(Color.FromArgb(0, 0, 0), image.GetPixel(90, 52));
            }
        }
    }
}
