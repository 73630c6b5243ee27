/*
 * Accumulates decoded colour into per-pixel double buffers by stamping an aperture kernel for each
 * run of pixels, then converts the sums into a 32-bit bitmap exposed as Image. ClearBuffers must
 * run before a frame is drawn with AddPixel or AddPixels, and BuffersToImage after, since pixels
 * are added rather than written.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using System.Runtime.InteropServices;

namespace NBSCLib
{
    public class PixelOutBuffer : IDisposable
    {
        private NBSCDecoder decoder;

      
        /// <summary>
        /// The raster plus an aperture-sized margin on each side.
        /// </summary>
        private Size size;
        

        /// <summary>
        /// Packed output, four bytes per pixel.
        /// </summary>
        private byte[] bufY;
        private double[] bufR;
        private double[] bufG;
        private double[] bufB;
       

        private Bitmap bmpY;
        

        private int pixelCount;

        public NBSCDecoder Decoder { get { return decoder; } }
        public Size Size { get { return size; } }

        public Image Image { get { return bmpY; } }

       

        private ApertureStamp[] Stamps;
        

        public PixelOutBuffer(NBSCDecoder decoder)
        {
            this.decoder = decoder;

            size = new Size((decoder.Aperture.Size.Width*2) + decoder.SamplesPerLine * decoder.RasterHeight, (decoder.Aperture.Size.Height*2)+(decoder.Format.Lines * decoder.RasterHeight));

            pixelCount = Size.Width * Size.Height;

            bufY = new byte[pixelCount * 4];
            bufR= new double[pixelCount];
            bufG= new double[pixelCount];
            bufB=  new double[pixelCount];
            


            bmpY = new Bitmap(Size.Width, Size.Height, PixelFormat.Format32bppRgb);

            // Stamps are indexed by run length; index 0 stays null because AddPixels returns early
            // for n of 0, and runs of 2*RasterHeight or more fall back to single pixels.
            Stamps = new ApertureStamp[decoder.RasterHeight * 2];

            for (int x = 1; x < decoder.RasterHeight * 2; x++)
                Stamps[x] = new ApertureStamp(x, decoder.Aperture);
     
        }

        /// <summary>
        /// bufY is not cleared because BuffersToImage rewrites every colour byte.
        /// </summary>
        public void ClearBuffers()
        {
            for (int i = 0; i < pixelCount; i++)
            {
                bufR[i] = 0;
                bufG[i] = 0;
                bufB[i] = 0;
            }

        }

        

        /// <summary>
        /// Clamps each channel to a byte, then copies in one block when rows are unpadded, or row
        /// by row by stride otherwise; the bitmap stays locked only during the copy.
        /// </summary>
        public void BuffersToImage()
        {
            int p = 0;
            for (int i = 0; i < pixelCount; i++)
            {
                
                // The byte order in memory is blue, green, red.
                bufY[p++] = LimCC(bufB[i]);
                bufY[p++] = LimCC(bufG[i]);
                bufY[p++] = LimCC(bufR[i]);
                // The fourth byte is unused in Format32bppRgb.
                p++;

            }




            BitmapData data = bmpY.LockBits(new Rectangle(Point.Empty, Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);

            try
            {
               
                if (data.Stride == (Size.Width * 4))
                {
                    Marshal.Copy(bufY, 0, data.Scan0, pixelCount * 4);
                }
                else
                {
                    IntPtr p2 = data.Scan0;
                    int s=0;
                    for (int j = 0; j < Size.Height; j++)
                    {
                        Marshal.Copy(bufY, s, p2, Size.Width * 4);
                        s += (4 * Size.Width);
                        p2 = new IntPtr(p2.ToInt32() + data.Stride);
                    }
                }
            }
            
            finally
            {
                
                bmpY.UnlockBits(data);
            }


        }

        

        /// <summary>
        /// Adds the aperture weights times the colour into a window whose top-left is p; offsets
        /// outside the buffer are skipped rather than failing.
        /// </summary>
        public void AddPixel(Point p, double R, double G,double B)
        {
            int o = p.X + (p.Y * Size.Width);

            Aperture ap = decoder.Aperture;

            for (int y = 0; y < ap.Size.Height; y++)
            {
                int q = o;

                for (int x = 0; x < ap.Size.Width; x++)
                {
                    if(q>=0 && q<pixelCount)
                    {
                        double a = ap.Pixels[x, y];

                        bufB[q] += (a*B);
                        bufG[q] += (a*G);
                        bufR[q] += (a * R);

                    }

                    q++;


                }

                o+=Size.Width;


            }


        }

        public void AddPixels(Point p,int n, double R, double G, double B)
        {
            if (n == 0)
                return;

            // Runs with no prebuilt stamp are drawn one pixel at a time.
            if (n >= Stamps.Length)
            {
                Point q=p;
                for (int i = 0; i < n; i++)
                {
                    AddPixel(q, R, G, B);
                    q.X += 1;
                }

                return;
            }

            // Otherwise the stamp for run length n is added in one pass, with the same bounds
            // check.
            ApertureStamp ap = Stamps[n];

            int o = p.X + (p.Y * Size.Width);

            for (int y = 0; y < ap.Size.Height; y++)
            {
                int q = o;

                for (int x = 0; x < ap.Size.Width; x++)
                {
                    if (q >= 0 && q < pixelCount)
                    {
                        double a = ap.Pixels[x, y];

                        bufB[q] += (a * B);
                        bufG[q] += (a * G);
                        bufR[q] += (a * R);

                    }

                    q++;


                }

                o += Size.Width;


            }

        }



        /// <summary>
        /// Maps 0..1 to 0..255 with clamping; 0.5 gives 127 after truncation.
        /// </summary>
        protected byte LimCC(double x)
        {
            if (x < 0.0)
                return 0;
            x *= 255.0;
            if (x > 255)
                return 255;
            return (byte)x;
            
        }

       
        
        #region IDisposable Members

        public void Dispose()
        {
            if (bmpY != null)
            {
                bmpY.Dispose();
                bmpY = null;
            }
        }

        #endregion
    }



}
