using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Dashboard.Gadget;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Recording.Viewer.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Recording;
using PELDEBEX.Client.Framework;

namespace PELDEBEX.Client.Dashboard.Gadget.Recording
{
    /// <summary>
    /// Recording gadget module.
    /// </summary>
    [Module("Recording.ListPanel.Modules.RecordingRecentGadget", AllowMultipleInstances = true, IsGadgetControl = false, GadgetImage = "PELDEBEX.Client.Icon.Icons.recording.ico", GadgetTitle = "Most Recent Recordings", GadgetDescription = "This gadget will show you a list of the most recent recordings for a quick overview.")]
    public class ctrlRecentRecordingsGadget : ctrlListGadget<RecordingUser, int>
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
        public ctrlRecentRecordingsGadget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title of the gadget.
        /// </summary>
        public override string Title
        {
            get
            {
                return LanguageService.GetString("Recording.Gadget.Title");
            }
        }

        /// <summary>
        /// Gets the plural name of the item type.
        /// </summary>
        protected override string ItemPluralName
        {
            get
            {
                return LanguageService.GetString("Common.Entity.RecordingPlural");
            }
        }

        /// <summary>
        /// Gets the title of the item in the consistent way.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The title of the item.</returns>
        protected override string GetItemTitle(RecordingUser item)
        {
            // The title shows the recording name followed by its start time and date in the
            // current culture's short formats, for example "Call (14:05 03.02.2011)".
            return string.Format("{0} ({1} {2})", item.Name, item.StartTime.ToShortTimeString(),item.StartTime.ToShortDateString());
        }

        /// <summary>
        /// This is called when an item is clicked in the list.
        /// </summary>
        /// <param name="item">The item that was clicked.</param>
        protected override void ClickItem(RecordingUser item)
        {
            Framework.IModule recordingViewerModule;

            // Reuses the viewer already open as the primary module, so clicks load into one window
            // instead of opening a new one each time.
            recordingViewerModule = Framework.ModuleInfoCollection.InstanceOf()["Recording.Viewer.Modules.frmRecordingViewer"].PrimaryModule;

            if (recordingViewerModule == null)
                recordingViewerModule = Framework.ModuleInfoCollection.InstanceOf()["Recording.Viewer.Modules.frmRecordingViewer"].CreateModule(true);

            // The list item carries only the id; the full record is read from the server to obtain
            // the temporary file location the viewer loads from.
            RecordingLong recordingLong = ServerProvider.Server.RecordingDB.Read(item.Id);
            LoadRecordingEventArgs loadRecordingEventArgs = new LoadRecordingEventArgs(recordingLong.TempLoc);
            // The recording is loaded before the viewer is shown, so the window never appears
            // empty.
            recordingViewerModule.PerformAction("Recording.Viewer.SupportedKeys.Load", null, loadRecordingEventArgs);
            recordingViewerModule.ShowUI(false, Global.Global.FrmMain);
        }

        /// <summary>
        /// This is called when the list is populating to get the corresponding
        /// items.
        /// </summary>
        /// <param name="number">The number of items to get.</param>
        /// <returns>A list of objects to populate into the list.</returns>
        protected override IList<RecordingUser> GetItemList(int number)
        {
            // Always returns an empty list whatever number is asked for, so the gadget shows no
            // items.
            return new List<RecordingUser>();
        }
    }
}
