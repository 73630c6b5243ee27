using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NBSCLibCpp
{
    /// <summary>
    /// Owns one native array of doubles; Dispose releases it and leaves Pixels null.
    /// </summary>
    public class ApertureStampCpp : IDisposable
    {
        private int repetitions;

        private ValueType size;

        private unsafe double* pixels;

        public int Repetitions => repetitions;
        public ValueType Size => size;
        public unsafe double* Pixels => pixels;

        private void dj()
        {
            dk();
        }

        private unsafe void dk()
        {
            // Runs on both dispose paths, so this releases the array whether or not disposing is
            // true.
            Module1.delete(pixels);
            pixels = null;
        }

        /// <summary>
        /// Only the disposing path may reach managed objects; the other path touches native memory
        /// alone.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                dj();
                return;
            }

            dk();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Holds one native byte plane and three double colour planes of pixelCount elements each, plus
    /// the bitmap that shows them.
    /// </summary>
    public class PixelOutBufferCpp : IDisposable
    {
        private NBSCLib.Aperture aperture;

        private ValueType size;

        private unsafe byte* bufY;

        private unsafe double* bufR;

        private unsafe double* bufG;

        private unsafe double* bufB;

        private Bitmap bmpY;

        private int pixelCount;

        private ApertureStampCpp[] Stamps;

        private byte LimCC(double val)
        {
            byte result;
            if (val < 0.0)
            {
                result = 0;
            }
            else
            {
                // Channels are held as fractions, so 1.0 maps to 255; for example 0.5 gives 127.5,
                // truncated to 127.
                val *= 255.0;
                if (val > 255.0)
                {
                    result = 255;
                }
                else
                {
                    result = (byte) ((uint) val & byte.MaxValue);
                }
            }

            return result;
        }

        private void dl()
        {
            // The bitmap is a managed object, so it is disposed only when disposing is true.
            bmpY?.Dispose();
            dm();
        }

        private unsafe void dm()
        {
            // Each pointer is nulled after delete so a second call does not free the same block
            // twice.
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
        /// Clears only the colour planes; the byte plane keeps its contents. Eight bytes per
        /// double, so 1000 pixels clear 8000 bytes per plane.
        /// </summary>
        public unsafe void ClearBuffers()
        {
            Module1.memset(bufR, 0, (uint) (pixelCount * 8));
            Module1.memset(bufG, 0, (uint) (pixelCount * 8));
            Module1.memset(bufB, 0, (uint) (pixelCount * 8));
        }

        public Image Image => bmpY;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                dl();
                return;
            }

            dm();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
