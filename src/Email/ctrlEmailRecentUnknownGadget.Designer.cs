namespace PELDEBEX.Client.Dashboard.Gadget.Email;

partial class ctrlEmailRecentUnknownGadget
{
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
}
