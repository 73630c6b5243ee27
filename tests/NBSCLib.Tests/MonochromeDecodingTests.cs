using System.Drawing;
using LazyWaveStreams;
using Xunit;

namespace NBSCLib.Tests
{
    public class MonochromeDecodingTests
    {
        [Theory]
        [InlineData(16)]
        [InlineData(8)]
        public void DecodesWhiteAndBlackHalvesOnceLocked(int bits)
        {
            string path = Recording.Write(bits, 1, 32, (n, c) => Recording.Picture(n, (line, frac) => frac < 0.5 ? 0.7 : 0));
            using (NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(NBSCStandard.NBTV_Club), new LazyWaveReader(path), false, new ApertureDefinition(1, 1)))
            {
                for (int i = 0; i < 30; i++)
                    decoder.DecodeFrame(false, null);

                Bitmap image = (Bitmap)decoder.Image;
                // Picture part of a line: 0.08 to 1 of 120 samples, 5 pixels a sample.
                for (int line = 2; line < 28; line += 5)
                {
                    int y = line * 5 + 7;
                    Assert.True(image.GetPixel(200, y).R > 200, "white at line " + line);
                    Assert.True(image.GetPixel(480, y).R < 40, "black at line " + line);
                }
            }
        }
    }
}
