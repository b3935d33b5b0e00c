/*
 * Runs an email fetch as a background worker: given an email's Guid, it reads the email from the
 * server's email store and returns the path of its binary file, forwarding the store's progress
 * events to the worker's own progress reporting.
 */
namespace PELDEBEX.Client.Dashboard.Gadget.Email
{
    using PELDEBEX.Client.Access.Proxy;
    using PELDEBEX.ServerCluster.Common;
    using PELDEBEX.ServerCluster.Email;
    using PELDEBEX.Library.FormLibrary;

    public class DownloadWorker : AsyncWorker<System.Guid, string>
    {
        #region fields

        private IEmailDB m_emailDB;

        #endregion fields

        #region construction and initialization

        public DownloadWorker()
        {
            m_emailDB = ServerProvider.Server.EmailDB;
            m_emailDB.OnProgress += new ProgressEventDlg(m_emailDB_OnProgress);
        }

        void m_emailDB_OnProgress(object sender, FileTransferEventArgs args)
        {
            // Byte counts pass straight through, so reported progress keeps the store's units and
            // message.
            base.OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        #endregion construction and initialization

        #region public and protected functions

        protected override string _Run(System.Guid param)
        {
            EmailLong email = m_emailDB.Read(param, true, false);
            return email.BinaryFilePath;
        }

        #endregion public and protected functions
    }
}
