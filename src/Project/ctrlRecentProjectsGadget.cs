using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Entity;

namespace PELDEBEX.Client.Dashboard.Gadget.Project
{
    /// <summary>
    /// The ctrlRecentProjectsGadget.
    /// </summary>
    [Module("Project.ListPanel.Modules.ProjectRecentGadget", AllowMultipleInstances = true,
		IsGadgetControl=true,GadgetImage="PELDEBEX.Client.Icon.Icons.project.ico",
		GadgetTitle="Module.Dashboard.Project.Recent.Info.Caption",
		GadgetDescription="Module.Dashboard.Project.Recent.Info.Text")]
    public class CtrlRecentProjectsGadget : ctrlListGadget<ProjectShort, int>
    {
        private IContainer components;

        #region Constructors
        /// <summary>
        /// Constructs a ctrlRecentProjectsGadget object.
        /// </summary>
        public CtrlRecentProjectsGadget()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the project plural name.
        /// </summary>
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
        /// Gets the item title by the given project short.
        /// </summary>
        /// <param name="item">The project shore.</param>
        protected override string GetItemTitle(ProjectShort item)
        {
            // Titles get a "P: " prefix, so a project named Alpha shows as "P: Alpha".
            return String.Format("P: {0}", item.Name);
        }

        /// <summary>
        /// Clicks the by the given project short item.
        /// </summary>
        /// <param name="item">The project short item.</param>
        protected override void ClickItem(ProjectShort item)
        {
            // The project module's primary instance is reused. A new one is created only when none
            // exists yet.
            IModule project = ModuleInfoCollection.InstanceOf()[IDGenerator.ProjectModuleMetadataID].PrimaryModule;
            if(project == null)
            {
                project = ModuleInfoCollection.InstanceOf()[IDGenerator.ProjectModuleMetadataID].CreateModule(true);
            }
            // The form is loaded through an Entity key typed as Project and wrapped in
            // LoadFormArgs, not through IdEventArgs. The sender is null.
            PELDEBEX.ServerCluster.Object.Entity key = new PELDEBEX.ServerCluster.Object.Entity(EntityType.Project, item.Id);
            LoadFormArgs args = new LoadFormArgs(key);
            project.PerformAction(PELDEBEX.Client.Consts.EntityDetail.FormCommandNames.LoadForm, null, args);
            // Loading alone does not bring the form forward, so the module is shown with the main
            // form as owner.
            project.ShowUI(true, Global.Global.FrmMain, true);
        }

        /// <summary>
        /// Gets the item list by the given number.
        /// </summary>
        /// <param name="number">The number of items.</param>
        protected override IList<ProjectShort> GetItemList(int number)
        {
            // number caps how many recent projects are fetched, and only those of the logged-in
            // user.
            return ServerProvider.Server.ProjectDB.LoadRecentProjectsByUserId(Global.Global.LoginUserId,number);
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
