// Stand-in for the chart control of System.Windows.Forms.DataVisualization.Charting: Mono ships
// only a skeleton whose Series.Add throws, and no registry serves a build for net48. A Control
// holding Series, ChartAreas, Titles and Legends with the members that src/ uses; it draws each
// series as a line in its area's Position, under the area's title. No axes, grids, zoom or fonts.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line }

    public enum AxisType { Primary, Secondary }

    public class ChartNamedElement
    {
        public string Name { get; set; }
    }

    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement, new()
    {
        public T this[string name] => this.First(e => e.Name == name);

        public T Add(string name)
        {
            var element = new T { Name = name };
            Add(element);
            return element;
        }
    }

    public class Chart : Control
    {
        public Chart()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public ChartNamedElementCollection<Series> Series { get; } = new ChartNamedElementCollection<Series>();
        public ChartNamedElementCollection<ChartArea> ChartAreas { get; } = new ChartNamedElementCollection<ChartArea>();
        /// <summary>
        /// Legends are held but never drawn, unlike in the library.
        /// </summary>
        public ChartNamedElementCollection<Legend> Legends { get; } = new ChartNamedElementCollection<Legend>();
        public TitleCollection Titles { get; } = new TitleCollection();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var area in ChartAreas)
            {
                var p = area.Position;
                // Position is used even when Auto is true, so an area left at its default fills
                // the whole control; the library lays out Auto areas itself and honours
                // InnerPlotPosition, which is ignored here.
                var box = new RectangleF(p.X * Width / 100, p.Y * Height / 100, p.Width * Width / 100, p.Height * Height / 100);
                var title = Titles.FirstOrDefault(t => t.DockedToChartArea == area.Name);
                if (title != null)
                    e.Graphics.DrawString(title.Text, Font, Brushes.Black, box.X, box.Y);
                var plot = RectangleF.Inflate(box, -10, -20);
                e.Graphics.DrawRectangle(Pens.Gray, plot.X, plot.Y, plot.Width, plot.Height);
                foreach (var series in Series.Where(s => s.ChartArea == area.Name && s.Points.Count > 1))
                {
                    // Each series is scaled to its own minimum and maximum whatever its YAxisType,
                    // whereas the library plots an area's series against shared primary or
                    // secondary axes.
                    double min = series.Points.Min(pt => pt.YValues[0]), max = series.Points.Max(pt => pt.YValues[0]);
                    double range = max > min ? max - min : 1;
                    // X comes from the point's index, evenly spaced, not from XValue as in the
                    // library.
                    var points = series.Points.Select((pt, i) => new PointF(
                        plot.X + plot.Width * i / (series.Points.Count - 1),
                        plot.Bottom - (float)((pt.YValues[0] - min) / range) * plot.Height)).ToArray();
                    using (var pen = new Pen(series.Color, Math.Max(1, series.BorderWidth)))
                        e.Graphics.DrawLines(pen, points);
                }
            }
        }
    }

    public class Series : ChartNamedElement
    {
        public DataPointCollection Points { get; } = new DataPointCollection();
        public string ChartArea { get; set; }
        public SeriesChartType ChartType { get; set; }
        public AxisType YAxisType { get; set; }
        public int BorderWidth { get; set; } = 1;
        public Color Color { get; set; } = Color.Black;
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
        public string AxisLabel { get; set; } = "";
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint { XValue = xValue, YValues = new[] { yValue } });
            return Count - 1;
        }
    }

    public class Legend : ChartNamedElement
    {
    }

    public class Title
    {
        public string Text { get; set; }
        public string DockedToChartArea { get; set; }
    }

    public class TitleCollection : Collection<Title>
    {
        public Title Add(string text)
        {
            var title = new Title { Text = text };
            Add(title);
            return title;
        }
    }

    public class ElementPosition
    {
        public ElementPosition() { }

        public ElementPosition(float x, float y, float width, float height)
        {
            X = x; Y = y; Width = width; Height = height;
            Auto = false;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 100;
        public float Height { get; set; } = 100;
        public bool Auto { get; set; } = true;
    }

    public class ChartArea : ChartNamedElement
    {
        public ElementPosition Position { get; set; } = new ElementPosition();
        public ElementPosition InnerPlotPosition { get; set; } = new ElementPosition();
        public Axis AxisX { get; } = new Axis();
        public Axis AxisX2 { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public Axis AxisY2 { get; } = new Axis();
        public Cursor CursorX { get; } = new Cursor();
        public Cursor CursorY { get; } = new Cursor();
    }

    public class Axis
    {
        public Grid MajorGrid { get; } = new Grid();
        public Grid MinorGrid { get; } = new Grid();
        public Font TitleFont { get; set; }
        public Color TitleForeColor { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public AxisScaleView ScaleView { get; } = new AxisScaleView();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public string Title { get; set; }
        public bool IsMarginVisible { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
    }

    public class LabelStyle
    {
        public bool IsStaggered { get; set; }
        public int Angle { get; set; }
        public string Format { get; set; }
        public bool IsEndLabelVisible { get; set; }
    }

    public class AxisScaleView
    {
        public bool Zoomable { get; set; }
    }

    public class AxisScrollBar
    {
        public bool Enabled { get; set; }
    }

    public class Cursor
    {
        public bool AutoScroll { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
    }
}
