/*
 * Holds FIR filter coefficients, optionally built by mirroring a half-set into a symmetric kernel,
 * and can convolve a whole buffer with them.
 */
namespace NBSCLib
{
    public class FIRdef
    {
        private double[] vals;
        private int length;

        public int Length { get { return length; } }
        public double[] Vals { get { return vals; } }

        /// <summary>
        /// With mirror, the input is copied forward and backward, and odd shares the centre tap:
        /// {a,b,c} gives a b c b a (length 5) when odd, and a b c c b a (length 6) otherwise.
        /// </summary>
        public FIRdef(double[] vals, bool mirror, bool odd)
        {
            if (!mirror)
            {
                length = vals.Length;
                this.vals = vals;
            }
            else
            {
                length = (vals.Length * 2) - (odd ? 1 : 0);

                this.vals = new double[length];

                for (int i = 0; i < vals.Length; i++)
                {
                    this.vals[i] = vals[i];
                    this.vals[length - 1 - i] = vals[i];
                }
            }
        }
        public void Apply(double[] buffer, int offset, double[] ret)
        {
            for (int i = 0; i < ret.Length; i++)
            {
                double v = 0;
                int p = i + offset;

                // Samples before the start or past the end of buffer count as zero.
                for (int j = 0; j < vals.Length; j++)
                {
                    double r;
                    if (p < 0 || p >= buffer.Length)
                        r = 0;
                    else
                        r = buffer[p];

                    v += vals[j] * r;
                    p++;



                }

                ret[i] = v;
            }


        }
    }
}
