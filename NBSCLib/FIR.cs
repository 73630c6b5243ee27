/*
 * Wraps a FIRdef's coefficients in a FIRrunner and feeds it one sample per AddSample call, keeping
 * the latest filter output readable through Current.
 */
using FIR;

namespace NBSCLib
{
    public class FIR
    {
        private FIRdef definition;
        private FIRrunner run;

        private double current;

        public double Current { get { return current; } }

        public FIRdef Definition { get { return definition; } }

        public FIR(FIRdef definition)
        {
            this.definition = definition;
            run = new FIRrunner(definition.Vals);

        }

        public double AddSample(double newVal)
        {
            current = run.Add(newVal);
            return current;
        }
    }
}
