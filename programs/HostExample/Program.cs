// The hosts' part for the hosted pieces of the suite, one verb a host, and no more: Explorer for the ndSync overlay handlers
// and context menu (job D7), called through the entry points the SharpShell stand-in gives it; Burn for the valsaLia
// installer wizard (job E5), started through the BootstrapperCore stand-in; Office for the add-ins (jobs B1-B10), loaded
// through the VSTO stand-in's entry points with the application of the Office stand-in (and, for Outlook, the VSTO factory).
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Castle.DynamicProxy;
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
                case "outlook":
                    return Office("Outlook", typeof(ZentaNor.Client.OutlookAddIn.ThisAddIn), new Microsoft.Office.Interop.Outlook.ApplicationClass(),
                        CreateOutlookFactory(), "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read", "Microsoft.Outlook.Mail.Compose");
                case "word":
                    return Office("Word", typeof(ZentaNor.Client.WordAddIn.ThisAddIn), new Microsoft.Office.Interop.Word.ApplicationClass(), null, "Microsoft.Word.Document");
                case "excel":
                    return Office("Excel", typeof(ZentaNor.Client.ExcelAddIn.ThisAddIn), new Microsoft.Office.Interop.Excel.ApplicationClass(), null, "Microsoft.Excel.Workbook");
                case "visio":
                    return Office("Visio", typeof(ZentaNor.Client.VisioAddIn.ThisAddIn), new Microsoft.Office.Interop.Visio.ApplicationClass(), null, "Microsoft.Visio.Drawing");
                case "powerpoint":
                    return Office("PowerPoint", typeof(ZentaNor.Client.PowerPointAddIn.ThisAddIn), new Microsoft.Office.Interop.PowerPoint.ApplicationClass(), null, "Microsoft.PowerPoint.Presentation");
                default:
                    Console.Error.WriteLine("HostExample overlay PATH | contextmenu PATH | installer [--SETTING=VALUE ...] | outlook | word | excel | visio | powerpoint");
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
        // it, asks for its ribbon as Office does before the start, runs its start, prints the ribbon XML of each ribbon id and
        // shuts it down.
        private static int Office(string name, Type thisAddInType, object application, object factory, params string[] ribbonIds)
        {
            var addIn = (IEntryPoint)Activator.CreateInstance(thisAddInType, factory, new OfficeServices(application));
            try
            {
                addIn.Initialize();
            }
            catch (Exception e)
            {
                // Outlook's ThisAddIn makes its ribbon (and the container the ribbon builds) while it initializes.
                Console.WriteLine($"{name}: the add-in could not be initialized: {e.GetType().Name}: {e.Message}");
                return 1;
            }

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
                foreach (string ribbonId in ribbonIds)
                {
                    Console.WriteLine(ribbon.GetCustomUI(ribbonId));
                }
            }

            addIn.OnShutdown();
            Console.WriteLine($"{name}: shut down");
            return ribbon != null ? 0 : 1;
        }

        // The VSTO factory that Outlook's loader hands to the add-in: the add-in's task panes come from it. The add-in reaches it
        // through Microsoft.Office.Tools.Factory, an interface the add-in's assembly declares itself (as an embedded interop type,
        // which another assembly cannot name), so the factory is made at run time to implement it.
        private static object CreateOutlookFactory()
        {
            Assembly addInAssembly = typeof(ZentaNor.Client.OutlookAddIn.ThisAddIn).Assembly;
            Type toolsFactory = addInAssembly.GetType("Microsoft.Office.Tools.Factory", true);
            Type taskPaneCollection = addInAssembly.GetType("Microsoft.Office.Tools.CustomTaskPaneCollection", true);
            var generator = new ProxyGenerator();
            var taskPanes = generator.CreateInterfaceProxyWithoutTarget(taskPaneCollection, new EmptyInterceptor(null));
            return generator.CreateInterfaceProxyWithoutTarget(typeof(Microsoft.Office.Tools.Outlook.Factory), new[] { toolsFactory },
                new EmptyInterceptor(taskPanes));
        }

        // Answers CreateCustomTaskPaneCollection with the task panes, an enumeration with none, and everything else with nothing.
        private class EmptyInterceptor : IInterceptor
        {
            private readonly object taskPanes;

            public EmptyInterceptor(object taskPanes) => this.taskPanes = taskPanes;

            public void Intercept(IInvocation invocation)
            {
                if (invocation.Method.Name == "CreateCustomTaskPaneCollection")
                {
                    invocation.ReturnValue = taskPanes;
                }
                else if (invocation.Method.Name == "GetEnumerator")
                {
                    invocation.ReturnValue = ((System.Collections.Generic.IEnumerable<CustomTaskPane>)Array.Empty<CustomTaskPane>()).GetEnumerator();
                }
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void))
                {
                    invocation.ReturnValue = Activator.CreateInstance(invocation.Method.ReturnType);
                }
            }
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
