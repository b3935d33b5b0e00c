// Stand-in for DevExpress.XtraCharts' XY diagram (a renderer, outside code, not served): the
// diagram of the bar charts with its axes' titles, which the chart paints as text lines.
using System.Collections.Generic;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public class Diagram
    {
    }

    public class AxisTitle
    {
        public string Text { get; set; }
        public DefaultBoolean Visibility { get; set; } = DefaultBoolean.Default;
    }

    public class Axis
    {
        public AxisTitle Title { get; } = new AxisTitle();
    }

    public class XYDiagram : Diagram
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public partial class ChartControl
    {
        public Diagram Diagram { get; set; }

        /// <summary>One line per shown axis title: "X axis: text", "Y axis: text".</summary>
        partial void AddDiagramLines(List<string> lines)
        {
            if (!(Diagram is XYDiagram diagram)) return;
            if (diagram.AxisX.Title.Visibility == DefaultBoolean.True) lines.Add("X axis: " + diagram.AxisX.Title.Text);
            if (diagram.AxisY.Title.Visibility == DefaultBoolean.True) lines.Add("Y axis: " + diagram.AxisY.Title.Text);
        }
    }
}
