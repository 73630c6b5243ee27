using System;
using System.IO;

namespace NBSCLib.Tests
{
    /// <summary>
    /// Writes short synthetic recordings: 48000 samples a second, 32 lines at 12.5 frames a second,
    /// so 3840 samples a frame and 120 a line; the last two lines of each frame carry no line pulse.
    /// </summary>
    static class Recording
    {
        public const int Rate = 48000, SamplesPerFrame = 3840, SamplesPerLine = 120, Lines = 32;

        /// <summary>
        /// Channel 0 is the NBTVA picture signal for sample n; line is the picture line and frac the
        /// fraction of its picture part.
        /// </summary>
        public static double Picture(int n, Func<int, double, double> picture)
        {
            int line = (n % SamplesPerFrame) / SamplesPerLine;
            double frac = (n % SamplesPerLine) / (double)SamplesPerLine;
            if (line >= Lines - 2)
                return 0;
            if (frac < 0.08)
                return -0.3;
            return picture(line, (frac - 0.08) / 0.92);
        }

        /// <summary>
        /// Writes frames of samples; sample(n, channel) is -1..1, 16-bit samples scaled by 32768.
        /// </summary>
        public static string Write(int bits, int channels, int frames, Func<int, int, double> sample)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            int count = frames * SamplesPerFrame;
            int bytes = bits / 8;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray());
                w.Write(36 + count * channels * bytes);
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                w.Write((short)1);
                w.Write((short)channels);
                w.Write(Rate);
                w.Write(Rate * channels * bytes);
                w.Write((short)(channels * bytes));
                w.Write((short)bits);
                w.Write("data".ToCharArray());
                w.Write(count * channels * bytes);
                for (int n = 0; n < count; n++)
                    for (int c = 0; c < channels; c++)
                    {
                        double v = Math.Max(-1, Math.Min(32767 / 32768.0, sample(n, c)));
                        if (bits == 16)
                            w.Write((short)Math.Round(v * 32768));
                        else
                            w.Write((byte)Math.Round(128 + v * 127));
                    }
            }
            return path;
        }
    }
}
