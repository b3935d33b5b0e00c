/*
 * Shows a pie chart above a drop-down and saves the chosen drop-down item as the gadget's setting.
 * The constructor builds the controls, lets the subclass fill the drop-down, and only then hooks
 * the events. LoadConfig has to run before Load for a saved item to come back: Load reselects it
 * while m_blnPaused is set, then loads the data and draws it. Each later choice by the user loads
 * and draws again, stores the item's id in m_config and raises ConfigChanged with m_config as XML.
 * Every load goes through Populate and every drawing through RefreshView.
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
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    /// <summary>
    /// Base pie gadget with one selector: subclasses fill the selector, name the selected item and
    /// load the counts for it as name-to-value pairs. The selected item is saved as the config.
    /// </summary>
    public abstract class ctrlPieChartGadgetConfig : BaseUserControl, IGadgetControl
    {
        #region Fields

        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Null until LoadConfig parses a non-empty config or the user first picks an item; Load
        /// reads it only once, so a config given after Load selects nothing until the control loads
        /// again.
        /// </summary>
        private ConfigObj m_config;

        private IContainer components;
        protected ComboBoxEdit m_cboShow;
        protected ChartControl m_chartPie;
        /// <summary>
        /// True only while Load restores the saved item, so the selection handler returns at once
        /// instead of loading twice and raising ConfigChanged for an item the user did not pick.
        /// </summary>
        private bool m_blnPaused;

        private readonly LatestLoad<IDictionary<string, int>> m_load = new LatestLoad<IDictionary<string, int>>();

        #endregion

        #region Properties

        /// <summary>
        /// Fill the selector
        /// </summary>
        protected abstract void SetCombo();

        /// <summary>
        /// The selected item
        /// </summary>
        protected abstract IEntityItem GetSelected();

        /// <summary>
        /// Get Data for the selected item
        /// </summary>
        protected abstract IDictionary<string, int> GetData();

        #endregion

        #region Construct and destruct

        /// <summary>
        /// SetCombo is called from this base constructor, so it runs before the subclass's
        /// constructor body and can rely only on the subclass's field initializers.
        /// </summary>
        public ctrlPieChartGadgetConfig()
        {
            InitializeComponent();
            // SetCombo runs before the events are attached, so its selection never triggers a load.
            SetCombo();
            InitEvents();
        }

        #endregion

        #region Event

        /// <summary>
        /// Init events
        /// </summary>
        private void InitEvents()
        {
            this.Load += ctrlPieChartGadgetConfig_Load;

            // Change the selected item
            m_cboShow.SelectedIndexChanged += m_cboShow_SelectedIndexChanged;
        }

        private async void ctrlPieChartGadgetConfig_Load(object c, EventArgs e)
        {
            // The saved item is selected while paused, so that selection does not load too.
            if (m_config != null && m_config.UsersValue != null)
            {
                m_blnPaused = true;
                // Each item whose Id text equals the saved text is selected in turn, so with
                // duplicate ids the last one wins. Items that are not IEntityItem compare as null
                // and never match. With no match, the drop-down keeps its current selection.
                foreach (var item in m_cboShow.Properties.Items)
                {
                    if ((item as IEntityItem)?.Id.ToString() == m_config.UsersValue)
                    {
                        m_cboShow.SelectedItem = item;
                    }
                }
                m_blnPaused = false;
            }

            var data = await Populate();
            // Refresh
            RefreshView(data);
        }

        private async void m_cboShow_SelectedIndexChanged(object c, EventArgs e)
        {
            if (m_blnPaused) return;

            var data = await Populate();
            // Refresh
            RefreshView(data);

            if (m_config == null)
            {
                m_config = new ConfigObj();
            }
            // The id is saved as its ToString text, the same form Load compares against, so a
            // saved id is restored only if the item's Id formats the same way.
            m_config.UsersValue = GetSelected().Id.ToString();

            // Update config
            ConfigChanged?.Invoke(this, XmlDataClass.ToXml(m_config));
        }

        #endregion

        #region Function

        /// <summary>
        /// Populate
        /// </summary>
        protected async Task<IDictionary<string, int>> Populate()
        {
            try
            {
                // Fetch data; every caller gets the data of the last load asked for
                return await m_load.Run(() => GetData());
            }
            catch (Exception ex)
            {
                // A failure is logged and the chart is redrawn empty.
                _logger.LogError(ex, "ctrlPieChartGadgetConfig:Populate");
            }
            // Reached only after a failure; the empty result makes RefreshView draw an empty
            // series instead of leaving the old slices on screen.
            return new Dictionary<string, int>();
        }

        /// <summary>
        /// Refresh the chart with the given data
        /// </summary>
        protected virtual void RefreshView(IDictionary<string, int> data)
        {
            // The chart's series are cleared and one series is rebuilt on every call, with one
            // slice per key. For example, {"Open": 3, "Closed": 5} gives two slices, "Open" worth
            // 3 and "Closed" worth 5. Null data gives a series with no points.
            try
            {
                this.SuspendLayout();

                // Clear
                m_chartPie.Series.Clear();

                // Name of the series
                var seriesName = LanguageService.GetString(LanguageStrings.DB_Not_Specified);
                var pie = new Series(seriesName, ViewType.Pie);

                if (data != null)
                {
                    foreach (KeyValuePair<string, int> obj in data)
                    {
                        // Add value
                        pie.Points.Add(new SeriesPoint(obj.Key, obj.Value));
                    }
                }

                // Add the series
                m_chartPie.Series.Add(pie);

                // Display legend
                m_chartPie.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
                m_chartPie.Legend.AlignmentVertical = LegendAlignmentVertical.Bottom;
                m_chartPie.Legend.TextVisible = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RefreshView");
            }
            finally
            {
                // In finally, so the SuspendLayout above is always matched, even when building the
                // series throws.
                this.ResumeLayout();
            }
        }

        #endregion

        #region IGadgetControl implementation

        public virtual void LoadConfig(string config)
        {
            // An empty or null config leaves m_config as it was, so Load restores nothing. A
            // config that fails to parse is logged and also leaves m_config unchanged.
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            try
            {
                // The saved item is selected on Load.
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
        /// Neither event is raised with a null list, since both start with an empty handler.
        /// HeightChanged is never raised in this class.
        /// </summary>
        public event HeightChangedEventHandler HeightChanged = delegate { };

        public event ConfigChangedEventHandler ConfigChanged = delegate { };

        public virtual void Deleted()
        {
        }

        /// <summary>
        /// The setter discards its value and there is no getter, so edit mode has no effect here
        /// unless a subclass overrides it.
        /// </summary>
        public virtual bool IsEditMode
        {
            set
            {
            }
        }

        #endregion

        #region Release

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Config object: the id of the selected item
        [Serializable]
        public class ConfigObj
        {
            /// <summary>
            /// The selected item's Id as text, compared as text on Load.
            /// </summary>
            public string UsersValue;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The chart is added before the combo box, and WinForms docks the last added control
        /// first, so the combo box takes the bottom strip and the chart fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_cboShow = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_chartPie = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboShow.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chartPie)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cboShow
            // 
            this.m_cboShow.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_cboShow.Name = "m_cboShow";
            this.m_cboShow.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboShow.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_cboShow.Size = new System.Drawing.Size(334, 20);
            this.m_cboShow.TabIndex = 1;
            // 
            // m_chartPie
            // 
            this.m_chartPie.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_chartPie.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.Bottom;
            this.m_chartPie.Name = "m_chartPie";
            this.m_chartPie.TabIndex = 0;
            // 
            // ctrlPieChartGadgetConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_chartPie);
            this.Controls.Add(this.m_cboShow);
            this.Name = "ctrlPieChartGadgetConfig";
            this.Size = new System.Drawing.Size(334, 300);
            ((System.ComponentModel.ISupportInitialize)(this.m_cboShow.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chartPie)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
