// Stand-in for the CRM client framework (the host program that loads the gadgets): the base
// control, the module attribute, the gadget interface, the module registry and the event-args
// classes. A module's PerformAction or ShowUI only writes one line to standard output.
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.Client.Framework
{
    public class BaseUserControl : XtraUserControl
    {
        /// <summary>The [Module] GadgetTitle, looked up as a string key.</summary>
        public virtual string Title
        {
            get
            {
                var module = (ModuleAttribute)GetType().GetCustomAttributes(typeof(ModuleAttribute), true).FirstOrDefault();
                return module == null ? string.Empty : LanguageService.GetString(module.GadgetTitle);
            }
        }

        protected virtual void DisposeModule()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) DisposeModule();
            base.Dispose(disposing);
        }
    }

    public interface IModule
    {
        void PerformAction(string action, object sender, EventArgs args);
        void PerformAction<T, TKey>(TKey key, object sender, Generic.NewEventArgs<T> args);
        void ShowUI(bool modal, Form owner, bool activate = true);
    }

    /// <summary>A module of the host: it names what it is asked to do on standard output.</summary>
    public class Module : IModule
    {
        public Module(string name) { Name = name; }

        public string Name { get; }

        public void PerformAction(string action, object sender, EventArgs args)
        {
            Console.WriteLine("PerformAction {0} {1} {2}", Name, action, args);
        }

        public void PerformAction<T, TKey>(TKey key, object sender, Generic.NewEventArgs<T> args)
        {
            PerformAction(key.ToString(), sender, (EventArgs)args);
        }

        public void ShowUI(bool modal, Form owner, bool activate = true)
        {
            Console.WriteLine("ShowUI {0}", Name);
        }
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name) { PrimaryModule = new Module(name); }

        public IModule PrimaryModule { get; }

        public IModule CreateModule(bool primary) { return PrimaryModule; }
    }

    public class ModuleInfoCollection
    {
        private static readonly ModuleInfoCollection s_instance = new ModuleInfoCollection();
        private readonly System.Collections.Generic.Dictionary<string, ModuleInfo> m_modules = new System.Collections.Generic.Dictionary<string, ModuleInfo>();

        public static ModuleInfoCollection InstanceOf() { return s_instance; }

        public ModuleInfo this[string name]
        {
            get
            {
                lock (m_modules)
                {
                    if (!m_modules.TryGetValue(name, out var info)) m_modules[name] = info = new ModuleInfo(name);
                    return info;
                }
            }
        }
    }

    public static class Actions
    {
        public static void PerformAction(string moduleName, string action, object sender, EventArgs args)
        {
            ModuleInfoCollection.InstanceOf()[moduleName].PrimaryModule.PerformAction(action, sender, args);
        }
    }

    public static class IDGenerator
    {
        public const string ProjectModuleMetadataID = "Project.Entity.Modules.ProjectDetailEntityPanel";
        public const string CallModuleID = "Phone.Entity.Modules.CallDetailEntityPanel";
        public const string OpportunityModuleID = "Opportunity.Entity.Modules.OpportunityDetailEntityPanel";
    }

    public static class ModCalendar
    {
        public const string cstrActionOpen = "Calendar.Action.Open";
        public const string cstrObjAppointment = "Appointment";
    }

    public static class ModCategory
    {
        public const string cstrActionLoadForm = "Category.Action.LoadForm";
    }

    /// <summary>Turns the "1 Day", "2 weeks", "48:00" values of the gadgets' selectors into spans.</summary>
    public static class ReminderUtils
    {
        public static TimeSpan StringToTimeSpan(string value)
        {
            var text = value.Trim().ToLowerInvariant();
            if (text.Contains(":"))
            {
                var parts = text.Split(':');
                return new TimeSpan(int.Parse(parts[0]), int.Parse(parts[1]), 0);
            }
            var words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var count = int.Parse(words[0]);
            switch (words[1].TrimEnd('s'))
            {
                case "day": return TimeSpan.FromDays(count);
                case "week": return TimeSpan.FromDays(7 * count);
                case "month": return TimeSpan.FromDays(30 * count);
                default: throw new FormatException("Unknown span: " + value);
            }
        }
    }

    public static class XmlDataClass
    {
        public static string ToXml(this object obj)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
            using (var writer = new System.IO.StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T FromXml<T>(this string xml)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (var reader = new System.IO.StringReader(xml))
                return (T)serializer.Deserialize(reader);
        }
    }
}

