/*
 * An abstract WinForms dashboard gadget that draws one funnel series from a string-to-decimal
 * dictionary that subclasses supply. Subclasses fill the dropdowns in InitSelector, return data
 * from GetData and style the points in SetPointOptions. The Load event, a change in either
 * dropdown, and each timer tick while the client is connected all await Populate and pass its
 * result to RefreshView. The two dropdown handlers then copy their selection into m_config and
 * raise ConfigChanged with the XML form of that object. LoadConfig only fills m_config from XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Dashboard.Gadget;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    public abstract class ctrlFunnelChartGadget<T, S, R> : BaseUserControl, IGadgetControl
        where S : IEquatable<S>
    {
        #region Fields

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each concrete gadget
        /// type gets its own logger.
        /// </summary>
        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// This is null until LoadConfig succeeds or a dropdown changes, so each handler creates it
        /// before writing to it.
        /// </summary>
        protected ConfigObj m_config;

        private IContainer components;
        protected ComboBoxEdit m_cboXAxis;
        protected Label m_lblUsers;
        protected CheckedComboBoxEdit m_chbSeries;
        protected Label m_lblCreatedBy;
        private ChartControl m_cht;
        private Timer tmrRefresh;
        /// <summary>
        /// All refresh paths share this one loader: load, both dropdowns and the timer.
        /// </summary>
        private readonly LatestLoad<IDictionary<string, decimal>> m_load = new LatestLoad<IDictionary<string, decimal>>();

        #endregion

        #region Internal object

        /// <summary>
        /// Holds a selector value, its unit and a display text; ToString returns the text, so a
        /// combo box holding these items shows the label.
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
        /// Set PointOptions
        /// </summary>
        protected abstract void SetPointOptions(Series series);

        /// <summary>
        /// Initialize X Selector
        /// </summary>
        protected abstract void InitSelector();

        /// <summary>
        /// Get Groups
        /// </summary>
        protected abstract IEnumerable<T> GetGroups();

        /// <summary>
        /// The name of the X-Axis in the dropdown.
        /// </summary>
        protected abstract string XAxisLabel { get; }

        /// <summary>
        /// The name of the Y-Axis in the dropdown.
        /// </summary>
        protected abstract string YAxisLabel { get; }

        /// <summary>
        /// Get Data
        /// </summary>
        protected abstract IDictionary<string, decimal> GetData();

        #endregion

        #region Construct and destruct

        /// <summary>
        /// InitializeComponent must run first because InitSelector fills controls it creates.
        /// Events are hooked last, so selections made inside InitSelector do not fire a load or
        /// ConfigChanged. InitSelector runs from the base constructor, before the subclass
        /// constructor body.
        /// </summary>
        public ctrlFunnelChartGadget()
        {
            InitializeComponent();
            InitSelector();
            InitEvents();
        }

        #endregion

        #region Event

        /// <summary>
        /// Init events
        /// </summary>
        private void InitEvents()
        {
            this.Load += ctrlFunnelChartGadget_Load;

            //Change X Axis
            m_cboXAxis.SelectedIndexChanged += m_cboXAxis_SelectedIndexChanged;

            //Change Users
            m_chbSeries.EditValueChanged += m_chbUsers_EditValueChanged;

            // Refresh the view
            tmrRefresh.Tick += tmrRefresh_Tick;
        }

        /// <summary>
        /// Populate and RefreshView catch their own exceptions, so this async void handler does not
        /// throw on the UI thread.
        /// </summary>
        private async void ctrlFunnelChartGadget_Load(object c, EventArgs e)
        {
            var view = await Populate();
            // Refresh
            RefreshView(view);
        }

        protected async void m_chbUsers_EditValueChanged(object sender, EventArgs e)
        {
            // The chart is redrawn before the choice is saved, so ConfigChanged fires only after
            // the awaited load finishes.
            var view = await Populate();
            // Refresh
            RefreshView(view);

            if (m_config == null)
            {

                m_config = new ConfigObj();

            }
            // EditValue is stored as its string form; a null EditValue (cleared) is stored as empty,
            // as when no user is checked.
            m_config.UsersValue = Convert.ToString(m_chbSeries.EditValue);

            // Update config
            ConfigChanged?.Invoke(this, XmlDataClass.ToXml(m_config));
        }

        private async void m_cboXAxis_SelectedIndexChanged(object c, EventArgs e)
        {
            var view = await Populate();
            // Refresh
            RefreshView(view);

            if (m_config == null)
            {

                m_config = new ConfigObj();

            }
            // The span is stored as the string form of the combo's EditValue.
            m_config.SpanValue = m_cboXAxis.EditValue.ToString();
            // The users are kept too, as the span is restored only from a config that holds them.
            m_config.UsersValue = m_config.UsersValue ?? Convert.ToString(m_chbSeries.EditValue);
            // Update config
            ConfigChanged?.Invoke(this, XmlDataClass.ToXml(m_config));
        }

        /// <summary>
        /// The designer sets the interval to 60000 ms. While disconnected, a tick does nothing and
        /// the next tick tries again.
        /// </summary>
        private async void tmrRefresh_Tick(object c, EventArgs e)
        {
            if (Client.Global.Global.IsClientConnected)
            {
                var data = await Populate();
                // Refresh
                RefreshView(data);

            }
        }

        #endregion

        #region Function

        /// <summary>
        /// Populate
        /// </summary>
        protected async Task<IDictionary<string, decimal>> Populate()
        {
            // On failure the error is logged and an empty dictionary is returned, so callers
            // always get a non-null result and draw an empty funnel.
            try
            {
                // Fetch data; every caller gets the data of the last load asked for
                return await m_load.Run(() => GetData());

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ctrlFunnelChartGadget:Populate");
            }
            return new Dictionary<string, decimal>();
        }

        /// <summary>
        /// Refresh the chart with the given data
        /// </summary>
        protected virtual void RefreshView(IDictionary<string, decimal> data)
        {
            // Each call rebuilds the chart: existing series, including the designer's, are removed
            // and one new series is added. For example, {"A":10,"B":4} gives two points, A with 10
            // and B with 4. Null data gives a series with no points.
            try
            {
                this.SuspendLayout();

                // Clear
                m_cht.Series.Clear();

                // Name of the series
                var seriesName = LanguageService.GetString(LanguageStrings.DB_Not_Specified); // "Not Specified"
                // The series always takes the localized "not specified" text as its name, whatever
                // the data.
                var series = new Series(seriesName, ViewType.Funnel);

                if (data != null)
                {
                    foreach (KeyValuePair<string, decimal> obj in data)
                    {
                        // Add value
                        series.Points.Add(new SeriesPoint(obj.Key, obj.Value));
                    }
                }

                // Add the series
                m_cht.Series.Add(series);

                // Update piece's options
                SetPointOptions(series);

                // Label options
                ((FunnelSeriesLabel)series.Label).Position = FunnelSeriesLabelPosition.RightColumn;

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
                // Runs in finally, so layout resumes even when building the chart throws.
                this.ResumeLayout();

            }

        }
        #endregion

        #region IGadgetControl implementation

        /// <summary>
        /// Null or empty input leaves m_config as it is. If FromXml throws, the assignment does not
        /// happen: the old value stays and the error is logged.
        /// </summary>
        public virtual void LoadConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            try
            {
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



        /// <summary>
        /// Both events start with an empty delegate, so raising them never finds a null handler
        /// list.
        /// </summary>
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

        protected override void DisposeModule()
        {
            // Unhooks the tick so a timer still running cannot start a load on a disposed control.
            this.tmrRefresh.Tick -= tmrRefresh_Tick;
            base.DisposeModule();
        }
        protected override void Dispose(bool disposing)
        {
            // components owns the timer, so this disposes it.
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
            /// The string form of the checked combo's EditValue. It is empty when EditValue is
            /// null.
            /// </summary>
            public string UsersValue;

            /// <summary>
            /// The string form of the X-axis combo's EditValue.
            /// </summary>
            public string SpanValue;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Layout: the chart is docked at the top at 406x425, with the two labels and two dropdowns
        /// anchored to the bottom row. The timer is enabled here with a 60000 ms interval. The
        /// designer's series1 lasts only until the first RefreshView clears it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.FunnelSeriesLabel funnelSeriesLabel1 = new DevExpress.XtraCharts.FunnelSeriesLabel();
            DevExpress.XtraCharts.FunnelPointOptions funnelPointOptions1 = new DevExpress.XtraCharts.FunnelPointOptions();
            DevExpress.XtraCharts.FunnelSeriesView funnelSeriesView1 = new DevExpress.XtraCharts.FunnelSeriesView();
            DevExpress.XtraCharts.FunnelSeriesLabel funnelSeriesLabel2 = new DevExpress.XtraCharts.FunnelSeriesLabel();
            DevExpress.XtraCharts.FunnelSeriesView funnelSeriesView2 = new DevExpress.XtraCharts.FunnelSeriesView();
            this.m_cboXAxis = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_lblUsers = new System.Windows.Forms.Label();
            this.m_chbSeries = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.m_lblCreatedBy = new System.Windows.Forms.Label();
            this.m_cht = new DevExpress.XtraCharts.ChartControl();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_cboXAxis.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chbSeries.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cht)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesView2)).BeginInit();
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
            // m_lblCreatedBy
            // 
            this.m_lblCreatedBy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblCreatedBy.AutoSize = true;
            this.m_lblCreatedBy.Location = new System.Drawing.Point(235, 434);
            this.m_lblCreatedBy.Margin = new System.Windows.Forms.Padding(20);
            this.m_lblCreatedBy.Name = "m_lblCreatedBy";
            this.m_lblCreatedBy.Size = new System.Drawing.Size(37, 13);
            this.m_lblCreatedBy.TabIndex = 60;
            this.m_lblCreatedBy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_cht
            // 
            this.m_cht.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.m_cht.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_cht.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.Bottom;
            this.m_cht.Location = new System.Drawing.Point(0, 0);
            this.m_cht.Name = nameof(m_cht);
            funnelSeriesLabel1.LineVisibility = DevExpress.Utils.DefaultBoolean.True;
            funnelPointOptions1.PointView = DevExpress.XtraCharts.PointView.ArgumentAndValues;
            funnelSeriesLabel1.TextPattern = funnelPointOptions1.Pattern;
            series1.Label = funnelSeriesLabel1;
            series1.View = funnelSeriesView1;
            this.m_cht.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series1};
            funnelSeriesLabel2.LineVisibility = DevExpress.Utils.DefaultBoolean.True;
            this.m_cht.SeriesTemplate.Label = funnelSeriesLabel2;
            this.m_cht.SeriesTemplate.View = funnelSeriesView2;
            this.m_cht.Size = new System.Drawing.Size(406, 425);
            this.m_cht.TabIndex = 63;
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Enabled = true;
            this.tmrRefresh.Interval = 60000;
            // 
            // ctrlFunnelChartGadget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cht);
            this.Controls.Add(this.m_cboXAxis);
            this.Controls.Add(this.m_lblUsers);
            this.Controls.Add(this.m_chbSeries);
            this.Controls.Add(this.m_lblCreatedBy);
            this.Name = "ctrlFunnelChartGadget";
            this.Size = new System.Drawing.Size(406, 454);
            ((System.ComponentModel.ISupportInitialize)(this.m_cboXAxis.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chbSeries.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(funnelSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cht)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
