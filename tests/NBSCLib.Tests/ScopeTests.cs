using System;
using System.Drawing;
using System.Windows.Forms;
using LazyWaveStreams;
using Xunit;

namespace NBSCLib.Tests
{
    public class ScopeTests
    {
        private const int Width = 240, Height = 150;

        /// <summary>
        /// Decodes a locked recording whose decoder line 5 is grey 0.25 and every other line 0.1,
        /// through a shown scope plotting luma only, and reads the screen back. Minimised, the scope
        /// is sized to zero height for one frame first.
        /// </summary>
        private static Bitmap Scope(Action<ScopeControl_Simple> settings, bool minimised = false)
        {
            // Decoder line 0 is the first line without a line pulse, recording line 30.
            string path = Recording.Write(16, 1, 48, (n, c) => Recording.Picture(n, (line, frac) => line == 3 ? 0.25 : 0.1));
            using (Form form = new Form())
            using (NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(NBSCStandard.NBTV_Club), new LazyWaveReader(path), false, new ApertureDefinition(1, 1)))
            {
                ScopeControl_Simple scope = new ScopeControl_Simple { Size = new Size(Width, Height), ShowY = true };
                settings(scope);
                form.Controls.Add(scope);
                form.Show();
                for (int i = 0; i < 40; i++)
                    decoder.DecodeFrame(false, null);

                decoder.ScopeList.Add(scope);
                if (minimised)
                {
                    scope.Height = 0;
                    decoder.DecodeFrame(false, null);
                    scope.Height = Height;
                }
                for (int i = 0; i < 5; i++)
                    decoder.DecodeFrame(false, null);

                Bitmap shot = new Bitmap(Width, Height);
                scope.DrawToBitmap(shot, new Rectangle(0, 0, Width, Height));
                scope.Dispose();
                return shot;
            }
        }

        /// <summary>
        /// Whether the luma trace of level v (0.5 - v / 3 of the height, where 0.25 gives 0.518 and
        /// 0.1 gives 0.207) passes column x.
        /// </summary>
        private static bool Trace(Bitmap shot, int x, double v)
        {
            int y = (int)((0.5 - v / 3) * Height);
            for (int dy = -2; dy <= 2; dy++)
                if (shot.GetPixel(x, y + dy).R > 40)
                    return true;
            return false;
        }

        [Fact]
        public void SingleLineShowsOnlyThatLine()
        {
            Bitmap all = Scope(s => { });
            Assert.True(Trace(all, Width / 2, 0.518));
            Assert.True(Trace(all, Width / 2, 0.207));

            Bitmap single = Scope(s => s.ShowSingleLine = 5);
            Assert.True(Trace(single, Width / 2, 0.518));
            Assert.False(Trace(single, Width / 2, 0.207));
        }

        [Fact]
        public void TracesComeBackAfterZeroSize()
        {
            Bitmap shot = Scope(s => { }, true);
            Assert.True(Trace(shot, Width / 2, 0.518));
            Assert.True(Trace(shot, Width / 2, 0.207));
        }

        [Fact]
        public void FrameSpansTheWidth()
        {
            Bitmap frame = Scope(s => s.ShowFrame = true);
            int line5 = (int)(Width * 5.5 / 32);
            Assert.True(Trace(frame, line5, 0.518));
            Assert.False(Trace(frame, line5, 0.207));
            Assert.True(Trace(frame, Width / 2, 0.207));
            Assert.False(Trace(frame, Width / 2, 0.518));
        }
    }
}