namespace PELDEBEX.Client.Framework.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ModuleAttribute : Attribute
    {
        public ModuleAttribute(string name) { Name = name; }

        public string Name { get; }
        public bool AllowMultipleInstances { get; set; }
        public bool IsGadgetControl { get; set; }
        public string GadgetImage { get; set; }
        public string GadgetTitle { get; set; }
        public string GadgetDescription { get; set; }
        public ItemType ItemType { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Dashboard.Types
{
    public delegate void HeightChangedEventHandler(object sender, int height);

    public delegate void ConfigChangedEventHandler(object sender, string config);

    public interface IGadgetControl
    {
        void LoadConfig(string config);
        void OpenConfig();
        event HeightChangedEventHandler HeightChanged;
        event ConfigChangedEventHandler ConfigChanged;
        void Deleted();
        bool IsEditMode { set; }
    }
}

namespace PELDEBEX.Client.Framework.Default.EventArgs
{
    public class IdEventArgs : System.EventArgs
    {
        public IdEventArgs(Guid id) { Id = id; }
        public Guid Id { get; }
        public override string ToString() { return Id.ToString(); }
    }
}

namespace PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs
{
    public class LoadFormArgs : System.EventArgs
    {
        public LoadFormArgs(ServerCluster.Object.Entity key) { Key = key; }
        public ServerCluster.Object.Entity Key { get; }
        public override string ToString() { return Key.Id.ToString(); }
    }
}

namespace PELDEBEX.Client.Framework.Calendar.Main.EventArgs
{
    public class OpenItemEventArgs : System.EventArgs
    {
        public OpenItemEventArgs(ServerCluster.Calendar.Appointment item, string tempLoc)
        {
            Item = item;
            TempLoc = tempLoc;
        }

        public ServerCluster.Calendar.Appointment Item { get; }
        public string TempLoc { get; }
        public override string ToString() { return Item.Id.ToString(); }
    }
}

namespace PELDEBEX.Client.Framework.Recording.Viewer.EventArgs
{
    public class LoadRecordingEventArgs : System.EventArgs
    {
        public LoadRecordingEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
        public override string ToString() { return FileName; }
    }
}

namespace PELDEBEX.Client.Framework.Generic
{
    public enum StandardKeys { New, Edit }

    public class NewEventArgs<T> : System.EventArgs
    {
        public NewEventArgs(T item, Guid userId, bool isEdit)
        {
            Item = item;
            UserId = userId;
            IsEdit = isEdit;
        }

        public T Item { get; }
        public Guid UserId { get; }
        public bool IsEdit { get; }
        public override string ToString() { return typeof(T).GetProperty("Id")?.GetValue(Item)?.ToString(); }
    }
}

namespace PELDEBEX.Client.Consts.EntityDetail
{
    public static class FormCommandNames
    {
        public const string LoadForm = "EntityDetail.LoadForm";
    }
}

namespace PELDEBEX.Client.Config
{
    /// <summary>Plural item names, looked up as strings.</summary>
    public static class ItemName
    {
        public static string TaskPlural => LanguageService.GetString("Common.Item.TaskPlural");
        public static string OpportunityPlural => LanguageService.GetString("Common.Item.OpportunityPlural");
    }

    /// <summary>Plural entity names, looked up as strings.</summary>
    public static class EntityName
    {
        public static string ContactPlural => LanguageService.GetString("Common.Entity.ContactPlural");
        public static string CompanyPlural => LanguageService.GetString("Common.Entity.CompanyPlural");
    }
}

namespace PELDEBEX.Client.Global
{
    /// <summary>The client's session state, set by the host.</summary>
    public static class Global
    {
        public const string EditTaskModuleName = "Task.Editor.Modules.TaskEditor";
        public const string IdParameter = "Task.Editor.SupportedKeys.Id";

        public static Form FrmMain { get; set; }
        public static Guid LoginUserId { get; set; }
        public static string LoginUserName { get; set; }
        public static bool IsAdministrator { get; set; }
        public static bool IsClientConnected { get; set; } = true;
    }
}
