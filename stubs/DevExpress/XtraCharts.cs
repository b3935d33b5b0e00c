// Stand-in for DevExpress.XtraCharts (a renderer, outside code, not served): a plain chart control
// that keeps its series, points, labels, legend and view settings and paints each series' name and
// its points' arguments and values as text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum ViewType { Funnel, Pie, Bar }

    public enum PointView { Argument, Values, ArgumentAndValues }

    public enum NumericFormat { General, Number, Percent }

    public enum LegendAlignmentVertical { Top, Center, Bottom }

    public enum FunnelSeriesLabelPosition { LeftColumn, Left, Center, Right, RightColumn }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, params object[] values)
        {
            Argument = argument?.ToString();
            Values = values;
        }

        public string Argument { get; }
        public object[] Values { get; }
    }

    public class SeriesPointCollection : List<SeriesPoint>
    {
    }

    public class SeriesLabelBase : ISupportInitialize
    {
        public string TextPattern { get; set; }
        public DefaultBoolean LineVisibility { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class FunnelSeriesLabel : SeriesLabelBase
    {
        public FunnelSeriesLabelPosition Position { get; set; }
    }

    public class SeriesViewBase : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class FunnelSeriesView : SeriesViewBase
    {
    }

    public class PieSeriesLabel : SeriesLabelBase
    {
    }

    public class PieSeriesView : SeriesViewBase
    {
    }

    public class BarSeriesLabel : SeriesLabelBase
    {
    }

    public class SideBySideBarSeriesView : SeriesViewBase
    {
    }

    public class PercentOptions
    {
        public bool ValueAsPercent { get; set; }
    }

    public class NumericOptions
    {
        public NumericFormat Format { get; set; }
        public int Precision { get; set; }
    }

    public class PointOptions
    {
        public PointView PointView { get; set; }
        public string Pattern { get; set; }
        public NumericOptions ValueNumericOptions { get; } = new NumericOptions();
    }

    public class FunnelPointOptions : PointOptions
    {
        public PercentOptions PercentOptions { get; } = new PercentOptions();
    }

    public class SeriesBase
    {
        public SeriesLabelBase Label { get; set; } = new SeriesLabelBase();
        public SeriesViewBase View { get; set; } = new SeriesViewBase();
    }

    public class Series : SeriesBase, ISupportInitialize
    {
        public Series() { }

        public Series(string name, ViewType viewType)
        {
            Name = name;
            switch (viewType)
            {
                case ViewType.Funnel:
                    View = new FunnelSeriesView();
                    Label = new FunnelSeriesLabel();
                    break;
                case ViewType.Pie:
                    View = new PieSeriesView();
                    Label = new PieSeriesLabel();
                    break;
                case ViewType.Bar:
                    View = new SideBySideBarSeriesView();
                    Label = new BarSeriesLabel();
                    break;
            }
        }

        public string Name { get; set; }
        public SeriesPointCollection Points { get; } = new SeriesPointCollection();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SeriesCollection : List<Series>
    {
        internal event Action Changed;
        public new void Add(Series series) { base.Add(series); Changed?.Invoke(); }
        public new void Clear() { base.Clear(); Changed?.Invoke(); }
    }

    public class Legend
    {
        public DefaultBoolean Visibility { get; set; }
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public bool TextVisible { get; set; }
    }

    public class BorderOptions
    {
        public DefaultBoolean Visibility { get; set; }
    }

    public partial class ChartControl : Control, ISupportInitialize
    {
        public ChartControl()
        {
            Series.Changed += Redraw;
            BackColor = Color.White;
        }

        public SeriesCollection Series { get; } = new SeriesCollection();
        public SeriesBase SeriesTemplate { get; } = new SeriesBase();
        public Legend Legend { get; } = new Legend();
        public BorderOptions BorderOptions { get; } = new BorderOptions();

        public Series[] SeriesSerializable
        {
            get => Series.ToArray();
            set { Series.Clear(); foreach (var series in value) Series.Add(series); }
        }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>The text the chart paints: one line per series name, one per point.</summary>
        public IList<string> GetLines()
        {
            var lines = new List<string>();
            foreach (var series in Series)
            {
                lines.Add(series.Name);
                lines.AddRange(series.Points.Select(p => "  " + p.Argument + ": " + string.Join(", ", p.Values)));
            }
            AddDiagramLines(lines);
            return lines;
        }

        /// <summary>Adds the diagram's text (axis titles), where a diagram is set.</summary>
        partial void AddDiagramLines(List<string> lines);

        /// <summary>
        /// Only adding or clearing series repaints in this stub, so points added to a series
        /// already on the chart show up only at the next repaint, whereas XtraCharts redraws when
        /// points change too.
        /// </summary>
        private void Redraw()
        {
            if (IsHandleCreated) BeginInvoke(new Action(() => base.Invalidate()));
        }

        /// <summary>
        /// This stub paints series names and point values as lines of text and draws no legend,
        /// unlike XtraCharts, which draws the pie, bar or funnel diagram itself along with its
        /// legend.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var y = 4f;
            foreach (var line in GetLines())
            {
                e.Graphics.DrawString(line, Font, Brushes.Black, 4f, y);
                y += Font.GetHeight(e.Graphics) + 2;
            }
        }
    }
}
