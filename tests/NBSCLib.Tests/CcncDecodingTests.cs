using System;
using System.Drawing;
using LazyWaveStreams;
using Xunit;

namespace NBSCLib.Tests
{
    public class CcncDecodingTests
    {
        /// <summary>
        /// A CCNC word: luma in the top nine bits (scaled by 16384), in the low seven the type code
        /// during sync, else chroma codes alternating U, V from the first picture sample: U 0.1 and
        /// V 0.6 on the left half, U 0.6 and V 0.1 on the right.
        /// </summary>
        private static double Word(int n, int syncCode)
        {
            double y = Recording.Picture(n, (line, frac) => 0.25);
            int pos = n % Recording.SamplesPerLine;
            double u = pos < 64 ? 0.1 : 0.6, v = pos < 64 ? 0.6 : 0.1;
            int code = y < 0 ? syncCode : (int)(127 * (pos % 2 == 0 ? u : v));
            return (short)(((int)(y * 16384) & 0xFF80) | code) / 32768.0;
        }

        private static NBSCDecoder Decode(int syncCode)
        {
            string path = Recording.Write(16, 1, 40, (n, c) => Word(n, syncCode));
            NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(NBSCStandard.CCNC), new LazyWaveReader(path), false, new ApertureDefinition(1, 1));
            for (int i = 0; i < 40; i++)
                decoder.DecodeFrame(false, null);
            return decoder;
        }

        [Theory]
        [InlineData(3, true)]
        [InlineData(4, false)]
        public void TypeCodeSetsWhichComponentComesFirst(int syncCode, bool redLeft)
        {
            using (NBSCDecoder decoder = Decode(syncCode))
            {
                Bitmap image = (Bitmap)decoder.Image;
                Color left = image.GetPixel(200, 82), right = image.GetPixel(480, 82);
                Assert.False(decoder.ColourKiller);
                Assert.True((left.R - left.B > 80) == redLeft, left.ToString());
                Assert.True((right.B - right.R > 80) == redLeft, right.ToString());
            }
        }

        [Fact]
        public void OtherTypeCodeKillsColour()
        {
            using (NBSCDecoder decoder = Decode(0))
            {
                Assert.True(decoder.ColourKiller);
                Color c = ((Bitmap)decoder.Image).GetPixel(200, 82);
                Assert.True(c.R == c.G && c.G == c.B, c.ToString());
            }
        }
    }
}
