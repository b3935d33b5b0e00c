/*
 * Bar chart gadgets draw one bar series per group, and load the groups and each group's
 * argument-to-value totals off the UI thread through a shared LatestLoad. A load starts when the
 * span or users selector changes, and every 60 seconds while the client is connected. Only the
 * selector changes write both selections into m_config and raise ConfigChanged as XML. The
 * constructor fills the selectors before it attaches the handlers, the host calls LoadConfig
 * before the control loads, and OnLoad keeps span changes quiet while the subclass's Load handlers
 * restore the saved choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    /// <summary>
    /// Base bar chart gadget: subclasses fill the span and user selectors, name the groups and load
    /// each group's totals as argument-to-value pairs; every group becomes one bar series.
    /// </summary>
    public abstract class ctrlBarChartGadget<T, S, R> : BaseUserControl, IGadgetControl
        where S : IEquatable<S>
    {
        #region Fields

        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Null until LoadConfig parses a config or a selector change first saves; the subclasses
        /// read it on Load to restore their selections.
        /// </summary>
        protected ConfigObj m_config;

        private IContainer components;
        protected ComboBoxEdit m_cboXAxis;
        protected Label m_lblUsers;
        protected CheckedComboBoxEdit m_chbSeries;
        private ChartControl m_cht;
        private Timer tmrRefresh;
        /// <summary>
        /// One instance serves all three handlers, so when loads overlap, each waiting handler gets
        /// the result of the newest request and draws the same chart.
        /// </summary>
        private readonly LatestLoad<(IEnumerable<T>, IDictionary<T, IDictionary<string, decimal>>)> m_load = new LatestLoad<(IEnumerable<T>, IDictionary<T, IDictionary<string, decimal>>)>();

        #endregion

        #region Internal object

        /// <summary>
        /// A span choice; ToString returns Label, so the dropdown shows the label and SpanValue
        /// stores it.
        /// </summary>
        protected class ShowXAxis<Q, O>
        {
            #region Properties

            public Q Value { get; private set; }

            public O Unit { get; private set; }
            private readonly string _label;
            public string Label => _label;

            #endregion

            #region Constructor

            public ShowXAxis(Q val, O unit, string label)
            {
                Value = val;
                Unit = unit;
                _label = label;
            }

            #endregion
            public override string ToString()
            {
                return Label;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Initialize X Selector
        /// </summary>
        protected abstract void InitSelector();

        /// <summary>
        /// Get Groups
        /// </summary>
        protected abstract IEnumerable<T> GetGroups();

        /// <summary>
        /// Name of a group's series
        /// </summary>
        protected abstract string GetLabel(T group);

        /// <summary>
        /// The title of the X-Axis.
        /// </summary>
        protected abstract string XAxisLabel { get; }

        /// <summary>
        /// The title of the Y-Axis.
        /// </summary>
        protected abstract string YAxisLabel { get; }

        /// <summary>
        /// Get Data of one group
        /// </summary>
        protected abstract IDictionary<string, decimal> GetData(T group);

        #endregion

        #region Construct and destruct

        public ctrlBarChartGadget()
        {
            InitializeComponent();
            // InitSelector runs before the events are attached, so filling the selectors here never
            // triggers a load or a ConfigChanged.
            InitSelector();
            InitEvents();
        }

        #endregion

        #region Event

        /// <summary>
        /// Init events; the first load is the subclass's, after it has restored its config.
        /// </summary>
        private void InitEvents()
        {
            //Change X Axis
            m_cboXAxis.SelectedIndexChanged += m_cboXAxis_SelectedIndexChanged;

            //Change Users
            m_chbSeries.EditValueChanged += m_chbUsers_EditValueChanged;

            // Refresh the view
            tmrRefresh.Tick += tmrRefresh_Tick;
        }

        /// <summary>
        /// The Load handlers of the subclasses restore the saved span before their first load; that
        /// restore is not a user's change, so it neither loads a second time nor raises ConfigChanged.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load, where the subclass handlers run, so the span handler is
            // detached only for that call and attached again for later changes.
            m_cboXAxis.SelectedIndexChanged -= m_cboXAxis_SelectedIndexChanged;
            base.OnLoad(e);
            m_cboXAxis.SelectedIndexChanged += m_cboXAxis_SelectedIndexChanged;
        }

        /// <summary>
        /// RefreshView and SaveConfig run after the await, back on the UI thread, and with the
        /// newest data when changes overlap.
        /// </summary>
        protected async void m_chbUsers_EditValueChanged(object sender, EventArgs e)
        {
            var (groups, data) = await Populate();
            // Refresh
            RefreshView(groups, data);

            // Update config
            SaveConfig();
        }

        /// <summary>
        /// Same sequence for a span change; both selections are saved, not only the span.
        /// </summary>
        private async void m_cboXAxis_SelectedIndexChanged(object c, EventArgs e)
        {
            var (groups, data) = await Populate();
            // Refresh
            RefreshView(groups, data);

            // Update config
            SaveConfig();
        }

        private async void tmrRefresh_Tick(object c, EventArgs e)
        {
            // Ticks while disconnected are skipped, so the next connected tick loads fresh data.
            if (Client.Global.Global.IsClientConnected)
            {
                // A timed reload only redraws; the config stays as it was.
                var (groups, data) = await Populate();
                // Refresh
                RefreshView(groups, data);
            }
        }

        #endregion

        #region Function

        /// <summary>
        /// Stores both selections, so that a change of either one alone is restored on the next
        /// start, and raises ConfigChanged.
        /// </summary>
        private void SaveConfig()
        {
            if (m_config == null)
            {
                m_config = new ConfigObj();
            }
            // Convert.ToString turns a null EditValue into an empty string, while SpanValue below
            // stays null when no span is selected.
            m_config.UsersValue = Convert.ToString(m_chbSeries.EditValue);
            // The selected item's string form, which for a ShowXAxis item is its Label.
            m_config.SpanValue = m_cboXAxis.EditValue?.ToString();

            // ConfigChanged starts with an empty handler, so raising it without subscribers does
            // nothing; the host receives the whole config as XML.
            ConfigChanged?.Invoke(this, XmlDataClass.ToXml(m_config));
        }

        /// <summary>
        /// Populate: the groups and each group's data, fetched off the UI thread.
        /// </summary>
        protected async Task<(IEnumerable<T>, IDictionary<T, IDictionary<string, decimal>>)> Populate()
        {
            // Exceptions thrown by GetGroups or GetData inside the load come out at the await and
            // are caught below.
            try
            {
                // Fetch data; every caller gets the data of the last load asked for
                return await m_load.Run(() =>
                {
                    // GetGroups and GetData run on a thread-pool thread; ToList fixes the group
                    // sequence once, so the data and the drawn series follow the same order.
                    var groups = GetGroups().ToList();
                    // Keys use T's default equality: groups [A, A] leave one entry for A, filled
                    // by the second GetData call, and RefreshView still draws two series from it.
                    IDictionary<T, IDictionary<string, decimal>> data = new Dictionary<T, IDictionary<string, decimal>>();
                    foreach (var group in groups)
                    {
                        data[group] = GetData(group);
                    }
                    return ((IEnumerable<T>)groups, data);
                });
            }
            catch (Exception ex)
            {
                // A failure is logged and the chart is redrawn empty.
                _logger.LogError(ex, "ctrlBarChartGadget:Populate");
            }
            // Reached only after a failure; with no groups RefreshView clears the chart and adds
            // no series.
            return (new List<T>(), new Dictionary<T, IDictionary<string, decimal>>());
        }

        /// <summary>
        /// Refresh the chart: one bar series per group, in group order
        /// </summary>
        protected virtual void RefreshView(IEnumerable<T> groups, IDictionary<T, IDictionary<string, decimal>> data)
        {
            try
            {
                // Paired with ResumeLayout in finally, so layout resumes even when drawing fails.
                this.SuspendLayout();

                // Clear
                m_cht.Series.Clear();

                foreach (var group in groups)
                {
                    var bar = new Series(GetLabel(group), ViewType.Bar);

                    // A group missing from data or mapped to null still gets its series, named but
                    // without points, so it stays in the legend.
                    if (data.TryGetValue(group, out var points) && points != null)
                    {
                        // Each key becomes one bar's argument, in the dictionary's enumeration
                        // order.
                        foreach (KeyValuePair<string, decimal> obj in points)
                        {
                            // Add value
                            bar.Points.Add(new SeriesPoint(obj.Key, obj.Value));
                        }
                    }

                    // Add the series
                    m_cht.Series.Add(bar);
                }

                // Axis titles
                var diagram = (XYDiagram)m_cht.Diagram;
                diagram.AxisX.Title.Text = XAxisLabel;
                // A null or empty label hides the axis title instead of showing an empty one.
                diagram.AxisX.Title.Visibility = string.IsNullOrEmpty(XAxisLabel) ? DefaultBoolean.False : DefaultBoolean.True;
                diagram.AxisY.Title.Text = YAxisLabel;
                diagram.AxisY.Title.Visibility = string.IsNullOrEmpty(YAxisLabel) ? DefaultBoolean.False : DefaultBoolean.True;

                // Display legend
                m_cht.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
                m_cht.Legend.AlignmentVertical = LegendAlignmentVertical.Bottom;
                m_cht.Legend.TextVisible = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RefreshView");
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        #endregion

        #region IGadgetControl implementation

        /// <summary>
        /// Null or empty input leaves m_config unchanged, and so does XML that fails to parse, as
        /// the assignment never happens; the error is only logged.
        /// </summary>
        public virtual void LoadConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            try
            {
                // The subclass's Load handler restores the selectors from it.
                m_config = XmlDataClass.FromXml<ConfigObj>(config);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "LoadConfig");
            }
        }

        public virtual void OpenConfig()
        {
        }

        public event HeightChangedEventHandler HeightChanged = delegate { };

        public event ConfigChangedEventHandler ConfigChanged = delegate { };

        public virtual void Deleted()
        {
        }

        public virtual bool IsEditMode
        {
            set
            {
            }
        }

        #endregion

        #region Release

        /// <summary>
        /// Unhooks the refresh handler, so ticks after the module is disposed reload nothing.
        /// </summary>
        protected override void DisposeModule()
        {
            this.tmrRefresh.Tick -= tmrRefresh_Tick;
            base.DisposeModule();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the refresh timer, so disposing it disposes the timer too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Config object
        [Serializable]
        public class ConfigObj
        {
            /// <summary>
            /// The users selector's EditValue as a string, empty when it was null.
            /// </summary>
            public string UsersValue;

            /// <summary>
            /// The Label of the chosen ShowXAxis item, null when none was selected.
            /// </summary>
            public string SpanValue;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The chart is docked to the top, 425 of the control's 454 pixels, leaving a strip below
        /// for the users selector on the left and the span selector on the right; the refresh timer
        /// is enabled here with a 60000 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            this.m_cboXAxis = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_lblUsers = new System.Windows.Forms.Label();
            this.m_chbSeries = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.m_cht = new DevExpress.XtraCharts.ChartControl();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_cboXAxis.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chbSeries.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cht)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cboXAxis
            // 
            this.m_cboXAxis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboXAxis.Location = new System.Drawing.Point(277, 431);
            this.m_cboXAxis.Name = "m_cboXAxis";
            this.m_cboXAxis.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboXAxis.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.m_cboXAxis.Size = new System.Drawing.Size(125, 20);
            this.m_cboXAxis.TabIndex = 59;
            // 
            // m_lblUsers
            // 
            this.m_lblUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_lblUsers.AutoSize = true;
            this.m_lblUsers.Location = new System.Drawing.Point(5, 434);
            this.m_lblUsers.Margin = new System.Windows.Forms.Padding(20);
            this.m_lblUsers.Name = "m_lblUsers";
            this.m_lblUsers.Size = new System.Drawing.Size(38, 13);
            this.m_lblUsers.TabIndex = 62;
            this.m_lblUsers.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_chbSeries
            // 
            this.m_chbSeries.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_chbSeries.Location = new System.Drawing.Point(44, 431);
            this.m_chbSeries.Name = "m_chbSeries";
            this.m_chbSeries.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_chbSeries.Size = new System.Drawing.Size(125, 20);
            this.m_chbSeries.TabIndex = 61;
            // 
            // m_cht
            // 
            this.m_cht.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.m_cht.Diagram = xyDiagram1;
            this.m_cht.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_cht.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.Bottom;
            this.m_cht.Location = new System.Drawing.Point(0, 0);
            this.m_cht.Name = nameof(m_cht);
            this.m_cht.Size = new System.Drawing.Size(406, 425);
            this.m_cht.TabIndex = 63;
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Enabled = true;
            this.tmrRefresh.Interval = 60000;
            // 
            // ctrlBarChartGadget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cht);
            this.Controls.Add(this.m_cboXAxis);
            this.Controls.Add(this.m_lblUsers);
            this.Controls.Add(this.m_chbSeries);
            this.Name = "ctrlBarChartGadget";
            this.Size = new System.Drawing.Size(406, 454);
            ((System.ComponentModel.ISupportInitialize)(this.m_cboXAxis.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chbSeries.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cht)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
