using System;
using System.IO;
using LazyWaveStreams;
using Xunit;

namespace NBSCLib.Tests
{
    public class SoundTests
    {
        private static double Tone(int n)
        {
            return 0.5 * Math.Sin(2 * Math.PI * 440 * n / Recording.Rate);
        }

        /// <summary>
        /// Skipping a frame copies its channel 1 into the buffer; decoding the next copies the
        /// samples it reads, so the tone runs on unbroken, 2 bytes a sample, little-endian.
        /// </summary>
        [Theory]
        [InlineData(16)]
        [InlineData(8)]
        public void SkipAndDecodeCopyTheTone(int bits)
        {
            string path = Recording.Write(bits, 2, 3, (n, c) => c == 0 ? Recording.Picture(n, (line, frac) => 0.5) : Tone(n));
            using (NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(NBSCStandard.NBTV_Club), new LazyWaveReader(path), false, new ApertureDefinition(1, 1)))
            {
                MemoryStream sound = new MemoryStream();
                decoder.DecodeFrame(true, sound);
                Assert.Equal(2 * Recording.SamplesPerFrame, sound.Length);

                decoder.DecodeFrame(false, sound);
                byte[] bytes = sound.ToArray();
                Assert.True(bytes.Length > 2 * Recording.SamplesPerFrame);
                for (int i = 0; i < bytes.Length / 2; i++)
                    Assert.True(Math.Abs(BitConverter.ToInt16(bytes, 2 * i) / 32768.0 - Tone(i)) < 0.01, "sample " + i);
            }
        }
    }
}
