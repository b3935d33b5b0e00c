using System.Windows.Forms;
using System.ComponentModel;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    partial class ctrlBrowserGadget
    {
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_pnlConfig = new DevExpress.XtraEditors.PanelControl();
            this.m_cmdGo = new DevExpress.XtraEditors.SimpleButton();
            this.m_txtUrl = new DevExpress.XtraEditors.TextEdit();
            this.m_cmdRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdForward = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdBack = new DevExpress.XtraEditors.SimpleButton();
            this.m_webBrowser = new System.Windows.Forms.WebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlConfig)).BeginInit();
            this.m_pnlConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtUrl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pnlConfig
            // 
            this.m_pnlConfig.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlConfig.Controls.Add(this.m_cmdGo);
            this.m_pnlConfig.Controls.Add(this.m_txtUrl);
            this.m_pnlConfig.Controls.Add(this.m_cmdRefresh);
            this.m_pnlConfig.Controls.Add(this.m_cmdForward);
            this.m_pnlConfig.Controls.Add(this.m_cmdBack);
            this.m_pnlConfig.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_pnlConfig.Location = new System.Drawing.Point(0, 320);
            this.m_pnlConfig.Name = "m_pnlConfig";
            this.m_pnlConfig.Size = new System.Drawing.Size(400, 34);
            this.m_pnlConfig.TabIndex = 2;
            // 
            // m_cmdGo
            // 
            this.m_cmdGo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmdGo.Location = new System.Drawing.Point(336, 8);
            this.m_cmdGo.Name = "m_cmdGo";
            this.m_cmdGo.Size = new System.Drawing.Size(61, 23);
            this.m_cmdGo.TabIndex = 4;
            this.m_cmdGo.Text = "Go";
            // 
            // m_txtUrl
            // 
            this.m_txtUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtUrl.Location = new System.Drawing.Point(137, 10);
            this.m_txtUrl.Name = "m_txtUrl";
            this.m_txtUrl.Size = new System.Drawing.Size(193, 20);
            this.m_txtUrl.TabIndex = 3;
            // 
            // m_cmdRefresh
            // 
            this.m_cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdRefresh.Location = new System.Drawing.Point(70, 8);
            this.m_cmdRefresh.Name = "m_cmdRefresh";
            this.m_cmdRefresh.Size = new System.Drawing.Size(61, 23);
            this.m_cmdRefresh.TabIndex = 2;
            this.m_cmdRefresh.Text = "Refresh";
            // 
            // m_cmdForward
            // 
            this.m_cmdForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdForward.Location = new System.Drawing.Point(37, 8);
            this.m_cmdForward.Name = "m_cmdForward";
            this.m_cmdForward.Size = new System.Drawing.Size(27, 23);
            this.m_cmdForward.TabIndex = 1;
            this.m_cmdForward.Text = ">";
            // 
            // m_cmdBack
            // 
            this.m_cmdBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdBack.Location = new System.Drawing.Point(4, 8);
            this.m_cmdBack.Name = "m_cmdBack";
            this.m_cmdBack.Size = new System.Drawing.Size(27, 23);
            this.m_cmdBack.TabIndex = 0;
            this.m_cmdBack.Text = "<";
            // 
            // m_webBrowser
            // 
            this.m_webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_webBrowser.Location = new System.Drawing.Point(0, 0);
            this.m_webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.m_webBrowser.Name = "m_webBrowser";
            this.m_webBrowser.Size = new System.Drawing.Size(400, 320);
            this.m_webBrowser.TabIndex = 3;
            this.m_webBrowser.Visible = false;
            // 
            // ctrlBrowserGadget
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_webBrowser);
            this.Controls.Add(this.m_pnlConfig);
            this.Name = "ctrlBrowserGadget";
            this.Size = new System.Drawing.Size(400, 354);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlConfig)).EndInit();
            this.m_pnlConfig.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtUrl.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Owned by the designer; disposed together with the control.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region constructors and decontructor

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #endregion constructors and decontructor
        /// <summary>
        /// The bottom panel holds the navigation buttons and address box; the browser fills the
        /// rest.
        /// </summary>
        private DevExpress.XtraEditors.PanelControl m_pnlConfig;
        private WebBrowser m_webBrowser;
        private DevExpress.XtraEditors.SimpleButton m_cmdBack;
        private DevExpress.XtraEditors.SimpleButton m_cmdForward;
        private DevExpress.XtraEditors.SimpleButton m_cmdRefresh;
        private DevExpress.XtraEditors.SimpleButton m_cmdGo;
        private DevExpress.XtraEditors.TextEdit m_txtUrl;
    }
}
