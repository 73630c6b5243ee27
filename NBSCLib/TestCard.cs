/*
 * Draws test patterns into a rectangle of a Graphics surface through the ITestCard interface, and
 * lists them from a factory. The grid card draws a white grid on black with one row of coloured
 * cells near the middle. The moiré card draws black and white runs whose width grows line by line.
 * The two map cards fill a bitmap with a colour plane built from two axes, then copy it to the
 * rectangle's top-left corner. Each card draws only from its arguments and keeps no state between
 * calls.
 */
using System.Drawing;

namespace NBSCLib
{
	internal class TestCardGrid : ITestCard
	{
		#region ITestCard Members

		public void Draw(Graphics g, RectangleF r, bool wide, float aspect)
		{
			if (!wide)
			{
				aspect = 1.0f / aspect;
			}

			int w = (int)(r.Width / 6.0f);
			if (w < 2)
				w = 2;
			// Row height follows the aspect so the cells keep its shape; for a 300x200 rectangle
			// with aspect 1.5 and wide set, w is 50 and h is 1.5*200*50/300 = 50.
			int h = (int)(aspect*r.Height * w / r.Width);
			if (h < 2)
				h = 2;

			g.FillRectangle(Brushes.Black, r);

			for (float x = r.Left; x < r.Right; x += w)
				g.DrawLine(Pens.White, x, r.Top, x, r.Bottom);

			for (float y = r.Top; y < r.Bottom; y += h)
				g.DrawLine(Pens.White, r.Left, y, r.Right, y);

			int b = 1;
			// Places the colour row one pixel below the grid line at or above mid-height; for
			// height 200 and h 50 that is Top+101.
			float yofs = r.Top + 1 + h * (int)(r.Height / (2 * h));
			for (float x = r.Left; x < r.Right; x += w)
			{
				// The value-2 bit of b sets red, the value-4 bit green and the value-1 bit blue,
				// so the cells run blue, red, magenta, green and so on; only the low three bits
				// count, so the eighth cell is black.
				using (Brush br = new SolidBrush(Color.FromArgb(((b & 2) > 0 ? 255 : 0), ((b & 4) > 0 ? 255 : 0), ((b & 1) > 0 ? 255 : 0))))
					g.FillRectangle(br, x + 1, yofs, w - 1, h - 1);
				++b;
			}

		}

		public string Name { get { return "Grid 6"; } }

		#endregion
	}


	// Statics to create various internal test cards, for testing and per-test.
	public class TestCardFactory
	{

		public static ITestCard[] GetAllTestCards()
		{
			return new ITestCard[]{ 
				new TestCardPlainBars1(), 
				new TestCardMoire(), 
				new TestCardGrid(),
				new TestCardIQ(),
				new TestCardUV()};
		}

	}

	internal class TestCardMoire : ITestCard
	{
		#region ITestCard Members

		public void Draw(Graphics screen, RectangleF r, bool wide, float aspect)
		{

			int hstep = 1;
			float left;

			// Starts at the bottom line with one-pixel runs and widens the runs by one pixel on
			// each line upwards, so the pattern gets coarser towards the top.
			for (float y = r.Bottom-1; y >= r.Top; y--)
			{
				bool color = true;

				for (left = r.Left; left < r.Right; left += hstep)
				{
					screen.FillRectangle((color) ? Brushes.Black : Brushes.White, left, y, hstep, 1); 
					color = !color;

				}
				hstep++;
			}

		}

		public string Name { get { return "Moiré"; } }

		#endregion
	}

	internal class TestCardIQ : ITestCard
	{
		#region ITestCard Members

		public void Draw(Graphics screen, RectangleF r, bool wide, float aspect)
		{
			float bias = 0.5f;
			int width = (int)r.Width;
			int height = (int)r.Height;

			using (Bitmap bm = new Bitmap(width, height))
			{
				for (int x = 0; x < width; x++)
				{
					// x maps to -0.5..0.5 from left to right and y to 0.5..-0.5 from top to
					// bottom; each pixel adds both through fixed coefficients to the 0.5 mid-grey
					// bias.
					float uNormal = -0.5f + 1f*(x/(float)width);

					for (int y = 0; y < height; y++)
					{
						float vNormal = 0.5f - 1f*(y/(float)height);

						int red   = Lim(bias +  0.9563f*uNormal + 0.6210f*vNormal);
						int green = Lim(bias -  0.2721f*uNormal - 0.6474f*vNormal);
						int blue  = Lim(bias -  1.1070f*uNormal + 1.7046f*vNormal);

						bm.SetPixel(x, y, Color.FromArgb(red, green, blue));

					}
				}

				screen.DrawImage(bm, r.X, r.Y);
			}
		
		}

		public string Name { get { return "IQ Map"; } }

		#endregion

		/// <summary>
		/// Scales 0..1 to 0..255 and clamps the result; 0.5 gives 127 because the cast truncates.
		/// </summary>
		protected int Lim(float x) { int z = (int)(255f*x); if (z < 0) return 0; if (z > 255) return 255; return z; }

	}

	internal class TestCardUV : ITestCard
	{
		#region ITestCard Members

		public void Draw(Graphics screen, RectangleF r, bool wide, float aspect)
		{
			float bias = 0.5f;
			int width = (int)r.Width;
			int height = (int)r.Height;

			using (Bitmap bm = new Bitmap(width, height))
			{
				for (int x = 0; x < width; x++)
				{
					float uNormal = -0.5f + 1f * (x / (float)width);

					for (int y = 0; y < height; y++)
					{
						float vNormal = 0.5f - 1f * (y / (float)height);

						int red = Lim(bias + 1.13983f*vNormal);
						int green = Lim(bias -  0.39465f*uNormal - 0.58060f*vNormal );
						int blue = Lim(bias +  2.03211f*uNormal);

						bm.SetPixel(x, y, Color.FromArgb(red, green, blue));

					}
				}

				screen.DrawImage(bm, r.X, r.Y);
			}


		}

		public string Name { get { return "UV Map"; } }

		#endregion

		protected int Lim(float x) { int z = (int)(255f * x); if (z < 0) return 0; if (z > 255) return 255; return z; }

	}
}
