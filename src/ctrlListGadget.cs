/*
 * Shows a list of items as a column of clickable hyperlinks, with a selector underneath that
 * chooses how many recent items to show. When the control loads or the selection changes, Populate
 * fetches items from the overridable GetItemList on a thread-pool thread. RefreshView then reuses,
 * adds or removes link rows to match the result. The chosen value is stored in a config object and
 * sent out as XML through ConfigChanged. Subclasses supply the items, their titles and the click
 * action, and the m_blnPaused flag is shared by both handlers so that restoring a saved selection
 * does not fetch twice.
 */
#region Using Directives

using System;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Framework.Dashboard.Types;
using System.Collections.Generic;
using System.Threading.Tasks;
using PELDEBEX.Utils.Common;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using System.Drawing;
#endregion

namespace PELDEBEX.Client.Dashboard.Gadget
{
    /// <summary>
    /// T is the type of item shown in each row. S is the selector's value type, compared with
    /// Equals to restore a saved choice.
    /// </summary>
    public class ctrlListGadget<T, S> : BaseUserControl, IGadgetControl where S : IEquatable<S>
    {
        #region Constructor

        public ctrlListGadget()
        {
            InitializeComponent();
            // InitDashboard selects the first entry before Connect wires SelectedIndexChanged, so
            // that default selection does not start a fetch; only Load or a later user change
            // does.
            InitDashboard();
            Connect();
        }

        #endregion

        #region Private Procedures

        /// <summary>
        /// Occurs during dashboard initializtion
        /// </summary>
        private void InitDashboard()
        {
            InitSelector();
            m_linkItems = new List<HyperLinkEdit>();
            // Clearing drops the designer's sample link and its 18 fixed rows, so that afterwards
            // the table's row count always equals the number of links RefreshView created.
            m_tableLayoutPanel.Controls.Clear();
            m_tableLayoutPanel.RowStyles.Clear();
        }

        private void Connect()
        {
            Load += new EventHandler(ctrlListGadget_Load);
            m_cboShow.SelectedIndexChanged += new EventHandler(m_cboShow_SelectedIndexChanged);

        }

        private async void ctrlListGadget_Load(object c, EventArgs e)
        {
            if (m_blnPaused) return;

            // The saved value is selected while paused, so that selection does not populate too.
            m_blnPaused = true;
            foreach (ShowRecent<S> item in m_cboShow.Properties.Items)
                if (m_configObj != null && item.Value.Equals(m_configObj.Value)) m_cboShow.SelectedItem = item;
            m_blnPaused = false;

            // If no saved value matched, the first entry chosen by InitSelector is still selected
            // and is the one fetched.
            var itemList = await Populate();
            RefreshView(itemList);

            if (m_configObj == null)
                m_configObj = new ConfigObj<S>();

            // The selection is written back and announced even when unchanged, so listeners always
            // receive the current choice after load.
            m_configObj.Value = ((ShowRecent<S>)m_cboShow.SelectedItem).Value;

            ConfigChanged?.Invoke(this, m_configObj.ToXml());
        }

        private async void m_cboShow_SelectedIndexChanged(object c, EventArgs e)
        {
            if (m_blnPaused) return;

            // call populate method for concrete dashboard
            var itemList = await Populate();

            // call refresh on the view
            RefreshView(itemList);

            // save the config
            if (m_configObj == null)
                m_configObj = new ConfigObj<S>();

            m_configObj.Value = ((ShowRecent<S>)m_cboShow.SelectedItem).Value ;


            // fire config changed
            ConfigChanged?.Invoke(this, m_configObj.ToXml());
        }

