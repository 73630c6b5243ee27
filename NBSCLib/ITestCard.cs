/*
 * Contract for objects that draw a named test card into a Graphics rectangle.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NBSCLib
{
    public interface ITestCard
    {
        void Draw(Graphics g, RectangleF r, bool wide, float aspect);
        string Name { get; }
    }
}
