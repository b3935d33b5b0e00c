namespace PELDEBEX.Client.Dashboard.Gadget.Help;

partial class ctrlDashboardHelp
{
    private System.ComponentModel.IContainer components = null;
    private DevExpress.XtraEditors.LabelControl labelControl1;

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlDashboardHelp));
        labelControl1 = new DevExpress.XtraEditors.LabelControl();
        SuspendLayout();
        // 
        // labelControl1
        // 
        labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        labelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        labelControl1.Location = new System.Drawing.Point(0, 0);
        labelControl1.Name = "labelControl1";
        labelControl1.Size = new System.Drawing.Size(595, 156);
        labelControl1.TabIndex = 0;
        labelControl1.Text = resources.GetString("labelControl1.Text");
        // 
        // ctrlDashboardHelp
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoScroll = true;
        AutoSize = true;
        Controls.Add(labelControl1);
        Name = "ctrlDashboardHelp";
        Size = new System.Drawing.Size(595, 171);
        ResumeLayout(false);
    }
}
