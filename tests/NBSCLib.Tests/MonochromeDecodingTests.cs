using System.Drawing;
using LazyWaveStreams;
using Xunit;

namespace NBSCLib.Tests
{
    public class MonochromeDecodingTests
    {
        /// <summary>
        /// Recording lines 0-15 are white on the left half and black on the right, the lines after
        /// them the other way round. Locked, decoder line 0 is recording line 30, so recording line
        /// r is shown as line r + 2; each line is 5 pixels high.
        /// </summary>
        [Theory]
        [InlineData(16)]
        [InlineData(8)]
        public void LockedFrameShowsTheHalvesInPlace(int bits)
        {
            string path = Recording.Write(bits, 1, 42, (n, c) => Recording.Picture(n, (line, frac) => (frac < 0.5) == (line < 16) ? 0.7 : 0));
            using (NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(NBSCStandard.NBTV_Club), new LazyWaveReader(path), false, new ApertureDefinition(1, 1)))
            {
                for (int i = 0; i < 40; i++)
                    decoder.DecodeFrame(false, null);

                Bitmap image = (Bitmap)decoder.Image;
                foreach (int line in new[] { 3, 10, 17, 19, 25, 31 })
                {
                    int y = line * 5 + 2;
                    Color left = image.GetPixel(200, y), right = image.GetPixel(480, y);
                    Assert.True((line < 18 ? left : right).R > 200, "white at line " + line);
                    Assert.True((line < 18 ? right : left).R < 40, "black at line " + line);
                }

                // Luma is scaled by 1.45 and shown as a share of white, 0.7: contrast scales it, and
                // brightness is added before that share is taken.
                decoder.Contrast = 0.5;
                decoder.Brightness = 0.1;
                decoder.DecodeFrame(false, null);
                Assert.InRange(image.GetPixel(200, 17).R, 216, 226);
                Assert.InRange(image.GetPixel(480, 17).R, 31, 41);
            }
        }
    }
}
