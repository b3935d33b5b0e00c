// Stand-in for DevExpress.XtraEditors (outside code, not served): small working editors built on
// WinForms with the members the gadgets call. Items and selection live in plain fields, so a
// worker thread may read them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple }

    public enum ButtonPredefines { Combo }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { base.AddRange(buttons); }
    }

    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; }
        public bool Handled { get; set; }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

    public class ListBoxItem
    {
        public ListBoxItem(object value) { Value = value; }
        public object Value { get; }
    }

    public class CheckedListBoxItem : ListBoxItem
    {
        public CheckedListBoxItem(object value, string description, CheckState checkState, bool enabled) : base(value)
        {
            Description = description;
            CheckState = checkState;
            Enabled = enabled;
        }

        public string Description { get; }
        /// <summary>Setting it in code raises nothing; only a user's toggle changes the edit value.</summary>
        public CheckState CheckState { get; set; }
        public bool Enabled { get; }
        public override string ToString() { return Description; }
    }

    /// <summary>A list that tells its editor when it changes, so the editor can redraw.</summary>
    public class ComboBoxItemCollection : IEnumerable
    {
        private readonly List<object> m_items = new List<object>();
        internal event Action Changed;

        public int Count => m_items.Count;
        public object this[int index] => m_items[index];
        public int Add(object item) { m_items.Add(item); Changed?.Invoke(); return m_items.Count - 1; }
        public void AddRange(object[] items) { m_items.AddRange(items); Changed?.Invoke(); }
        public void Clear() { m_items.Clear(); Changed?.Invoke(); }
        public int IndexOf(object item) => m_items.IndexOf(item);
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public class CheckedListBoxItemCollection : IEnumerable<CheckedListBoxItem>
    {
        private readonly List<CheckedListBoxItem> m_items = new List<CheckedListBoxItem>();

        public int Count => m_items.Count;
        public CheckedListBoxItem this[int index] => m_items[index];

        public int Add(object value, string description, CheckState checkState, bool enabled = true)
        {
            m_items.Add(new CheckedListBoxItem(value, description, checkState, enabled));
            return m_items.Count - 1;
        }

        public void Clear() { m_items.Clear(); }
        public IEnumerator<CheckedListBoxItem> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItem
    {
        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public bool SelectAllItemVisible { get; set; }
        public string SelectAllItemCaption { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Repository;

    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public class XtraUserControl : UserControl
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        protected override void OnCreateControl()
        {
            if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor;
            base.OnCreateControl();
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// The border style is only stored in this stub and never drawn, unlike XtraEditors, where
        /// NoBorder or Simple changes the panel's frame.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
    }

    public class TextEdit : TextBox
    {
        public RepositoryItem Properties { get; } = new RepositoryItem();
    }

    public class LabelControl : Label
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode { get; set; }

        /// <summary>
        /// Only Far alignment is applied in this stub, so Center text stays left-aligned, unlike
        /// XtraEditors, which centres it. AutoSizeMode is stored but ignored.
        /// </summary>
        protected override void OnCreateControl()
        {
            if (Appearance.TextOptions.HAlignment == HorzAlignment.Far) TextAlign = ContentAlignment.MiddleRight;
            base.OnCreateControl();
        }
    }

    /// <summary>A link whose click raises OpenLink with its text as the edit value.</summary>
    public class HyperLinkEdit : LinkLabel
    {
        public RepositoryItem Properties { get; } = new RepositoryItem();

        public object EditValue
        {
            get => Text;
            set => Text = value?.ToString();
        }

        public event OpenLinkEventHandler OpenLink;

        protected override void OnCreateControl()
        {
            if (Properties.Appearance.Options.UseBackColor) BackColor = Properties.Appearance.BackColor;
            base.OnCreateControl();
        }

        /// <summary>
        /// This stub never opens the link itself, whatever a handler sets Handled to, unlike
        /// XtraEditors, which opens the edit value as a link when Handled is left false.
        /// </summary>
        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            OpenLink?.Invoke(this, new OpenLinkEventArgs(EditValue));
            base.OnLinkClicked(e);
        }
    }

    /// <summary>
    /// A drop-down list. The items and the selected index are plain fields; the WinForms combo box
    /// inside only shows them and passes the user's choice on.
    /// </summary>
    public class ComboBoxEdit : Control
    {
        private readonly ComboBox m_combo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private int m_selectedIndex = -1;
        private bool m_syncing;

        public ComboBoxEdit()
        {
            Controls.Add(m_combo);
            Properties.Items.Changed += SyncCombo;
            m_combo.SelectedIndexChanged += (s, e) => { if (!m_syncing) SelectedIndex = m_combo.SelectedIndex; };
        }

        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => m_selectedIndex;
            set
            {
                if (value == m_selectedIndex) return;
                m_selectedIndex = value;
                SyncCombo();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get => m_selectedIndex >= 0 && m_selectedIndex < Properties.Items.Count ? Properties.Items[m_selectedIndex] : null;
            set => SelectedIndex = Properties.Items.IndexOf(value);
        }

        public object EditValue
        {
            get => SelectedItem;
            set => SelectedItem = value;
        }

        public override string Text
        {
            get => SelectedItem?.ToString() ?? string.Empty;
            // Setting Text does nothing in this stub, unlike XtraEditors, where it changes the
            // editor's value.
            set { }
        }

        private void SyncCombo()
        {
            if (InvokeRequired) { BeginInvoke(new Action(SyncCombo)); return; }
            m_syncing = true;
            try
            {
                m_combo.Items.Clear();
                foreach (var item in Properties.Items) m_combo.Items.Add(item);
                m_combo.SelectedIndex = m_selectedIndex < m_combo.Items.Count ? m_selectedIndex : -1;
            }
            finally { m_syncing = false; }
        }
    }

    /// <summary>
    /// A drop-down of check boxes. EditValue is the checked items' values joined by ", ". A user's
    /// toggle in the drop-down raises EditValueChanged; setting CheckState in code raises nothing.
    /// </summary>
    public class CheckedComboBoxEdit : Button
    {
        public CheckedComboBoxEdit()
        {
            TextAlign = ContentAlignment.MiddleLeft;
        }

        public override string Text
        {
            get => string.Join(", ", Properties.Items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Description));
            set { }
        }

        public RepositoryItemCheckedComboBoxEdit Properties { get; } = new RepositoryItemCheckedComboBoxEdit();

        public event EventHandler EditValueChanged;

        /// <summary>
        /// This stub has no setter, unlike XtraEditors, where assigning EditValue checks the items
        /// whose values it lists.
        /// </summary>
        public object EditValue
        {
            get => string.Join(", ", Properties.Items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value));
        }

        /// <summary>The user's toggle of one item.</summary>
        public void ToggleItem(int index)
        {
            var item = Properties.Items[index];
            item.CheckState = item.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            Invalidate();
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            var menu = new ContextMenuStrip();
            for (var i = 0; i < Properties.Items.Count; i++)
            {
                var index = i;
                var menuItem = new ToolStripMenuItem(Properties.Items[i].Description) { Checked = Properties.Items[i].CheckState == CheckState.Checked };
                menuItem.Click += (s, a) => ToggleItem(index);
                menu.Items.Add(menuItem);
            }
            menu.Show(this, new Point(0, Height));
        }
    }
}
