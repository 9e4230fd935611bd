// The designer part of the add-in's ThisAddIn and its Globals, as Visual Studio generates them for a VSTO add-in: the loader
// hands in the factory and the host's services, Initialize takes the Office application from them, and FinishInitialization
// raises Startup.
namespace ZentaNor.Client.VisioAddIn
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Microsoft.Office.Interop.Visio.Application Application;

        public ThisAddIn(Microsoft.Office.Tools.Factory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            Application = GetHostItem<Microsoft.Office.Interop.Visio.Application>(typeof(Microsoft.Office.Interop.Visio.Application), "Application");
            Globals.ThisAddIn = this;
        }

        protected override void FinishInitialization()
            => OnStartup();
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