        protected virtual async Task<IList<T>> Populate()
        {
            try
            {
                var val = (ShowRecent<S>)m_cboShow.SelectedItem;
                // The selected item is read on the UI thread before Task.Run, because the lambda
                // runs off the UI thread. GetItemList therefore must not touch controls.
                return await System.Threading.Tasks.Task.Run(() => GetItemList(val.Value));

            }
            catch (Exception ex)
            {
                // Any failure, including one thrown inside GetItemList, yields an empty list,
                // which RefreshView renders by removing every row.
                m_log.LogError(ex, "Populate()");
                return new List<T>();
            }
        }

        #endregion

        #region Protected Procedures

        protected virtual void RefreshView(IList<T> itemList)
        {
            try
            {
                SuspendLayout();

                
                int n = 0;
                foreach (var item in itemList)
                {
                    // Links are reused by row position. A new link and row are created only when
                    // row n holds no control yet.
                    var hlItem = (HyperLinkEdit)m_tableLayoutPanel.GetControlFromPosition(0, n);
                    if (hlItem == null)
                    {
                        hlItem = new HyperLinkEdit()
                        {
                            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                            Location = new Point(10, 1),
                            Margin = new Padding(10, 1, 10, 1),
                        };

                        hlItem.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
                        hlItem.Properties.Appearance.Options.UseBackColor = true;
                        hlItem.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
                        hlItem.Size = new Size(m_tableLayoutPanel.Width - 20, 18);
                        hlItem.OpenLink += new OpenLinkEventHandler(edit_OpenLink);
                        m_linkItems.Add(hlItem);

                        // Every row gets a fixed 20 px height, which the height calculation below
                        // depends on.
                        m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
                        m_tableLayoutPanel.Controls.Add(hlItem, 0, n);
                    }
                    // itemList[n] is the same element as item, since n counts the foreach
                    // position.
                    hlItem.Text = GetItemTitle(itemList[n]);
                    hlItem.Tag = itemList[n];
                    n++;
                }

                // Example: 15 links shown, then 10 items arrive. Rows 10 to 14 have their links
                // unhooked and disposed, and their row styles are removed.
                if (m_tableLayoutPanel.RowStyles.Count > itemList.Count)
                {
                    var rowsToRemove = new List<RowStyle>();
                    for (int i = itemList.Count; i < m_tableLayoutPanel.RowStyles.Count; i++)
                    {
                        var hlItem = (HyperLinkEdit)m_tableLayoutPanel.GetControlFromPosition(0, i);
                        if (hlItem != null)
                        {
                            m_linkItems.Remove(hlItem);
                            hlItem.OpenLink -= new OpenLinkEventHandler(edit_OpenLink);
                            m_tableLayoutPanel.Controls.Remove(hlItem);
                            hlItem.Dispose();
                            rowsToRemove.Add(m_tableLayoutPanel.RowStyles[i]);
                        }
                    }
                    // Row styles are removed after the scan so that the indices and the Count read
                    // by the loop do not shift while it runs.
                    foreach (var row in rowsToRemove)
                    {
                        m_tableLayoutPanel.RowStyles.Remove(row);
                    }
                }

                // Example: 10 rows and a 34 px config panel give 10 * 20 + 34 = 234.
                int height = (m_tableLayoutPanel.RowStyles.Count * 20) + m_pnlConfig.Height;
                HeightChanged?.Invoke(this, height);
            }
            catch (Exception ex)
            {
                m_log.LogError(ex, "Populate()");
            }
            finally { ResumeLayout(); }

        }

        protected void edit_OpenLink(object sender, OpenLinkEventArgs e)
        {
            // Marking the event handled stops the editor's own link opening; the row's item from
            // Tag goes to ClickItem instead.
            e.Handled = true;
            var item = (T)((HyperLinkEdit)sender).Tag;
            ClickItem(item);
        }

