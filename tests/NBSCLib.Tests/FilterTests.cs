using Xunit;

namespace NBSCLib.Tests
{
    public class FilterTests
    {
        [Fact]
        public void MirroredDefinitionsAppliedAndStreamed()
        {
            Assert.Equal(new double[] { 1, 2, 3, 2, 1 }, new FIRdef(new double[] { 1, 2, 3 }, true, true).Vals);
            FIRdef even = new FIRdef(new double[] { 1, 2, 3 }, true, false);
            Assert.Equal(new double[] { 1, 2, 3, 3, 2, 1 }, even.Vals);
            Assert.Equal(6, even.Length);

            // Apply: positions outside the buffer count as zero.
            double[] ret = new double[3];
            new FIRdef(new double[] { 1, 10 }, false, false).Apply(new double[] { 1, 2, 3 }, 0, ret);
            Assert.Equal(new double[] { 21, 32, 3 }, ret);

            // Streaming through FIRrunner: an impulse brings the taps out in order, then zeros.
            FIR fir = new FIR(new FIRdef(new double[] { 0.5, 0.25, 0.125 }, true, true));
            double[] outs = new double[6];
            for (int i = 0; i < outs.Length; i++)
                outs[i] = fir.AddSample(i == 0 ? 1 : 0);
            Assert.Equal(new double[] { 0.5, 0.25, 0.125, 0.25, 0.5, 0 }, outs);
            Assert.Equal(0, fir.Current);
        }
    }
}
