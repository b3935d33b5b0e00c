/*
 * Pie gadgets without saved config draw one pie series from name-to-value doubles, loaded off the
 * UI thread through a shared LatestLoad. A load starts when the control loads, when the filter
 * selection changes, and every 60 seconds while the client is connected. Before each load
 * OnPopulate runs on the UI thread, where a subclass can prepare that load. ShowConfig reveals the
 * filter panel, which is hidden by default, and LoadConfig ignores its input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    /// <summary>
    /// Base pie gadget: subclasses set up the selector, prepare each load in OnPopulate and load the
    /// values as name-to-value pairs; a change of the filter reloads the pie.
    /// </summary>
    public abstract class ctrlPieChartGadget : BaseUserControl, IGadgetControl
    {
        #region Fields

        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private IContainer components;
        protected LabelControl m_lblShow;
        /// <summary>
        /// Reached by subclasses through Filter; a change of its selection reloads the pie.
        /// </summary>
        private ComboBoxEdit m_cboFilter;
        /// <summary>
        /// Hidden until ShowConfig is called; it takes the bottom 34 pixels.
        /// </summary>
        private PanelControl m_pnlConfig;
        private ChartControl m_cht;
        private Timer tmrRefresh;
        /// <summary>
        /// Shared by the three load paths, so overlapping loads all draw the newest request's data.
        /// </summary>
        private readonly LatestLoad<IDictionary<string, double>> m_load = new LatestLoad<IDictionary<string, double>>();

        #endregion

        #region Internal object

        /// <summary>
        /// Filter item holding the id of what it selects and the text shown in the dropdown.
        /// </summary>
        protected class FilterItem
        {
            /// <summary>
            /// Id of what the item selects; Text is what the dropdown shows, through ToString.
            /// </summary>
            public Guid ID { get; private set; }
            public string Text { get; private set; }

            public FilterItem(Guid id, string text)
            {
                ID = id;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The filter dropdown of the config panel
        /// </summary>
        protected ComboBoxEdit Filter => m_cboFilter;

        /// <summary>
        /// Initialize the selector
        /// </summary>
        protected abstract void InitSelector();

        /// <summary>
        /// Get Data
        /// </summary>
        protected abstract IDictionary<string, double> GetData();

        #endregion

        #region Construct and destruct

        public ctrlPieChartGadget()
        {
            InitializeComponent();
            // InitSelector runs before the events are attached, so setting up the selector here
            // never triggers a load.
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
            // Attached in the base constructor, so this Load handler runs before any that a
            // subclass attaches in its own constructor.
            this.Load += ctrlPieChartGadget_Load;

            //Change filter
            m_cboFilter.SelectedIndexChanged += m_cboFilter_SelectedIndexChanged;

            // Refresh the view
            tmrRefresh.Tick += tmrRefresh_Tick;
        }

        /// <summary>
        /// The first load of the pie happens here.
        /// </summary>
        private async void ctrlPieChartGadget_Load(object c, EventArgs e)
        {
            var view = await Populate();
            // Refresh
            RefreshView(view);
        }

        /// <summary>
        /// Any change of the selected filter reloads and redraws; nothing is saved.
        /// </summary>
        private async void m_cboFilter_SelectedIndexChanged(object c, EventArgs e)
        {
            var view = await Populate();
            // Refresh
            RefreshView(view);
        }

        private async void tmrRefresh_Tick(object c, EventArgs e)
        {
            // Ticks while disconnected are skipped.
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
        /// Runs on the UI thread before each load.
        /// </summary>
        protected virtual void OnPopulate()
        {
        }

        /// <summary>
        /// Shows the config panel with the filter
        /// </summary>
        protected void ShowConfig()
        {
            // The panel is docked at the bottom and the chart fills the rest, so showing the panel
            // shrinks the chart by its 34 pixels.
            m_pnlConfig.Visible = true;
        }

        /// <summary>
        /// Populate
        /// </summary>
        protected async Task<IDictionary<string, double>> Populate()
        {
            // The try also covers OnPopulate, so its exceptions are logged and an empty pie is
            // drawn.
            try
            {
                // Runs on the calling UI thread before LatestLoad's Task.Run; GetData then runs on
                // a thread-pool thread.
                OnPopulate();
                // Fetch data; every caller gets the data of the last load asked for
                return await m_load.Run(() => GetData());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ctrlPieChartGadget:Populate");
            }
            // Reached only after a failure.
            return new Dictionary<string, double>();
        }

        /// <summary>
        /// Refresh the chart with the given data
        /// </summary>
        protected virtual void RefreshView(IDictionary<string, double> data)
        {
            try
            {
                this.SuspendLayout();

                // Clear
                m_cht.Series.Clear();

                // Name of the series
                var seriesName = LanguageService.GetString(LanguageStrings.DB_Not_Specified); // "Not Specified"
                // One series named from the DB_Not_Specified language string, whatever the data
                // holds.
                var pie = new Series(seriesName, ViewType.Pie);

                // Null data leaves the pie empty.
                if (data != null)
                {
                    // One slice per key, in the dictionary's enumeration order.
                    foreach (KeyValuePair<string, double> obj in data)
                    {
                        // Add value
                        pie.Points.Add(new SeriesPoint(obj.Key, obj.Value));
                    }
                }

                // Add the series
                m_cht.Series.Add(pie);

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
        /// The config is ignored, so these gadgets restore no state.
        /// </summary>
        public virtual void LoadConfig(string config)
        {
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

        protected override void DisposeModule()
        {
            // Unhooks the refresh handler so ticks after disposal reload nothing.
            this.tmrRefresh.Tick -= tmrRefresh_Tick;
            base.DisposeModule();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the refresh timer, so the timer is disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The chart fills the control above the hidden 34 pixel config panel; the timer is enabled
        /// with a 60000 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_cht = new DevExpress.XtraCharts.ChartControl();
            this.m_pnlConfig = new DevExpress.XtraEditors.PanelControl();
            this.m_lblShow = new DevExpress.XtraEditors.LabelControl();
            this.m_cboFilter = new DevExpress.XtraEditors.ComboBoxEdit();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_cht)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboFilter.Properties)).BeginInit();
            this.m_pnlConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cht
            // 
            this.m_cht.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
            this.m_cht.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cht.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.Bottom;
            this.m_cht.Location = new System.Drawing.Point(0, 0);
            this.m_cht.Name = nameof(m_cht);
            this.m_cht.Size = new System.Drawing.Size(406, 420);
            this.m_cht.TabIndex = 0;
            // 
            // m_lblShow
            // 
            this.m_lblShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_lblShow.Location = new System.Drawing.Point(5, 11);
            this.m_lblShow.Name = "m_lblShow";
            this.m_lblShow.Size = new System.Drawing.Size(200, 13);
            this.m_lblShow.TabIndex = 1;
            // 
            // m_cboFilter
            // 
            this.m_cboFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cboFilter.Location = new System.Drawing.Point(211, 8);
            this.m_cboFilter.Name = "m_cboFilter";
            this.m_cboFilter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboFilter.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_cboFilter.Size = new System.Drawing.Size(190, 20);
            this.m_cboFilter.TabIndex = 2;
            // 
            // m_pnlConfig
            // 
            this.m_pnlConfig.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlConfig.Controls.Add(this.m_lblShow);
            this.m_pnlConfig.Controls.Add(this.m_cboFilter);
            this.m_pnlConfig.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_pnlConfig.Location = new System.Drawing.Point(0, 420);
            this.m_pnlConfig.Name = "m_pnlConfig";
            this.m_pnlConfig.Size = new System.Drawing.Size(406, 34);
            this.m_pnlConfig.TabIndex = 3;
            this.m_pnlConfig.Visible = false;
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Enabled = true;
            this.tmrRefresh.Interval = 60000;
            // 
            // ctrlPieChartGadget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cht);
            this.Controls.Add(this.m_pnlConfig);
            this.Name = "ctrlPieChartGadget";
            this.Size = new System.Drawing.Size(406, 454);
            ((System.ComponentModel.ISupportInitialize)(this.m_cboFilter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cht)).EndInit();
            this.m_pnlConfig.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
