// Plain stand-in for Stimulsoft Reports (drawing types), written from this program's callers: the
// object model and a template file format of its own. Render fills the SQL sources, the viewer
// shows the rows with fields and aggregates filled in and Print prints those plain lines; layout
// and the designer are not rebuilt.
using System.Drawing;

namespace Stimulsoft.Base.Drawing
{
    /// <summary>A rectangle in report units.</summary>
    public struct RectangleD
    {
        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public enum StiBorderSides
    {
        All
    }

    public enum StiPenStyle
    {
        Solid
    }

    public enum StiTextHorAlignment
    {
        Left,
        Center,
        Right
    }

    public enum StiVertAlignment
    {
        Top,
        Center
    }

    public class StiBorder
    {
        public StiBorder(StiBorderSides side, Color color, double size, StiPenStyle style)
        {
            Side = side;
            Color = color;
            Size = size;
            Style = style;
        }

        public StiBorderSides Side { get; private set; }
        public Color Color { get; private set; }
        public double Size { get; private set; }
        public StiPenStyle Style { get; private set; }
    }

    public abstract class StiBrush
    {
    }

    public class StiSolidBrush : StiBrush
    {
        public StiSolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }
}
