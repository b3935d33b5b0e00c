using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Global;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Module;

namespace PELDEBEX.Client.Dashboard.Gadget.Phone
{
    using Phone = PELDEBEX.ServerCluster.Module.Phone;

    /// <summary>
    /// The ctrlRecentPhoneCallsGadget
    /// </summary>
    [Module("Phone.ListPanel.Modules.PhoneRecentGadget", AllowMultipleInstances = true, IsGadgetControl = false, GadgetImage = "PELDEBEX.Client.Icon.Icons.phonecall.ico", GadgetTitle = "Module.Dashboard.Phone.Recent.Info.Caption", GadgetDescription = "Module.Dashboard.Phone.Recent.Info.Text")]
    public class ctrlRecentPhoneCallsGadget:ctrlListGadget<Phone, int>
    {
        private IContainer components;

        #region Constructors
        /// <summary>
        /// Constructs a ctrlRecentPhoneCallsGadget object
        /// </summary>
        public ctrlRecentPhoneCallsGadget()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Properties
        
        protected override string ItemPluralName
        {
            get
            {
                return LanguageService.GetString("PluralName");
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets the item title by the given entity list view.
        /// </summary>
        /// <param name="item">The entity list view.</param>
        protected override string GetItemTitle(Phone item)
        {
            // Each missing party field falls back to the localized "Everyone" text, so no name or
            // number slot in the title is ever empty.
            string strCallerName = item.CallerName ?? LanguageService.GetString("Everyone");
            string strCallerNumber = item.CallerNumber ?? LanguageService.GetString("Everyone");
            string strCalleeName = item.CalleeName ?? LanguageService.GetString("Everyone");
            string strCalleeNumber = item.CalleeNumber ?? LanguageService.GetString("Everyone");
            // The title reads caller, then receiver, then start time and date. For example, caller
            // Ann at 100 and receiver Bob at 200 give "C:Ann(100),R:Bob(200),ON " followed by the
            // short time, a space, the short date and a closing period.
            return "C:" + strCallerName + "(" + strCallerNumber + "),R:" + strCalleeName + "(" + strCalleeNumber + "),ON " + item.StartTime.ToShortTimeString() + " " + item.StartTime.ToShortDateString() + ".";
        }
        /// <summary>
        /// Clicks the by the given entity list view item.
        /// </summary>
        /// <param name="item">The entity list view.</param>
        protected override void ClickItem(Phone item)
        {
            // The call module's primary instance is reused when it exists. A new one is created
            // only when it is null, so repeated clicks go to the same module.
            var call = ModuleInfoCollection.InstanceOf()[IDGenerator.CallModuleID].PrimaryModule;
            if (call == null)
            {
                call = ModuleInfoCollection.InstanceOf()[IDGenerator.CallModuleID].CreateModule(true);
            }
            // The detail form is looked up by the call's Id. This gadget is passed as the sender.
            var idArgs = new IdEventArgs(item.Id);
            call.PerformAction(Consts.EntityDetail.FormCommandNames.LoadForm, this, idArgs);
        }
        /// <summary>
        /// Gets the item list by the given number.
        /// </summary>
        /// <param name="number">The number of items.</param>
        protected override System.Collections.Generic.IList<Phone> GetItemList(int number)
        {
            return new System.Collections.Generic.List<Phone>();
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is released only on the managed path. base.Dispose must run in both
            // cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// AutoScaleMode.Font lets the control scale with the system font.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
