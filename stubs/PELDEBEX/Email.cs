// Stand-in for the CRM server's e-mail part and the client framework's e-mail event args (not
// here): stored e-mails and bulk mailings in the in-memory store, the e-mail DB that lists the
// newest ones and writes one's content to a local file with progress, and the bulk e-mail DB that
// counts recipients per status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Object
{
    public enum ItemDirection { Incoming, Outgoing }
}

namespace PELDEBEX.ServerCluster.Common
{
    public class FileTransferEventArgs : EventArgs
    {
        public FileTransferEventArgs(long bytesTransferred, long bytesTotal, string message)
        {
            BytesTransferred = bytesTransferred;
            BytesTotal = bytesTotal;
            Message = message;
        }

        public long BytesTransferred { get; }
        public long BytesTotal { get; }
        public string Message { get; }
    }

    public delegate void ProgressEventDlg(object sender, FileTransferEventArgs args);
}

namespace PELDEBEX.ServerCluster.Email
{
    /// <summary>A stored e-mail with its new-item state (direction, known sender, read).</summary>
    public class EmailItemNew
    {
        public Guid Id { get; set; }
        public string Subject { get; set; }
        public DateTime SentOn { get; set; }
        public ItemDirection ItemNewDirection { get; set; }
        public bool ItemNewIsKnown { get; set; }
        public bool ItemNewIsRead { get; set; }
        public DateTime ItemNewTimestamp { get; set; }
        /// <summary>The e-mail's stored content (its message source).</summary>
        public string Content { get; set; }
    }

    public class Email
    {
        public Email(EmailItemNew stored)
        {
            Id = stored.Id;
            Subject = stored.Subject;
            SentOn = stored.SentOn;
        }

        public Guid Id { get; }
        public string Subject { get; }
        public DateTime SentOn { get; }
    }

    public class EmailLong
    {
        public EmailLong(string binaryFilePath) { BinaryFilePath = binaryFilePath; }
        public string BinaryFilePath { get; }
    }

    public class BulkEmailRecipient
    {
        public string Address { get; set; }
        public string Status { get; set; }
    }

    /// <summary>A bulk mailing and its recipients.</summary>
    public class BulkEmailItem
    {
        public Guid Id { get; set; }
        public string Label { get; set; }
        public List<BulkEmailRecipient> Recipients { get; set; } = new List<BulkEmailRecipient>();
    }
}

namespace PELDEBEX.Client.Framework.Email.Action.EventArgs
{
    public class NewEmailEventArgs : System.EventArgs
    {
        public NewEmailEventArgs(ItemDirection direction, bool isKnown, ServerCluster.Email.Email email, bool isRead, DateTime timestamp)
        {
            Email = email;
        }

        public ServerCluster.Email.Email Email { get; }
        public Guid ItemId => Email.Id;
        public override string ToString() { return ItemId.ToString(); }
    }
}

namespace PELDEBEX.Client.Framework.Email.Editor.EventArgs
{
    public class ViewEmailEventArgs : System.EventArgs
    {
        /// <summary>The e-mail to view, by its id; the gadgets pass no e-mail object.</summary>
        public ViewEmailEventArgs(Guid emailId, ServerCluster.Email.Email email)
        {
            EmailId = emailId;
        }

        public Guid EmailId { get; }
        public override string ToString() { return EmailId.ToString(); }
    }
}

namespace PELDEBEX.Client.Access.Cache
{
    public partial class CrmStore
    {
        public List<EmailItemNew> Emails { get; set; } = new List<EmailItemNew>();
        public List<BulkEmailItem> BulkEmails { get; set; } = new List<BulkEmailItem>();
    }
}

namespace PELDEBEX.Client.Access.Proxy
{
    public partial class Server
    {
        public IEmailDB EmailDB { get; } = new EmailDB();
        public BulkEmailItemDB BulkEmailItemDB { get; } = new BulkEmailItemDB();
    }

    public interface IEmailDB
    {
        event ProgressEventDlg OnProgress;
        IList<EmailItemNew> ReadRecent(ItemDirection direction, bool known, int number);
        EmailLong Read(Guid id, bool withBinary, bool withAttachments);
    }

    public class EmailDB : IEmailDB
    {
        private const int ChunkSize = 4096;

        public event ProgressEventDlg OnProgress;

        /// <summary>The newest e-mails of that direction from known (or unknown) senders, newest first.</summary>
        public IList<EmailItemNew> ReadRecent(ItemDirection direction, bool known, int number)
        {
            return CrmStore.Current.Emails.Where(e => e.ItemNewDirection == direction && e.ItemNewIsKnown == known)
                .OrderByDescending(e => e.SentOn).Take(number).ToList();
        }

        /// <summary>
        /// With withBinary, writes the e-mail's stored content to a local file in chunks, raising
        /// OnProgress after each, and returns that file's path. The store keeps no attachments, so
        /// withAttachments adds nothing.
        /// </summary>
        public EmailLong Read(Guid id, bool withBinary, bool withAttachments)
        {
            var email = CrmStore.Current.Emails.First(e => e.Id == id);
            if (!withBinary) return new EmailLong(null);

            var path = Path.Combine(Path.GetTempPath(), id + ".eml");
            var bytes = Encoding.UTF8.GetBytes(email.Content ?? string.Empty);
            using (var file = File.Create(path))
            {
                var done = 0;
                do
                {
                    var count = Math.Min(ChunkSize, bytes.Length - done);
                    file.Write(bytes, done, count);
                    done += count;
                    OnProgress?.Invoke(this, new FileTransferEventArgs(done, bytes.Length, Path.GetFileName(path)));
                } while (done < bytes.Length);
            }
            return new EmailLong(path);
        }
    }

    public class BulkEmailItemDB
    {
        public IList<BulkEmailItem> LoadAll()
        {
            return CrmStore.Current.BulkEmails.ToList();
        }

        /// <summary>Recipients counted per status across all mailings.</summary>
        public IDictionary<string, double> GetBulkEmailStatusSummary()
        {
            return Count(CrmStore.Current.BulkEmails);
        }

        /// <summary>Recipients of one mailing counted per status.</summary>
        public IDictionary<string, double> GetBulkEmailStatusSummary(Guid bulkEmailId)
        {
            return Count(CrmStore.Current.BulkEmails.Where(b => b.Id == bulkEmailId));
        }

        private static IDictionary<string, double> Count(IEnumerable<BulkEmailItem> mailings)
        {
            return mailings.SelectMany(b => b.Recipients).GroupBy(r => r.Status).ToDictionary(g => g.Key, g => (double)g.Count());
        }
    }
}