        protected virtual void InitSelector()
        {
            m_cboShow.Properties.Items.AddRange(new object[] {
                new ShowRecent<int>(10,$"Последние 10 {ItemPluralName}"),
                new ShowRecent<int>(15, $"Последние 15 {ItemPluralName}") ,
                new ShowRecent<int>(20, $"Последние 20 {ItemPluralName}") ,
                new ShowRecent<int>(30, $"Последние 30 {ItemPluralName}"),
                new ShowRecent<int>(50, $"Последние 50 {ItemPluralName}")
            });

            // The first entry, 10 items, is the default until a saved config selects another.
            m_cboShow.SelectedIndex = 0;
            m_lblShow.Text = "Отображать";
        }

        protected virtual string ItemPluralName { get { return "события"; } }

        /// <summary>
        /// Called through Populate on a thread-pool thread. The default returns no items, so the
        /// base gadget shows an empty list.
        /// </summary>
        protected virtual IList<T> GetItemList(S value)
        {
            return new List<T>();
        }

        protected virtual string GetItemTitle(T item)
        {
            return "Список событий";
        }

        protected virtual void ClickItem(T item)
        {

        }

        #endregion

        #region Public Procedures

        /// <summary>
        /// Loads a configuration for the current gadget.
        /// </summary>
        /// <param name="config">The configuration</param>
        public virtual void LoadConfig(string config)
        {
            // skip if there is no config
            if (string.IsNullOrEmpty(config)) { return; }

            // otherwise, attempt to load config
            try
            { m_configObj = config.FromXml<ConfigObj<S>>(); }
            catch (Exception ex)
            { m_log.LogError(ex, "LoadConfig"); }
        }

