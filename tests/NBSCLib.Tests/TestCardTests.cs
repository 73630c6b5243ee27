using System.Drawing;
using System.Linq;
using Xunit;

namespace NBSCLib.Tests
{
    public class TestCardTests
    {
        private static Bitmap Draw(ITestCard card)
        {
            Bitmap bmp = new Bitmap(96, 64);
            using (Graphics g = Graphics.FromImage(bmp))
                card.Draw(g, new RectangleF(0, 0, 96, 64), false, 1);
            return bmp;
        }

        [Fact]
        public void FiveCardsDrawWhatTheyDescribe()
        {
            ITestCard[] cards = TestCardFactory.GetAllTestCards();
            Assert.Equal(new[] { "Plain Bars Long", "Moiré", "Grid 6", "IQ Map", "UV Map" }, cards.Select(c => c.Name));

            // Plain Bars: eight bands from black at the top to white at the bottom; the second is blue.
            Bitmap bars = Draw(cards[0]);
            Assert.Equal(Color.Black.ToArgb(), bars.GetPixel(48, 2).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bars.GetPixel(48, 61).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bars.GetPixel(48, 10).ToArgb());

            // Moiré: the bottom row alternates single pixels from black.
            Bitmap moire = Draw(cards[1]);
            Assert.Equal(Color.Black.ToArgb(), moire.GetPixel(0, 63).ToArgb());
            Assert.Equal(Color.White.ToArgb(), moire.GetPixel(1, 63).ToArgb());

            // Grid: white lines on black, with a row of coloured cells near the middle.
            Bitmap grid = Draw(cards[2]);
            Assert.Equal(Color.White.ToArgb(), grid.GetPixel(0, 20).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), grid.GetPixel(5, 3).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), grid.GetPixel(5, 33).ToArgb());

            // The colour maps are grey in the middle; on the UV map red rises with V, blue with U.
            Color iq = Draw(cards[3]).GetPixel(48, 32);
            Assert.True(iq.R == 127 && iq.G == 127 && iq.B == 127, iq.ToString());
            Bitmap uv = Draw(cards[4]);
            Assert.Equal(255, uv.GetPixel(48, 0).R);
            Assert.Equal(0, uv.GetPixel(48, 63).R);
            Assert.Equal(0, uv.GetPixel(0, 32).B);
            Assert.Equal(255, uv.GetPixel(95, 32).B);
        }
    }
}
