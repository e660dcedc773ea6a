// Plain stand-in for Stimulsoft Reports (page, bands and texts), written from this program's
// callers: the object model and a template file format of its own. Render fills the SQL sources,
// the viewer shows the rows with fields and aggregates filled in and Print prints those plain
// lines; layout and the designer are not rebuilt.
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using Stimulsoft.Base.Drawing;

namespace Stimulsoft.Report.Components
{
    public enum StiPageOrientation
    {
        Portrait,
        Landscape
    }

    public class StiMargins
    {
        public StiMargins(double left, double right, double top, double bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    public abstract class StiComponent
    {
        protected StiComponent()
        {
            Name = "";
        }

        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Position inside the parent, kept for the template file; the lines of the viewer and of
        /// the print follow it (texts at the same Top make one line, their cells ordered by Left).
        /// </summary>
        internal double Left { get; set; }
        internal double Top { get; set; }

        /// <summary>The container this component was added to.</summary>
        internal StiContainer Parent { get; set; }

        /// <summary>The page the component sits on; a page is its own page.</summary>
        public StiPage Page
        {
            get
            {
                if (this is StiPage)
                {
                    return (StiPage)this;
                }
                return Parent == null ? null : Parent.Page;
            }
        }
    }

    public class StiContainer : StiComponent
    {
        public StiContainer()
        {
            Components = new StiComponentsCollection(this);
        }

        public StiComponentsCollection Components { get; private set; }
    }

    public class StiPage : StiContainer
    {
        public StiPage()
        {
            // A4 less 1 cm margins, in centimetres (the report unit the callers use).
            Name = "Page1";
            Margins = new StiMargins(1, 1, 1, 1);
            Orientation = StiPageOrientation.Portrait;
            PaperSize = PaperKind.A4;
            Width = 19;
            Height = 27.7;
        }

        public StiMargins Margins { get; set; }
        public StiPageOrientation Orientation { get; set; }
        public PaperKind PaperSize { get; set; }
    }

    public abstract class StiBand : StiContainer
    {
    }

    public class StiPageHeaderBand : StiBand
    {
    }

    public class StiHeaderBand : StiBand
    {
    }

    public class StiDataBand : StiBand
    {
        public string DataSourceName { get; set; }
    }

    public class StiFooterBand : StiBand
    {
    }

    public class StiPageFooterBand : StiBand
    {
    }

    public class StiSimpleText : StiComponent
    {
        public StiSimpleText()
        {
            Text = "";
        }

        /// <summary>The text as written, "{...}" expressions included.</summary>
        public string Text { get; set; }
        public bool WordWrap { get; set; }
    }

    public class StiText : StiSimpleText
    {
        public StiText()
        {
            Margins = new StiMargins(0, 0, 0, 0);
            HorAlignment = StiTextHorAlignment.Left;
            VertAlignment = StiVertAlignment.Top;
        }

        public StiText(RectangleD rect)
            : this()
        {
            Left = rect.X;
            Top = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
        }

        public Font Font { get; set; }
        public StiBorder Border { get; set; }
        public StiBrush TextBrush { get; set; }
        public StiMargins Margins { get; set; }
        public StiTextHorAlignment HorAlignment { get; set; }
        public StiVertAlignment VertAlignment { get; set; }
    }

    public class StiComponentsCollection : CollectionBase
    {
        private readonly StiContainer owner;

        public StiComponentsCollection(StiContainer owner)
        {
            this.owner = owner;
        }

        public void Add(StiComponent component)
        {
            component.Parent = owner;
            List.Add(component);
        }

        /// <summary>The direct child of that name, or null.</summary>
        public StiComponent this[string name]
        {
            get
            {
                foreach (StiComponent c in List)
                {
                    if (c.Name == name)
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public class StiPagesCollection : CollectionBase
    {
        public void Add(StiPage page)
        {
            // A new report starts with an empty "Page1" (ReportPrint uses Pages[0] at once); a page
            // added under the same name takes the place of that empty page instead of hiding behind it.
            for (int i = 0; i < List.Count; i++)
            {
                if (this[i].Name == page.Name && this[i].Components.Count == 0)
                {
                    List[i] = page;
                    return;
                }
            }
            List.Add(page);
        }

        public StiPage this[int index]
        {
            get { return (StiPage)List[index]; }
        }

        /// <summary>The page of that name, or null.</summary>
        public StiPage this[string name]
        {
            get
            {
                foreach (StiPage p in List)
                {
                    if (p.Name == name)
                    {
                        return p;
                    }
                }
                return null;
            }
        }
    }
}
