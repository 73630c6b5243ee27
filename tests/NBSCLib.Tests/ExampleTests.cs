using System;
using System.Drawing;
using System.IO;
using NBSCExample;
using Xunit;

namespace NBSCLib.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void WritesEveryDecodedFrameUntilTheRecordingEnds()
        {
            string path = Recording.Write(16, 1, 6, (n, c) => Recording.Picture(n, (line, frac) => 0.7));
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Assert.Equal(0, Program.Main(new[] { path, "NBTV_Club", folder }));

            // The decoder starts on a random line and pulls its frames into lock, so six frames of
            // recording give one frame more or less.
            string[] frames = Directory.GetFiles(folder, "frame_*.png");
            Assert.InRange(frames.Length, 5, 7);
            using (Image image = Image.FromFile(Path.Combine(folder, string.Format("frame_{0:0000}.png", frames.Length - 1))))
                Assert.Equal(new Size(624, 170), image.Size);

            Assert.Equal(1, Program.Main(new[] { path, "PAL", folder }));
        }
    }
}
