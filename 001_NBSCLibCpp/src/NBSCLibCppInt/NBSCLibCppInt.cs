using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NBSCLibCppInt
{
    /// <summary>
    /// Fixed-point twin of ApertureStampCpp, holding ints instead of doubles in its native array.
    /// </summary>
    public class ApertureStampCppInt : IDisposable
    {
        private int repetitions;

        private ValueType size;

        private unsafe int* pixels;

        public int Repetitions => repetitions;
        public ValueType Size => size;
        public unsafe int* Pixels => pixels;

        private void dn()
        {
            dp();
        }

        private unsafe void dp()
        {
            // Runs on both dispose paths, so the array is released whether or not disposing is
            // true.
            Module1.delete(pixels);
            pixels = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                dn();
                return;
            }

            dp();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Same layout as PixelOutBufferCpp, but the colour planes hold fixed-point ints with eight
    /// fractional bits.
    /// </summary>
    public class PixelOutBufferCppInt : IDisposable
    {
        private NBSCLib.Aperture aperture;

        private ValueType size;

        private unsafe byte* bufY;

        private unsafe int* bufR;

        private unsafe int* bufG;

        private unsafe int* bufB;

        private Bitmap bmpY;

        private int pixelCount;

        private ApertureStampCppInt[] Stamps;

        private byte LimCC(int val)
        {
            byte result;
            if (val < 0)
            {
                result = 0;
            }
            else
            {
                // Dropping eight fractional bits gives the channel byte; for example 32768 shifts
                // to 128, and 65536 or more clamps to 255.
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

        private void dq()
        {
            // The bitmap is managed, so it is disposed only when disposing is true.
            bmpY?.Dispose();
            dr();
        }

        private unsafe void dr()
        {
            // Pointers are nulled after delete so repeated disposal does not free a block twice.
            if (bufY != null)
            {
                Module1.delete(bufY);
            }

            bufY = null;
            if (bufR != null)
            {
                Module1.delete(bufR);
            }

            bufR = null;
            if (bufG != null)
            {
                Module1.delete(bufG);
            }

            bufG = null;
            if (bufB != null)
            {
                Module1.delete(bufB);
            }

            bufB = null;
        }

        /// <summary>
        /// Clears only the colour planes, four bytes per int; 1000 pixels clear 4000 bytes per
        /// plane.
        /// </summary>
        public unsafe void ClearBuffers()
        {
            Module1.memset(bufR, 0, (uint) (pixelCount * 4));
            Module1.memset(bufG, 0, (uint) (pixelCount * 4));
            Module1.memset(bufB, 0, (uint) (pixelCount * 4));
        }

        public Image Image => bmpY;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                dq();
                return;
            }

            dr();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
