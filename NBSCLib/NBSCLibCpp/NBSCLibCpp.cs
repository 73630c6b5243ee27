/*
 * Renders horizontal runs of colour into a bitmap by adding precomputed aperture stamps into three
 * double planes held in native memory. ApertureStampCpp copies an NBSCLib.ApertureStamp into a
 * flat row-major array, and PixelOutBufferCpp builds one stamp per run length below 2 ×
 * rasterHeight at construction. Callers clear the planes with ClearBuffers, add runs with
 * AddPixels, then call BuffersToImage, which clamps the planes to bytes in bufY and copies them
 * into the bitmap exposed by Image. CopyToBitmap is shared with the fixed-point buffer, and
 * Dispose frees the native blocks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace NBSCLibCpp
{
    public class ApertureStampCpp : IDisposable
    {
        private int repetitions;

        /// <summary>
        /// Holds a boxed Size; readers unbox it with a (Size) cast.
        /// </summary>
        private ValueType size;

        private unsafe double* pixels;

        public int Repetitions => repetitions;
        public ValueType Size => size;
        public unsafe double* Pixels => pixels;

        /// <summary>
        /// ApertureStamp's sum of repetitions apertures, each one pixel further right.
        /// </summary>
        public unsafe ApertureStampCpp(int repetitions, NBSCLib.Aperture aperture)
        {
            this.repetitions = repetitions;
            // The managed stamp is built first and then copied; only its size and weights are
            // kept.
            NBSCLib.ApertureStamp stamp = new NBSCLib.ApertureStamp(repetitions, aperture);
            int width = stamp.Size.Width;
            int height = stamp.Size.Height;
            size = stamp.Size;

            // Eight bytes per double. The two-dimensional stamp, indexed [x, y], is flattened so
            // (x, y) lands at x + y * width; in a 5-wide stamp, (2, 1) lands at 7.
            pixels = (double*) CRuntime.@new((uint) (width * height * 8));
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    pixels[x + y * width] = stamp.Pixels[x, y];
                }
            }
        }

        private void ReleaseAll()
        {
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            // pixels is nulled after release so the Pixels property stops returning the freed
            // block.
            CRuntime.delete(pixels);
            pixels = null;
        }

        /// <summary>
        /// Both branches free the native block; the disposing branch goes through ReleaseAll, which
        /// does nothing more for a stamp.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseAll();
                return;
            }

            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class PixelOutBufferCpp : IDisposable
    {
        private NBSCLib.Aperture aperture;

        private ValueType size;

        /// <summary>
        /// Staging buffer of 4 bytes per pixel laid out as the bitmap's rows without padding;
        /// BuffersToImage fills it and CopyToBitmap reads it.
        /// </summary>
        private unsafe byte* bufY;

        /// <summary>
        /// Accumulation planes with one double per pixel, where 1.0 maps to a byte of 255 in LimCC.
        /// </summary>
        private unsafe double* bufR;

        private unsafe double* bufG;

        private unsafe double* bufB;

        private Bitmap bmpY;

        private int pixelCount;

        /// <summary>
        /// Indexed by run length. Slot 0 stays null, and AddPixels never reads it because a
        /// zero-length run returns early.
        /// </summary>
        private ApertureStampCpp[] Stamps;

        /// <summary>
        /// The image is the raster scaled by rasterHeight plus twice the aperture size, as in
        /// PixelOutBuffer.
        /// </summary>
        public unsafe PixelOutBufferCpp(NBSCLib.Aperture aperture, int samplesPerLine, int rasterHeight, int lines)
        {
            this.aperture = aperture;
            // Example: a 3×3 aperture, 10 samples per line, rasterHeight 2 and 5 lines give 3*2+20
            // = 26 by 3*2+10 = 16, so pixelCount is 416.
            Size s = new Size(aperture.Size.Width * 2 + samplesPerLine * rasterHeight, aperture.Size.Height * 2 + lines * rasterHeight);
            size = s;
            pixelCount = s.Width * s.Height;

            bufY = (byte*) CRuntime.@new((uint) (pixelCount * 4));
            bufR = (double*) CRuntime.@new((uint) (pixelCount * 8));
            bufG = (double*) CRuntime.@new((uint) (pixelCount * 8));
            bufB = (double*) CRuntime.@new((uint) (pixelCount * 8));
            // bufY is zeroed once because BuffersToImage writes only the first three bytes of each
            // pixel. The fourth byte keeps this zero, which Format32bppRgb ignores.
            CRuntime.memset(bufY, 0, (uint) (pixelCount * 4));
            // Memory from @new is not initialised, so the planes are zeroed before the first
            // AddPixels.
            ClearBuffers();

            bmpY = new Bitmap(s.Width, s.Height, PixelFormat.Format32bppRgb);

            Stamps = new ApertureStampCpp[rasterHeight * 2];
            // The loop starts at 1; with rasterHeight 2 the table holds stamps for runs of 1, 2
            // and 3 pixels.
            for (int x = 1; x < rasterHeight * 2; x++)
            {
                Stamps[x] = new ApertureStampCpp(x, aperture);
            }
        }

        /// <summary>
        /// Adds a horizontal run of n pixels with its top-left corner at p.
        /// </summary>
        public unsafe void AddPixels(Point p, int n, double R, double G, double B)
        {
            if (n == 0)
            {
                return;
            }

            // Runs longer than the stamp table are stamped one aperture per pixel.
            int count = 1;
            // With rasterHeight 2 the table length is 4. A run of n = 3 gives count 3 and one pass
            // with the three-wide stamp. A run of n = 6 gives count 1 and six passes of the single
            // aperture, at p.X through p.X + 5.
            if (n < Stamps.Length)
            {
                count = n;
                n = 1;
            }

            ApertureStampCpp ap = Stamps[count];
            Size apSize = (Size) ap.Size;
            Size s = (Size) size;

            for (int i = 0; i < n; i++)
            {
                // o is the linear index of this pass's stamp top-left, and each stamp row advances
                // it by the image width.
                int o = p.X + i + p.Y * s.Width;
                for (int y = 0; y < apSize.Height; y++)
                {
                    int q = o;
                    for (int x = 0; x < apSize.Width; x++)
                    {
                        // The test is on the linear index alone, which keeps every write inside
                        // the planes.
                        if (q >= 0 && q < pixelCount)
                        {
                            double a = ap.Pixels[x + y * apSize.Width];
                            // Weights are added, not assigned, so overlapping runs accumulate
                            // until ClearBuffers.
                            bufR[q] += a * R;
                            bufG[q] += a * G;
                            bufB[q] += a * B;
                        }

                        q++;
                    }

                    o += s.Width;
                }
            }
        }

        /// <summary>
        /// Converts the planes to bytes in the bitmap's blue, green, red order and copies them
        /// into the bitmap in one lock.
        /// </summary>
        public unsafe void BuffersToImage()
        {
            // d advances four bytes per pixel, giving the packed rows CopyToBitmap expects.
            byte* d = bufY;
            for (int i = 0; i < pixelCount; i++)
            {
                d[0] = LimCC(bufB[i]);
                d[1] = LimCC(bufG[i]);
                d[2] = LimCC(bufR[i]);
                d += 4;
            }

            CopyToBitmap(bmpY, bufY);
        }

        /// <summary>
        /// Copies 32-bit pixels, row after row, into the bitmap in one lock; the fixed-point
        /// buffer shares it.
        /// </summary>
        internal static unsafe void CopyToBitmap(Bitmap bmp, byte* src)
        {
            // src must hold Width × Height × 4 bytes in packed rows; the finally block unlocks the
            // bitmap even if a copy throws.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            try
            {
                // Rows are copied one by one in case the bitmap pads them.
                for (int y = 0; y < bmp.Height; y++)
                {
                    // The destination offset uses Stride and a long product, while the source
                    // offset uses the packed row width of Width × 4 bytes.
                    CRuntime.memcpy((byte*) data.Scan0 + (long) y * data.Stride, src + y * bmp.Width * 4, (uint) (bmp.Width * 4));
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }

        /// <summary>
        /// Clamps a plane value to a byte. For example, 0.5 becomes 127.5 and truncates to 127, 1.2
        /// becomes 306 and clamps to 255, and any negative value gives 0.
        /// </summary>
        private byte LimCC(double val)
        {
            byte result;
            if (val < 0.0)
            {
                result = 0;
            }
            else
            {
                val *= 255.0;
                if (val > 255.0)
                {
                    result = 255;
                }
                else
                {
                    result = (byte) val;
                }
            }

            return result;
        }

        private void ReleaseAll()
        {
            // The bitmap is disposed only on the disposing path; the native planes are freed on
            // both paths.
            bmpY?.Dispose();
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            // Each pointer is checked and then nulled, so a second call frees nothing again.
            if (bufY != null)
            {
                CRuntime.delete(bufY);
            }

            bufY = null;
            if (bufR != null)
            {
                CRuntime.delete(bufR);
            }

            bufR = null;
            if (bufG != null)
            {
                CRuntime.delete(bufG);
            }

            bufG = null;
            if (bufB != null)
            {
                CRuntime.delete(bufB);
            }

            bufB = null;
        }

        /// <summary>
        /// Zeroes only the three planes; bufY and the bitmap keep the last converted frame until
        /// BuffersToImage runs again.
        /// </summary>
        public unsafe void ClearBuffers()
        {
            CRuntime.memset(bufR, 0, (uint) (pixelCount * 8));
            CRuntime.memset(bufG, 0, (uint) (pixelCount * 8));
            CRuntime.memset(bufB, 0, (uint) (pixelCount * 8));
        }

        /// <summary>
        /// Returns the same Bitmap each time. BuffersToImage overwrites it in place, and this
        /// instance disposes it.
        /// </summary>
        public Image Image => bmpY;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseAll();
                return;
            }

            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
