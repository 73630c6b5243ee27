/*
 * Does the same stamping as the double buffer, but in fixed-point integers. Stamp weights are
 * scaled by 256 and rounded, colours are scaled by 255 and truncated, and their products are
 * summed in int planes. LimCC shifts each sum right by eight bits to get the byte, so a weight of
 * 1.0 and a colour of 1.0 give 256 × 255 = 65280, which shifts to 255. Call order, stamp table and
 * disposal match the double version, and BuffersToImage reuses its CopyToBitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace NBSCLibCppInt
{
    public class ApertureStampCppInt : IDisposable
    {
        private int repetitions;

        /// <summary>
        /// Holds a boxed Size; readers unbox it with a (Size) cast.
        /// </summary>
        private ValueType size;

        private unsafe int* pixels;

        public int Repetitions => repetitions;
        public ValueType Size => size;
        public unsafe int* Pixels => pixels;

        /// <summary>
        /// ApertureStamp's sum of repetitions apertures, each one pixel further right, with eight
        /// fractional bits (weight * 256).
        /// </summary>
        public unsafe ApertureStampCppInt(int repetitions, NBSCLib.Aperture aperture)
        {
            this.repetitions = repetitions;
            NBSCLib.ApertureStamp stamp = new NBSCLib.ApertureStamp(repetitions, aperture);
            int width = stamp.Size.Width;
            int height = stamp.Size.Height;
            size = stamp.Size;

            // Four bytes per int, row-major as in the double stamp.
            pixels = (int*) CRuntime.@new((uint) (width * height * 4));
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Math.Round rounds halves to even by default; a weight of 0.3 becomes 76.8
                    // and rounds to 77.
                    pixels[x + y * width] = (int) Math.Round(stamp.Pixels[x, y] * 256.0);
                }
            }
        }

        private void ReleaseAll()
        {
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            // The pointer is nulled after release so Pixels stops returning the freed block.
            CRuntime.delete(pixels);
            pixels = null;
        }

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

    public class PixelOutBufferCppInt : IDisposable
    {
        private NBSCLib.Aperture aperture;

        private ValueType size;

        private unsafe byte* bufY;

        /// <summary>
        /// Each term added to these planes is a weight in 1/256 units times a colour in 0–255
        /// units.
        /// </summary>
        private unsafe int* bufR;

        private unsafe int* bufG;

        private unsafe int* bufB;

        private Bitmap bmpY;

        private int pixelCount;

        private ApertureStampCppInt[] Stamps;

        /// <summary>
        /// The image is the raster scaled by rasterHeight plus twice the aperture size, as in
        /// PixelOutBuffer.
        /// </summary>
        public unsafe PixelOutBufferCppInt(NBSCLib.Aperture aperture, int samplesPerLine, int rasterHeight, int lines)
        {
            this.aperture = aperture;
            Size s = new Size(aperture.Size.Width * 2 + samplesPerLine * rasterHeight, aperture.Size.Height * 2 + lines * rasterHeight);
            size = s;
            pixelCount = s.Width * s.Height;

            bufY = (byte*) CRuntime.@new((uint) (pixelCount * 4));
            // Here each plane takes four bytes per pixel, the same byte count as bufY and half
            // that of the double planes.
            bufR = (int*) CRuntime.@new((uint) (pixelCount * 4));
            bufG = (int*) CRuntime.@new((uint) (pixelCount * 4));
            bufB = (int*) CRuntime.@new((uint) (pixelCount * 4));
            CRuntime.memset(bufY, 0, (uint) (pixelCount * 4));
            ClearBuffers();

            bmpY = new Bitmap(s.Width, s.Height, PixelFormat.Format32bppRgb);

            // As in the double buffer, slot 0 stays null, and runs of 1 to 2 × rasterHeight − 1
            // pixels get their own stamp.
            Stamps = new ApertureStampCppInt[rasterHeight * 2];
            for (int x = 1; x < rasterHeight * 2; x++)
            {
                Stamps[x] = new ApertureStampCppInt(x, aperture);
            }
        }

        /// <summary>
        /// Adds a horizontal run of n pixels with its top-left corner at p; colours are held with
        /// 1.0 as 255, so a stamp weight of 256 gives 255 after LimCC's shift.
        /// </summary>
        public unsafe void AddPixels(Point p, int n, double R, double G, double B)
        {
            if (n == 0)
            {
                return;
            }

            // Runs longer than the stamp table are stamped one aperture per pixel.
            int count = 1;
            if (n < Stamps.Length)
            {
                count = n;
                n = 1;
            }

            ApertureStampCppInt ap = Stamps[count];
            Size apSize = (Size) ap.Size;
            Size s = (Size) size;
            // Casting truncates. An R of 0.5 gives 127; with a weight of 128 it adds 16256, which
            // LimCC turns into 63.
            int r = (int) (R * 255.0);
            int g = (int) (G * 255.0);
            int b = (int) (B * 255.0);

            for (int i = 0; i < n; i++)
            {
                int o = p.X + i + p.Y * s.Width;
                for (int y = 0; y < apSize.Height; y++)
                {
                    int q = o;
                    for (int x = 0; x < apSize.Width; x++)
                    {
                        // As in the double version, only the linear index bounds the writes.
                        if (q >= 0 && q < pixelCount)
                        {
                            int a = ap.Pixels[x + y * apSize.Width];
                            bufR[q] += a * r;
                            bufG[q] += a * g;
                            bufB[q] += a * b;
                        }

                        q++;
                    }

                    o += s.Width;
                }
            }
        }

        /// <summary>
        /// Converts the planes to bytes in the bitmap's blue, green, red order and copies them
        /// into the bitmap as the double buffer does.
        /// </summary>
        public unsafe void BuffersToImage()
        {
            // Bytes are written blue, green, red; the fourth byte keeps the zero set in the
            // constructor.
            byte* d = bufY;
            for (int i = 0; i < pixelCount; i++)
            {
                d[0] = LimCC(bufB[i]);
                d[1] = LimCC(bufG[i]);
                d[2] = LimCC(bufR[i]);
                d += 4;
            }

            NBSCLibCpp.PixelOutBufferCpp.CopyToBitmap(bmpY, bufY);
        }

        /// <summary>
        /// The sign is tested before the shift. For example, 70000 shifts to 273 and clamps to 255,
        /// and 65280 gives 255.
        /// </summary>
        private byte LimCC(int val)
        {
            byte result;
            if (val < 0)
            {
                result = 0;
            }
            else
            {
                val >>= 8;
                if (val > 255)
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
            bmpY?.Dispose();
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            // Each pointer is nulled after release, so a second call frees nothing again.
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
        /// Zeroes only the int planes, at four bytes per pixel; call it before adding the next
        /// frame's runs.
        /// </summary>
        public unsafe void ClearBuffers()
        {
            CRuntime.memset(bufR, 0, (uint) (pixelCount * 4));
            CRuntime.memset(bufG, 0, (uint) (pixelCount * 4));
            CRuntime.memset(bufB, 0, (uint) (pixelCount * 4));
        }

        /// <summary>
        /// Returns the same Bitmap each time; BuffersToImage rewrites it in place, and it is
        /// disposed with this buffer.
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
