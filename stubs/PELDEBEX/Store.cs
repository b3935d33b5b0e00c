// Stand-in for the CRM server and the client's cache (not here): one in-memory store that the
// host fills from an XML file and tests fill in code. Every call computes its answer from the
// store's records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Event.EventLog;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Recording;

namespace PELDEBEX.Client.Access.Cache
{
    [XmlRoot("CrmData")]
    public partial class CrmStore
    {
        public static CrmStore Current { get; set; } = new CrmStore();

        public Guid LoginUserId { get; set; }
        public List<UserItem> Users { get; set; } = new List<UserItem>();
        public List<ContactItem> Contacts { get; set; } = new List<ContactItem>();
        public List<CompanyItem> Companies { get; set; } = new List<CompanyItem>();
        public List<TaskListView> Tasks { get; set; } = new List<TaskListView>();
        public List<ProjectShort> Projects { get; set; } = new List<ProjectShort>();
        public List<CalendarLong> Appointments { get; set; } = new List<CalendarLong>();
        public List<EventLog> Events { get; set; } = new List<EventLog>();
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<RecordingLong> Recordings { get; set; } = new List<RecordingLong>();
        public List<ServerCluster.Opportunity.Opportunity> Opportunities { get; set; } = new List<ServerCluster.Opportunity.Opportunity>();
        public List<ServerCluster.Opportunity.OpportunityProperty> OpportunityProperties { get; set; } = new List<ServerCluster.Opportunity.OpportunityProperty>();
        public List<ServerCluster.Opportunity.Currency> Currencies { get; set; } = new List<ServerCluster.Opportunity.Currency>();

        /// <summary>Reads the store from an XML file and makes it the current one.</summary>
        public static CrmStore Load(string path)
        {
            using (var reader = File.OpenText(path))
                return Current = (CrmStore)new XmlSerializer(typeof(CrmStore)).Deserialize(reader);
        }
    }
}

namespace PELDEBEX.Client.Access.Cache.Shared
{
    public static class ContactDB
    {
        public static IList<ContactItem> GetLastModifiedContacts(int number)
        {
            return CrmStore.Current.Contacts.OrderByDescending(c => c.ModifiedOn).Take(number).ToList();
        }
    }

    public static class CompanyDB
    {
        public static IList<CompanyItem> GetLastModifiedCompanies(int number)
        {
            return CrmStore.Current.Companies.OrderByDescending(c => c.ModifiedOn).Take(number).ToList();
        }
    }

    public static class CategoryDB
    {
        public static IList<Category> ReadAll()
        {
            return CrmStore.Current.Categories.ToList();
        }

        public static CategoryLong Read(Guid id)
        {
            return new CategoryLong { Category = CrmStore.Current.Categories.First(c => c.Id == id) };
        }
    }

    public static class UserDB
    {
        public static IList<UserItem> ReadAll()
        {
            return CrmStore.Current.Users.ToList();
        }

        public static UserItem UserFromUserId(Guid id)
        {
            return CrmStore.Current.Users.FirstOrDefault(u => u.Id == id);
        }
    }

    public static class PermissionDB
    {
        /// <summary>Whether the login user may see other users' figures: the administrator flag.</summary>
        public static bool AllowRunAs()
        {
            return Global.Global.IsAdministrator;
        }
    }
}

namespace PELDEBEX.Client.Access.Proxy
{
    public static class ServerProvider
    {
        public static Server Server { get; } = new Server();
    }

    public partial class Server
    {
        public TaskDB TaskDB { get; } = new TaskDB();
        public ProjectDB ProjectDB { get; } = new ProjectDB();
        public CalendarDB CalendarDB { get; } = new CalendarDB();
        public EventLogDB EventLogDB { get; } = new EventLogDB();
        public RecordingDB RecordingDB { get; } = new RecordingDB();
        public OpportunityDB OpportunityDB { get; } = new OpportunityDB();
    }

    public partial class OpportunityDB
    {
    }

    public partial class TaskDB
    {
        public ListResult<TaskListView> LoadAllTopLatest(int number)
        {
            return new ListResult<TaskListView>(CrmStore.Current.Tasks.OrderByDescending(t => t.ModifiedOn).Take(number).ToList());
        }
    }

    public class ProjectDB
    {
        public IList<ProjectShort> LoadRecentProjectsByUserId(Guid userId, int number)
        {
            return CrmStore.Current.Projects.Where(p => p.OwnerId == userId).OrderByDescending(p => p.ModifiedOn).Take(number).ToList();
        }
    }

    public class CalendarDB
    {
        /// <summary>The user's appointments starting between now and now + span, soonest first.</summary>
        public IList<CalendarLong> ReadUpcomingCalendarItemLong(Guid userId, TimeSpan span)
        {
            var now = DateTime.UtcNow;
            return CrmStore.Current.Appointments
                .Where(a => a.Calendar.OwnerId == userId && a.Calendar.StartTime.ToUniversalTime() >= now && a.Calendar.StartTime.ToUniversalTime() <= now + span)
                .OrderBy(a => a.Calendar.StartTime).ToList();
        }
    }

    public class EventLogDB
    {
        /// <summary>The user's newest events of the given types (an empty list is no filter).</summary>
        public IList<EventLog> ReadRecentFiltered(List<int> eventTypes, Guid userId, int number)
        {
            return CrmStore.Current.Events
                .Where(e => e.UserId == userId && (eventTypes.Count == 0 || eventTypes.Contains(e.EventType)))
                .OrderByDescending(e => e.Timestamp).Take(number).ToList();
        }
    }

    public class RecordingDB
    {
        public RecordingLong Read(Guid id)
        {
            return CrmStore.Current.Recordings.First(r => r.Id == id);
        }
    }
}
