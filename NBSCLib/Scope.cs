/*
 * Carries per-sample signal values to scope displays, either bundled for an event delegate or
 * passed through an interface that also receives decoder sync calls.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace NBSCLib
{
    public struct ScopeEventArgs
    {
        /// <summary>
        /// These fields match the Sample parameters one for one and in the same order.
        /// </summary>
        public double BB, Y, C, I, Q, R, G, B, syncTip, syncLevel, burst;
    }
    public delegate void ScopeEvent(object sender, ScopeEventArgs args);
    public interface IScope
    {
        void Sync(NBSCDecoder dec, bool frame);
        void Sample(double BB, double Y, double C, double I, double Q, double R, double G, double B, double syncTip, double syncLevel, double burst);
    }
}
