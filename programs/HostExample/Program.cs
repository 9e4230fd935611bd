// The hosts' part for the hosted pieces of the suite, one verb a host, and no more: Explorer for the ndSync overlay handlers
// and context menu (job D7), called through the entry points the SharpShell stand-in gives it; Burn for the valsaLia
// installer wizard (job E5), started through the BootstrapperCore stand-in; Office for the add-ins (jobs B1-B10), loaded
// through the VSTO stand-in's entry points with the application of the Office stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SharpShell.Interop;
using ZentaNor.ContainerContextMenuHandler;
using ZentaNor.LDService.InstallerUI;
using ZentaNor.SynchronizedIconOverlayHandler;

namespace ZentaNor.HostExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : null)
            {
                case "overlay" when args.Length == 2:
                    Overlay(Path.GetFullPath(args[1]));
                    return 0;
                case "contextmenu" when args.Length == 2:
                    ContextMenu(Path.GetFullPath(args[1]));
                    return 0;
                case "installer":
                    return Installer();
                case "word":
                    return Office("Word", typeof(ZentaNor.Client.WordAddIn.ThisAddIn), new Microsoft.Office.Interop.Word.ApplicationClass(), "Microsoft.Word.Document");
                case "excel":
                    return Office("Excel", typeof(ZentaNor.Client.ExcelAddIn.ThisAddIn), new Microsoft.Office.Interop.Excel.ApplicationClass(), "Microsoft.Excel.Workbook");
                case "visio":
                    return Office("Visio", typeof(ZentaNor.Client.VisioAddIn.ThisAddIn), new Microsoft.Office.Interop.Visio.ApplicationClass(), "Microsoft.Visio.Drawing");
                case "powerpoint":
                    return Office("PowerPoint", typeof(ZentaNor.Client.PowerPointAddIn.ThisAddIn), new Microsoft.Office.Interop.PowerPoint.ApplicationClass(), "Microsoft.PowerPoint.Presentation");
                default:
                    Console.Error.WriteLine("HostExample overlay PATH | contextmenu PATH | installer [--SETTING=VALUE ...] | word | excel | visio | powerpoint");
                    return 1;
            }
        }

        // Explorer: loads each overlay handler's icon and priority, then asks each whether its overlay goes on the item.
        private static void Overlay(string path)
        {
            IShellIconOverlayIdentifier[] handlers =
            {
                new NdSynchronizedIconOverlayHandler(),
                new NotSynchronizedIconOverlayHandler.NotSynchronizedIconOverlayHandler(),
                new NdSynchronizedContainerLimitIconOverlayHandler.NdSynchronizedContainerLimitIconOverlayHandler()
            };
            foreach (var handler in handlers)
            {
                handler.GetOverlayInfo(out var iconFile, out _, out _);
                handler.GetPriority(out var priority);
                var shown = handler.IsMemberOf(path, (FILE_ATTRIBUTE)File.GetAttributes(path)) == 0;
                Console.WriteLine($"{handler.GetType().Name}: {(shown ? "shows" : "does not show")} its overlay, priority {priority}, icon {iconFile}");
            }
        }

        // Explorer: hands the context menu handler the selected item, then asks it to add its items to the menu it shows.
        private static void ContextMenu(string path)
        {
            var handler = new ContainerContextMenu();
            ((IShellExtInit)handler).Initialize(IntPtr.Zero, new DataObject(DataFormats.FileDrop, new[] { path }));
            using (var menu = new ContextMenuStrip())
            {
                var added = ((IContextMenu)handler).QueryContextMenu(menu, 0);
                Console.WriteLine($"{nameof(ContainerContextMenu)}: {added} menu items");
                PrintItems(menu.Items, "  ");
            }
        }

        private static void PrintItems(ToolStripItemCollection items, string indent)
        {
            foreach (ToolStripItem item in items)
            {
                Console.WriteLine(indent + (item is ToolStripSeparator ? "----" : item.Text + (item.Enabled ? "" : " (disabled)")));
                if (item is ToolStripMenuItem menuItem)
                {
                    PrintItems(menuItem.DropDownItems, indent + "  ");
                }
            }
        }

        // Burn: creates the bootstrapper application from its type (its engine with it; the engine's log goes to the console
        // here), starts it and waits for it to quit.
        private static int Installer()
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            BootstrapperApplication application;
            try
            {
                application = (BootstrapperApplication)Activator.CreateInstance(typeof(ServiceBootstrapperApplication));
            }
            catch (Exception e)
            {
                Console.WriteLine($"Burn: failed to create the bootstrapper application: {e.Message}");
                return 1;
            }
            ((IBootstrapperApplication)application).OnStartup();
            Console.WriteLine($"Burn: the installer quit with {application.Engine.ExitCode}");
            return application.Engine.ExitCode ?? 1;
        }

        // Office (VSTO): creates the add-in's ThisAddIn with the factory and the host's services (the application), initializes
        // it, asks for its ribbon as Office does before the start, runs its start, prints the ribbon XML and shuts it down.
        private static int Office(string name, Type thisAddInType, object application, string ribbonId)
        {
            var addIn = (IEntryPoint)Activator.CreateInstance(thisAddInType, null, new OfficeServices(application));
            addIn.Initialize();
            Console.WriteLine($"{name}: {thisAddInType.FullName} initialized");
            IRibbonExtensibility ribbon = null;
            try
            {
                ribbon = (IRibbonExtensibility)addIn.RequestService(typeof(IRibbonExtensibility).GUID);
            }
            catch (Exception e)
            {
                Console.WriteLine($"{name}: the add-in's ribbon could not be made: {e.GetType().Name}: {e.Message}");
            }

            addIn.FinishInitialization();
            Console.WriteLine($"{name}: started");
            if (ribbon != null)
            {
                Console.WriteLine(ribbon.GetCustomUI(ribbonId));
            }

            addIn.OnShutdown();
            Console.WriteLine($"{name}: shut down");
            return ribbon != null ? 0 : 1;
        }

        private class OfficeServices : IServiceProvider, IHostItemProvider
        {
            private readonly object application;

            public OfficeServices(object application) => this.application = application;

            public object GetService(Type serviceType) => serviceType == typeof(IHostItemProvider) ? this : null;

            public object GetHostObject(Type primaryType, string primaryCookie) => application;
        }
    }
}
