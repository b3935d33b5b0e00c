/*
 * Lists categories on a dashboard gadget by overriding the hooks of ctrlListGadget, with an int as
 * the selector value type. GetItemList reads the full set of categories from the shared CategoryDB
 * cache and loads each one's long form. Each category is titled by its path and last modification
 * time, and a click loads it into the category detail module and shows that module over the main
 * form.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.Client.Framework.Attributes;

using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget.Category
{
    [Module("Category.ListPanel.Modules.CategoryRecentGadget", AllowMultipleInstances = true,
        GadgetImage = "PELDEBEX.Client.Icon.Icons.category.ico", GadgetTitle = "Module.Dashboard.Category.Recent.Info.Caption",
        GadgetDescription = "Module.Dashboard.Category.Recent.Info.Text", IsGadgetControl = false)]
    public class ctrlRecentCategoriesGadget : ctrlListGadget<CategoryLong, int>
    {
        public ctrlRecentCategoriesGadget()
        {
            InitializeComponent();
        }

        #region override methods

        protected override string ItemPluralName
        {
            get
            {
                return LanguageService.GetString("Server.ServiceType.Category");
            }
        }

        protected override string GetItemTitle(CategoryLong item)
        {
            // Shows the path, then the modified time before the date in parentheses; unlike the
            // calendar gadget, no ToLocalTime conversion is applied, so ModifiedOn appears as
            // stored.
            return item.Category.Path + " (" + item.Category.ModifiedOn.ToShortTimeString() + " " + item.Category.ModifiedOn.ToShortDateString() + ")";
        }

        protected override void ClickItem(CategoryLong item)
        {
            // The detail module's existing primary instance is reused; only when it is null is a
            // new one created, so a click always has a module to act on.
            IModule module = ModuleInfoCollection.InstanceOf()["Category.Entity.Modules.CategoryDetailEntityPanel"].PrimaryModule;
            if (module == null)
                module = ModuleInfoCollection.InstanceOf()["Category.Entity.Modules.CategoryDetailEntityPanel"].CreateModule(true);
            // The entity is built with EntityType.None and the category's Id, and it is sent to
            // the module in the load-form action.
            LoadFormArgs args = new LoadFormArgs(new Entity(EntityType.None, item.Category.Id));
            module.PerformAction(ReflectUtils.GetString(() => ModCategory.cstrActionLoadForm), null, args);
            // The load-form action runs before ShowUI, so the module has the category loaded by
            // the time it is shown with the main form as owner.
            module.ShowUI(false, Global.Global.FrmMain, true);
        }

        protected override IList<CategoryLong> GetItemList(int number)
        {
            // Each entry from ReadAll supplies only a CategoryId that is passed to Read, giving
            // one Read per category to obtain the CategoryLong list.
            return CategoryDB.ReadAll().Select(x => CategoryDB.Read(x.CategoryId)).ToList();
        }

        #endregion

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then always calls the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Do not modify the contents of this method
        // with the code editor.
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
