/*
 * Draws eight equal-height full-width bars down the rectangle; bar i takes red from bit 1, green
 * from bit 2 and blue from bit 0, so i=3 is magenta and i=7 white.
 */
using System.Drawing;

namespace NBSCLib
{
    class TestCardPlainBars1 : ITestCard
    {
       

        #region ITestCard Members

        public void Draw(Graphics g, RectangleF r, bool wide, float aspect)
        {
            float h=r.Height/8f;

            float y = r.Top;

            for (int i = 0; i < 8; i++)
            {

                using (Brush b = new SolidBrush(Color.FromArgb((i&2)>0?255:0, (i & 4) > 0 ? 255 : 0, (i & 1) > 0 ? 255 : 0)))
                    g.FillRectangle(b, r.X, y, r.Width, h);

                y+=h;
            }


           
        }

        public string Name {get{return "Plain Bars Long";} }
        #endregion
    }
}