        /// <summary>
        /// Occurs when the Config Gadget function is initiated by the user.
        /// </summary>
        public virtual void OpenConfig()
        {
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raised after each refresh with the height the gadget needs for its rows plus the config
        /// panel.
        /// </summary>
        public event HeightChangedEventHandler HeightChanged;
        public event ConfigChangedEventHandler ConfigChanged;

        /// <summary>
        /// Occurs when dashboard is deleted.
        /// </summary>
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

        #region DISPOSE

        protected override void DisposeModule()
        {
            if (tmrRefresh != null) tmrRefresh.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            // dashboardComponents is the designer container created in InitializeComponent.
            if (disposing && dashboardComponents != null)
            {
                dashboardComponents.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer

        /// <summary>
        /// Designer layout. The sample link and the 18 rows of 430 px are removed again by
        /// InitDashboard. The bottom-docked config panel, 34 px high, is what RefreshView adds to
        /// the row height.
        /// </summary>
        private void InitializeComponent()
        {
            dashboardComponents = new System.ComponentModel.Container();
            m_lnkItem = new HyperLinkEdit();
            m_tableLayoutPanel = new TableLayoutPanel();
            m_cboShow = new ComboBoxEdit();
            m_lblShow = new LabelControl();
            m_pnlConfig = new PanelControl();
            ((System.ComponentModel.ISupportInitialize)m_lnkItem.Properties).BeginInit();
            m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_cboShow.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_pnlConfig).BeginInit();
            m_pnlConfig.SuspendLayout();
            SuspendLayout();
            // 
            // m_lnkItem
            // 
            m_lnkItem.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_lnkItem.EditValue = "hyperLinkEdit1";
            m_lnkItem.Location = new Point(3, 1);
            m_lnkItem.Margin = new Padding(3, 1, 3, 1);
            m_lnkItem.Name = "m_lnkItem";
            m_lnkItem.Properties.Appearance.BackColor = Color.Transparent;
            m_lnkItem.Properties.Appearance.Options.UseBackColor = true;
            m_lnkItem.Properties.BorderStyle = BorderStyles.NoBorder;
            m_lnkItem.Size = new Size(394, 18);
            m_lnkItem.TabIndex = 0;
            // 
            // m_tableLayoutPanel
            // 
            m_tableLayoutPanel.ColumnCount = 1;
            m_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_tableLayoutPanel.Controls.Add(m_lnkItem, 0, 0);
            m_tableLayoutPanel.Dock = DockStyle.Fill;
            m_tableLayoutPanel.Location = new Point(0, 0);
            m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            m_tableLayoutPanel.RowCount = 1;
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 430F));
            m_tableLayoutPanel.Size = new Size(400, 422);
            m_tableLayoutPanel.TabIndex = 1;
            // 
            // m_cboShow
            // 
            m_cboShow.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_cboShow.Location = new Point(261, 11);
            m_cboShow.Name = "m_cboShow";
            m_cboShow.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            m_cboShow.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            m_cboShow.Size = new Size(136, 20);
            m_cboShow.TabIndex = 1;
            // 
            // m_lblShow
            // 
            m_lblShow.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_lblShow.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            m_lblShow.AutoSizeMode = LabelAutoSizeMode.None;
            m_lblShow.Location = new Point(3, 14);
            m_lblShow.Margin = new Padding(3, 3, 3, 6);
            m_lblShow.Name = "m_lblShow";
            m_lblShow.Size = new Size(252, 13);
            m_lblShow.TabIndex = 2;
            m_lblShow.Text = "Отображать";
            // 
            // m_pnlConfig
            // 
            m_pnlConfig.BorderStyle = BorderStyles.NoBorder;
            m_pnlConfig.Controls.Add(m_lblShow);
            m_pnlConfig.Controls.Add(m_cboShow);
            m_pnlConfig.Dock = DockStyle.Bottom;
            m_pnlConfig.Location = new Point(0, 422);
            m_pnlConfig.Name = "m_pnlConfig";
            m_pnlConfig.Size = new Size(400, 34);
            m_pnlConfig.TabIndex = 2;
            // 
            // ctrlListGadget
            // 
            Appearance.BackColor = Color.White;
            Appearance.Options.UseBackColor = true;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_tableLayoutPanel);
            Controls.Add(m_pnlConfig);
            Name = "ctrlListGadget";
            Size = new Size(400, 456);
            ((System.ComponentModel.ISupportInitialize)m_lnkItem.Properties).EndInit();
            m_tableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)m_cboShow.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_pnlConfig).EndInit();
            m_pnlConfig.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// One static logger per closed generic type, named after the declaring type.
        /// </summary>
        private static readonly Microsoft.Extensions.Logging.ILogger m_log = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);
        private System.Windows.Forms.Timer tmrRefresh;
        /// <summary>
        /// While true, both the Load and selection handlers return at once.
        /// </summary>
        private bool m_blnPaused = false;
        // list for hyperlink
        protected List<HyperLinkEdit> m_linkItems;
        // config obj
        private ConfigObj<S> m_configObj;
        private System.ComponentModel.IContainer dashboardComponents;
        private PanelControl m_pnlConfig;
        protected HyperLinkEdit m_lnkItem;
        protected TableLayoutPanel m_tableLayoutPanel;
        protected ComboBoxEdit m_cboShow;
        protected LabelControl m_lblShow;
        #endregion

        #region Protected Classes

        /// <summary>
        /// Pairs a selector value with its display text. ToString returns the text, so the combo
        /// box shows it.
        /// </summary>
        protected class ShowRecent<Q>
        {
            private readonly Q m_value;
            private readonly string m_name;

            public Q Value { get { return m_value; } }
            public string Name { get { return m_name; } }

            public ShowRecent(Q val, string name)
            {
                m_value = val;
                m_name = name;
            }

            public override string ToString() { return Name; }
        }
        #endregion

        #region Public Classes

        /// <summary>
        /// A serialisable class that encapsulates the configuration of this gadget.
        /// </summary>
        [Serializable]
        public class ConfigObj<TValue>
        {
            /// <summary>
            /// Holds the selected selector value; LoadConfig reads it with FromXml and the handlers
            /// write it out with ToXml.
            /// </summary>
            private TValue _value;
            public TValue Value
            {
                get { return _value; }
                set { _value = value; }
            }
        }

        #endregion
    }
}
