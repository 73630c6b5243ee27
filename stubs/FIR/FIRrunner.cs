// Stand-in for the outside FIR library: a small working streaming FIR filter with only the members
// that NBSCLib calls.
namespace FIR
{
    public class FIRrunner
    {
        private double[] taps;
        private double[] history;
        private int pos;

        public FIRrunner(double[] taps)
        {
            this.taps = taps;
            history = new double[taps.Length];
        }

        /// <summary>
        /// Takes the next input and returns the sum of taps[j] times the input j samples back;
        /// inputs before the first count as 0.
        /// </summary>
        public double Add(double x)
        {
            history[pos] = x;

            double sum = 0;
            int p = pos;
            for (int j = 0; j < taps.Length; j++)
            {
                sum += taps[j] * history[p];
                p = (p == 0) ? taps.Length - 1 : p - 1;
            }

            pos = (pos + 1) % taps.Length;
            return sum;
        }
    }
}
