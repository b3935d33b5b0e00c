// Stand-ins for the CRM server's record types (the server is not here): plain classes that the
// in-memory store (CrmStore) holds and that XmlSerializer reads from the host's data file.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PELDEBEX.ServerCluster.Object
{
    public enum ItemType { None, Task, Opportunity }

    public enum EntityType { None, Contact, Company, Project }

    public class Entity
    {
        public Entity(EntityType type, Guid id)
        {
            Type = type;
            Id = id;
        }

        public EntityType Type { get; }
        public Guid Id { get; }
    }

    public class ContactItem
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

    public class CompanyItem
    {
        public Guid CompanyId { get; set; }
        public string CompanyName { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Module
{
    public class DateRange
    {
        public DateRange(DateTime start, DateTime end, string label)
        {
            Start = start;
            End = end;
            Label = label;
        }

        public DateTime Start { get; }
        /// <summary>Exclusive.</summary>
        public DateTime End { get; }
        public string Label { get; }
    }

    public class ListResult<T>
    {
        public ListResult(IList<T> data) { Data = data; }
        public IList<T> Data { get; }
    }

    public class TaskListView
    {
        public Guid Id { get; set; }
        public string Subject { get; set; }
        public DateTime EndDate { get; set; }
        public string Status { get; set; }
        public Guid OwnerId { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

    public class Phone
    {
        public Guid Id { get; set; }
        public string CallerName { get; set; }
        public string CallerNumber { get; set; }
        public string CalleeName { get; set; }
        public string CalleeNumber { get; set; }
        public DateTime StartTime { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Entity
{
    public class ProjectShort
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid OwnerId { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Client
{
    public class Category
    {
        public Guid Id { get; set; }
        public string Path { get; set; }
        public DateTime ModifiedOn { get; set; }
        [XmlIgnore]
        public Guid CategoryId => Id;
    }

    public class CategoryLong
    {
        public Category Category { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Calendar
{
    public class Appointment
    {
        public Guid Id { get; set; }
        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
        public Guid OwnerId { get; set; }
    }

    public class CalendarLong
    {
        public Appointment Calendar { get; set; }
        public string TempLoc { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Event.EventLog
{
    public class EventLog
    {
        public Guid Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string MessageKey { get; set; }
        /// <summary>Parameters separated by ";;".</summary>
        public string ParamData { get; set; }
        public int EventType { get; set; }
        public Guid UserId { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Recording
{
    public class RecordingUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
    }

    public class RecordingLong : RecordingUser
    {
        public string TempLoc { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Business
{
    public interface IEntityItem
    {
        Guid Id { get; }
    }

    public class UserItem : IEntityItem
    {
        public UserItem() { }
        public UserItem(Guid id) { Id = id; }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsAdministrator { get; set; }
        public override string ToString() { return Name; }
    }
}

namespace PELDEBEX.ServerCluster.Opportunity
{
    public enum OpportunityPropertyType { Status, Type }

    /// <summary>An opportunity status or type; a status may mark the opportunity won or lost.</summary>
    public class OpportunityProperty
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public OpportunityPropertyType PropertyType { get; set; }
        public bool IsCompletedWon { get; set; }
        public bool IsCompletedLost { get; set; }
    }

    public class Opportunity
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid OwnerId { get; set; }
        public decimal Amount { get; set; }
        public DateTime ExpiryDate { get; set; }
        public Guid TypeId { get; set; }
        public Guid StatusId { get; set; }
    }

    public class Currency
    {
        public string Code { get; set; }
        public bool IsDefault { get; set; }
    }
}
