/*
 * Pie gadgets with a span and a users selector draw one pie series from name-to-value totals
 * loaded off the UI thread through a shared LatestLoad. Within this class, loads start from
 * changes of either selector, and there is no timer. Each change writes its own selection into
 * m_config and raises ConfigChanged with the XML; a span change also fills in the users when none
 * were saved. The constructor fills the selectors before it attaches the handlers, and the host's
 * LoadConfig comes before Load, where the subclasses restore the saved choice.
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
    /// Base pie gadget with a span and a users selector: subclasses fill both selectors, restore
    /// the saved choice on Load and load the totals as name-to-value pairs.
    /// </summary>
    public abstract class ctrlPieChartAdvancedGadget<T, S, R> : BaseUserControl, IGadgetControl
        where S : IEquatable<S>
    {
        #region Fields

        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Null until LoadConfig parses a config or a selector change first saves.
        /// </summary>
        protected ConfigObj m_config;

        private IContainer components;
        protected ComboBoxEdit m_cboXAxis;
        protected Label m_lblUsers;
        protected CheckedComboBoxEdit m_chbSeries;
        private ChartControl m_cht;
        /// <summary>
        /// Shared by both handlers, so overlapping loads all draw the data of the newest request.
        /// </summary>
        private readonly LatestLoad<IDictionary<string, decimal>> m_load = new LatestLoad<IDictionary<string, decimal>>();

        #endregion

        #region Internal object

        protected class ShowXAxis<Q, O>
        {
            public Q Value { get; private set; }

            public O Unit { get; private set; }

            public string Label { get; private set; }

            public ShowXAxis(Q val, O unit, string label)
            {
                Value = val;
                Unit = unit;
                Label = label;
            }

            /// <summary>
            /// The dropdown shows the label and SpanValue stores it.
            /// </summary>
            public override string ToString()
            {
                return Label;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Initialize the span and users selectors
        /// </summary>
        protected abstract void InitSelector();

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

        public ctrlPieChartAdvancedGadget()
        {
            InitializeComponent();
            // InitSelector runs before the events are attached, so filling the selectors here never
            // triggers a load or a ConfigChanged; the subclasses load on Load.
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
            //Change X Axis
            m_cboXAxis.SelectedIndexChanged += m_cboXAxis_SelectedIndexChanged;

            //Change Users
            m_chbSeries.EditValueChanged += m_chbUsers_EditValueChanged;
        }

        /// <summary>
        /// After the await, back on the UI thread, the pie is drawn and only UsersValue is written;
        /// a saved SpanValue is kept as it was.
        /// </summary>
        private async void m_chbUsers_EditValueChanged(object sender, EventArgs e)
        {
            var view = await Populate();
            // Refresh
            RefreshView(view);

            if (m_config == null)
            {
                m_config = new ConfigObj();
            }
            // Convert.ToString turns a null EditValue into an empty string.
            m_config.UsersValue = Convert.ToString(m_chbSeries.EditValue);

            // Update config
            ConfigChanged?.Invoke(this, XmlDataClass.ToXml(m_config));
        }

        /// <summary>
        /// Same load and redraw as the users handler, then SpanValue is written.
        /// </summary>
        private async void m_cboXAxis_SelectedIndexChanged(object c, EventArgs e)
        {
            var view = await Populate();
            // Refresh
            RefreshView(view);

            if (m_config == null)
            {
                m_config = new ConfigObj();
            }
            // The selected item's string form, which for a ShowXAxis item is its Label.
            m_config.SpanValue = m_cboXAxis.EditValue.ToString();
            // The users are kept too, as the span is restored only from a config that holds them;
            // saved users are left alone, as a restore may not have checked them yet.
            m_config.UsersValue = m_config.UsersValue ?? Convert.ToString(m_chbSeries.EditValue);

            // Update config
            ConfigChanged?.Invoke(this, XmlDataClass.ToXml(m_config));
        }

        #endregion

        #region Function

        /// <summary>
        /// Populate
        /// </summary>
        protected async Task<IDictionary<string, decimal>> Populate()
        {
            // GetData runs on a thread-pool thread; its exceptions surface at the await and are
            // caught below.
            try
            {
                // Fetch data; every caller gets the data of the last load asked for
                return await m_load.Run(() => GetData());
            }
            catch (Exception ex)
            {
                // A failure is logged and the chart is redrawn empty.
                _logger.LogError(ex, "ctrlPieChartAdvancedGadget:Populate");
            }
            // Reached only after a failure, so the pie is redrawn with no slices.
            return new Dictionary<string, decimal>();
        }

        /// <summary>
        /// Refresh the chart with the given data
        /// </summary>
        protected virtual void RefreshView(IDictionary<string, decimal> data)
        {
            try
            {
                this.SuspendLayout();

                // Clear
                m_cht.Series.Clear();

                // Name of the series
                var seriesName = LanguageService.GetString(LanguageStrings.DB_Not_Specified);
                // A single series, named from the DB_Not_Specified language string whatever the
                // data holds.
                var pie = new Series(seriesName, ViewType.Pie);

                // Null data leaves the pie empty instead of throwing.
                if (data != null)
                {
                    // Each key becomes one slice, in the dictionary's enumeration order.
                    foreach (KeyValuePair<string, decimal> obj in data)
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
                // Resumes layout even when drawing failed.
                this.ResumeLayout();
            }
        }

        #endregion

        #region IGadgetControl implementation

        /// <summary>
        /// Null or empty input leaves m_config unchanged; XML that cannot be parsed is logged and
        /// also leaves it unchanged, as the assignment never happens.
        /// </summary>
        public virtual void LoadConfig(string config)
        {
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            try
            {
                // The subclasses restore the span and the users from it on Load.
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

        /// <summary>
        /// Starts with an empty handler, so raising it without subscribers does nothing.
        /// </summary>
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

        protected override void Dispose(bool disposing)
        {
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
            /// The users selector's EditValue as a string.
            /// </summary>
            public string UsersValue;

            /// <summary>
            /// The Label of the chosen span item.
            /// </summary>
            public string SpanValue;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Same layout as the bar gadget's, without a refresh timer: the chart takes the top 425 of
        /// 454 pixels and the selectors share the strip below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_cboXAxis = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_lblUsers = new System.Windows.Forms.Label();
            this.m_chbSeries = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.m_cht = new DevExpress.XtraCharts.ChartControl();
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
            this.m_lblUsers.Name = "m_lblUsers";
            this.m_lblUsers.Size = new System.Drawing.Size(38, 13);
            this.m_lblUsers.TabIndex = 62;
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
            this.m_cht.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_cht.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.Bottom;
            this.m_cht.Location = new System.Drawing.Point(0, 0);
            this.m_cht.Name = nameof(m_cht);
            this.m_cht.Size = new System.Drawing.Size(406, 425);
            this.m_cht.TabIndex = 63;
            // 
            // ctrlPieChartAdvancedGadget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cht);
            this.Controls.Add(this.m_cboXAxis);
            this.Controls.Add(this.m_lblUsers);
            this.Controls.Add(this.m_chbSeries);
            this.Name = "ctrlPieChartAdvancedGadget";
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
