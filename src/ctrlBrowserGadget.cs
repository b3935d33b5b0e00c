/*
 * Dashboard gadget wrapping a WinForms WebBrowser with back, forward, refresh and go buttons and
 * an address box. On Load it shows the browser and suppresses script errors. If InitialUrl yields
 * an address, it puts that address in the box and navigates through the same handler the Go button
 * uses. Navigating stores the trimmed address in a ConfigObj and raises ConfigChanged with it
 * serialized to XML. LoadConfig restores that object, so InitialUrl returns the saved address;
 * LoadConfig must run before Load for that address to be used. Subclasses override InitialUrl and
 * Title to preset a site.
 */
using System;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Client.Framework.Attributes;
using System.Reflection;
using log4net;
using PELDEBEX.Client.Framework;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    /// <summary>
    /// Provide a simple way to visit a URL through embedded web browser
    /// </summary>
    [Module("Dashboard.Modules.BrowserGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetTitle = "Web Browser", GadgetDescription = "This gadget will give you a mobile browser to load websites in their mobile version layout.", GadgetImage = "PELDEBEX.Client.Icon.Icons.internet.ico")]
    public partial class ctrlBrowserGadget : BaseUserControl, IGadgetControl
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #region fields

        /// <summary>
        /// Null until LoadConfig parses a config or Go runs without an exception; it then holds the
        /// last address.
        /// </summary>
        private ConfigObj m_config;

        #endregion

        #region events

        /// <summary>
        /// Both start with an empty handler, so invoking them works even with no subscribers.
        /// </summary>
        private ConfigChangedEventHandler _ConfigChanged = delegate { };
        private HeightChangedEventHandler _HeightChanged = delegate { };

        public event ConfigChangedEventHandler ConfigChanged
        {
            add { _ConfigChanged += value; }
            remove { _ConfigChanged -= value; }
        }

        public event HeightChangedEventHandler HeightChanged
        {
            add { _HeightChanged += value; }
            remove { _HeightChanged -= value; }
        }

        #endregion events

        #region construction and initialization

        public ctrlBrowserGadget()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because these steps touch controls created there.
            InitControls();
            InitEvents();
        }

        private void InitControls()
        {
            // These defaults can be changed by subclass constructors, which run after this one.
            IsMobileUserAgent = true;
            IsAddressVisible = true;
            IsGoVisible = true;
        }

        private void InitEvents()
        {
            Load += new EventHandler(ctrlBrowserGadget_Load);
            Disposed += new EventHandler(ctrlBrowserGadget_Disposed);
            m_cmdBack.Click += new EventHandler(m_cmdBack_Click);
            m_cmdForward.Click += new EventHandler(m_cmdForward_Click);
            m_cmdGo.Click += new EventHandler(m_cmdGo_Click);
            m_cmdRefresh.Click += new EventHandler(m_cmdRefresh_Click);
            m_txtUrl.KeyDown += new KeyEventHandler(m_txtUrl_KeyDown);
            this.HeightChanged += new HeightChangedEventHandler(ctrlBrowserGadget_HeightChanged);
            this.ConfigChanged += new ConfigChangedEventHandler(ctrlBrowserGadget_ConfigChanged);
        }

        #endregion construction and initialization

        #region properties

        public virtual string InitialUrl
        {
            get
            {
                // Null when no config has been loaded or saved, and then Load navigates nowhere.
                return m_config == null ? null : m_config.Url;
            }
        }

        public override string Title
        {
            // In child types: their [Module] caption where it has text, else "Web Browser"
            get { return string.IsNullOrEmpty(base.Title) ? "Web Browser" : base.Title; }
        }

        /// <summary>
        /// Write-only and applied straight to the control, so the control has to exist before this
        /// is set.
        /// </summary>
        public bool IsAddressVisible
        {
            set
            {
                m_txtUrl.Visible = value;
            }
        }

        public bool IsGoVisible
        {
            set
            {
                m_cmdGo.Visible = value;
            }
        }

        /// <summary>
        /// Read only by m_cmdGo_Click to choose how to navigate.
        /// </summary>
        bool _IsMobileUserAgent;
        public bool IsMobileUserAgent
        {
            get
            {
                return _IsMobileUserAgent;
            }
            set
            {
                _IsMobileUserAgent = value;
            }
        }
        #endregion properties

        #region Event Handlers
        private void ctrlBrowserGadget_ConfigChanged(object sender, string config)
        {
        }

        private void ctrlBrowserGadget_HeightChanged(object sender, int height)
        {
        }

        private void m_txtUrl_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the address box acts as a Go click; the handler never reads its EventArgs,
            // so passing null is fine.
            if (e.KeyCode == Keys.Return)
                m_cmdGo_Click(this, null);
        }

        private void m_cmdRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                m_webBrowser.Refresh();
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                //log error
                MessageBox.Show(this, "Failed to refresh the page!", "Refresh Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void m_cmdGo_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty address skips navigation, but the code below still runs and saves the
                // empty address to the config.
                if (!string.IsNullOrEmpty(m_txtUrl.Text))
                {
                    // The header reports the embedded browser's own version; for example, version
                    // 11.0 gives "MSIE 11.0; Windows CE; IEMobile 11.0".
                    if (IsMobileUserAgent)
                        m_webBrowser.Navigate(m_txtUrl.Text, null, null, string.Format("User-Agent: Mozilla/6.0 (compatible; MSIE {0}.{1}; Windows CE; IEMobile {0}.{1})", m_webBrowser.Version.Major, m_webBrowser.Version.Minor));
                    else
                        m_webBrowser.Navigate(m_txtUrl.Text);
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                //log error
                MessageBox.Show(this, "Failed to browse to the specific URL!", "Browse Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here keeps a failed address out of the saved config.
                return;
            }

            if (m_config == null)
                m_config = new ConfigObj();
            // The trimmed text is what LoadConfig later restores as InitialUrl.
            m_config.Url = m_txtUrl.Text.Trim();
            // Subscribers receive the whole config serialized by XmlDataClass.ToXml, the same form
            // LoadConfig parses.
            if (_ConfigChanged != null)
                _ConfigChanged(this, XmlDataClass.ToXml(m_config));
        }

        private void m_cmdForward_Click(object sender, EventArgs e)
        {
            try
            {
                m_webBrowser.GoForward();
            }
            catch
            {
                MessageBox.Show(this, "Failed to move forward!", "Forward Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void m_cmdBack_Click(object sender, EventArgs e)
        {
            try
            {
                m_webBrowser.GoBack();
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                MessageBox.Show(this, "Failed to move backward!", "Backward Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ctrlBrowserGadget_Load(object sender, EventArgs e)
        {
            m_webBrowser.Visible = true;
            // Together with the per-document error handler below, this keeps script errors from
            // raising dialogs.
            m_webBrowser.ScriptErrorsSuppressed = true;
            m_webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(m_webBrowser_DocumentCompleted);

            if (!string.IsNullOrEmpty(this.InitialUrl))
            {
                m_txtUrl.Text = InitialUrl;
                // Reuses the Go path, so the start address is also written back to the config and
                // ConfigChanged is raised.
                m_cmdGo_Click(this, null);
            }
        }

        void m_webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Each loaded document has its own window, so the error handler is attached again on
            // each completion.
            m_webBrowser.Document.Window.Error += new HtmlElementErrorEventHandler(m_window_Error);
        }

        void m_window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            // Marking the error handled stops the browser from reporting it.
            e.Handled = true;
            //ignore script errors
        }

        private void ctrlBrowserGadget_Disposed(object sender, EventArgs e)
        {
        }

        public void LoadConfig(string config)
        {
            // A null or empty config leaves any existing m_config as it is.
            if (string.IsNullOrEmpty(config))
                return;

            try
            {
                m_config = XmlDataClass.FromXml<ConfigObj>(config);
            }
            catch (Exception ex)
            {
                // A config that fails to parse is logged and ignored; m_config keeps its previous
                // value.
                m_logger.Error(ex);
            }
        }

        public void OpenConfig()
        {
        }

        #region IGadgetControl Members

        /// <summary>
        /// The IGadgetControl members Deleted and IsEditMode do nothing in this gadget.
        /// </summary>
        public void Deleted()
        {
        }

        public bool IsEditMode
        {
            set { }
        }

        #endregion IGadgetControl Members

        #endregion

        #region classes
        /// <summary>
        /// Serialized to and from XML by XmlDataClass, and Url is its only data.
        /// </summary>
        [Serializable]
        public class ConfigObj
        {
            public string Url { get; set; }
            public ConfigObj() { }
        }
        #endregion
    }
}
