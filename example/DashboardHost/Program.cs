// The start: a small dashboard host that does the dashboard's part for the gadgets and no more.
// Usage: mono DashboardHost.exe DATAFILE [GADGET-CLASS ...]
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Dashboard.Gadget;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;

namespace DashboardHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // With no arguments the usage goes to standard error and the exit code is 2.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: DashboardHost.exe DATAFILE [GADGET-CLASS ...]");
                return 2;
            }

            // Loaded from the data file's directory before any gadget exists, as the gadgets take
            // their texts from LanguageService.
            LanguageService.Load(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "strings.txt"));
            var store = CrmStore.Load(args[0]);
            // First throws when no user has the store's login id.
            var user = store.Users.First(u => u.Id == store.LoginUserId);
            // Set before any gadget is constructed, so the globals already hold the login user
            // when gadget code runs.
            PELDEBEX.Client.Global.Global.LoginUserId = user.Id;
            PELDEBEX.Client.Global.Global.LoginUserName = user.Name;
            PELDEBEX.Client.Global.Global.IsAdministrator = user.IsAdministrator;
            log4net.Config.BasicConfigurator.Configure();

            var gadgetTypes = typeof(ctrlBrowserGadget).Assembly.GetTypes();
            // Named classes are matched by simple name in argument order, and an unknown name
            // throws; without names, every concrete closed type whose own ModuleAttribute marks a
            // gadget control is taken, sorted by full name.
            var chosen = args.Length > 1
                ? args.Skip(1).Select(name => gadgetTypes.FirstOrDefault(t => t.Name == name) ?? throw new ArgumentException("No gadget class " + name)).ToArray()
                : gadgetTypes.Where(t => !t.IsAbstract && !t.ContainsGenericParameters
                    && t.GetCustomAttributes(typeof(ModuleAttribute), false).Cast<ModuleAttribute>().Any(m => m.IsGadgetControl)).OrderBy(t => t.FullName).ToArray();

            Application.EnableVisualStyles();
            var form = new Form { Text = "Dashboard", Size = new Size(1300, 1000) };
            PELDEBEX.Client.Global.Global.FrmMain = form;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            form.Controls.Add(panel);

            foreach (var type in chosen)
                panel.Controls.Add(Frame(type));

            Application.Run(form);
            return 0;
        }

        /// <summary>Creates the gadget, hands it its saved configuration and frames it with its title.</summary>
        private static Control Frame(Type type)
        {
            // The constructor runs here; the chart gadgets' constructors call InitSelector, so
            // their selectors are filled before any config arrives.
            var gadget = (BaseUserControl)Activator.CreateInstance(type);
            var configFile = type.Name + ".config";
            // This runs before the gadget joins the form and so before its Load event, where the
            // saved selections are restored.
            if (File.Exists(configFile))
                ((IGadgetControl)gadget).LoadConfig(File.ReadAllText(configFile));

            // The extras frame a gadget placed at (6, 18): a 406 by 454 gadget gets a 418 by 478
            // box.
            var frame = new GroupBox { Text = gadget.Title, Width = gadget.Width + 12, Height = gadget.Height + 24 };
            gadget.Location = new Point(6, 18);
            frame.Controls.Add(gadget);

            ((IGadgetControl)gadget).ConfigChanged += (sender, config) =>
            {
                File.WriteAllText(configFile, config);
                Console.WriteLine("ConfigChanged {0}: {1}", type.Name, config);
            };
            ((IGadgetControl)gadget).HeightChanged += (sender, height) =>
            {
                gadget.Height = height;
                // The frame keeps its 24 pixel extra, so a height of 300 gives a frame of 324.
                frame.Height = height + 24;
                Console.WriteLine("HeightChanged {0}: {1}", type.Name, height);
            };
            return frame;
        }
    }
}
