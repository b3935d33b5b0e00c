namespace PELDEBEX.Client.Dashboard.Gadget.Company;

partial class ctrlRecentCompaniesGadget
{
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
}
