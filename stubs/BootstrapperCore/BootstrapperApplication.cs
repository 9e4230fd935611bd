// Stand-in for WiX 3 BootstrapperCore (Microsoft.Tools.WindowsInstallerXml.Bootstrapper), the managed side of the Burn
// engine that hosts the valsaLia installer UI. Burn is not here: the engine's variables keep what is set, Log writes to the
// trace, Detect, Plan and Apply raise the matching completion event with success, and Quit keeps the exit code. Burn starts
// the application through OnStartup, which runs its Run on a UI thread of its own, and waits for that to end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Threading;

namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    public enum LogLevel { None, Standard, Verbose, Debug, Error }

    public enum Display { Unknown, Embedded, None, Passive, Full }

    public enum LaunchAction { Unknown, Help, Layout, Uninstall, Install, Modify, Repair }

    /// <summary>What Burn calls on the bootstrapper application it loaded (its start only).</summary>
    public interface IBootstrapperApplication
    {
        void OnStartup();
    }

    public abstract class BootstrapperApplication : IBootstrapperApplication
    {
        protected BootstrapperApplication()
        {
            Engine = new Engine(this);
            // Action is always Install and Display always Full here, whatever the arguments; in
            // WiX, Burn derives both from its own command line.
            Command = new Command(LaunchAction.Install, Display.Full, Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        public Engine Engine { get; }
        public Command Command { get; set; }

        public event EventHandler<DetectCompleteEventArgs> DetectComplete;
        public event EventHandler<PlanCompleteEventArgs> PlanComplete;
        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

        protected abstract void Run();

        void IBootstrapperApplication.OnStartup()
        {
            var uiThread = new Thread(Run) { Name = "UIThread" };
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            uiThread.Join();
        }

        protected virtual void OnDetectComplete(DetectCompleteEventArgs args) => DetectComplete?.Invoke(this, args);
        protected virtual void OnPlanComplete(PlanCompleteEventArgs args) => PlanComplete?.Invoke(this, args);
        protected virtual void OnApplyComplete(ApplyCompleteEventArgs args) => ApplyComplete?.Invoke(this, args);

        internal void RaiseDetectComplete(int status) => OnDetectComplete(new DetectCompleteEventArgs(status));
        internal void RaisePlanComplete(int status) => OnPlanComplete(new PlanCompleteEventArgs(status));
        internal void RaiseApplyComplete(int status) => OnApplyComplete(new ApplyCompleteEventArgs(status));
    }

    public class Command
    {
        private readonly string[] commandLineArgs;

        public Command(LaunchAction action, Display display, string[] commandLineArgs)
        {
            Action = action;
            Display = display;
            this.commandLineArgs = commandLineArgs ?? new string[0];
        }

        public LaunchAction Action { get; }
        public Display Display { get; }

        public string[] GetCommandLineArgs() => commandLineArgs;
    }

    public class Engine
    {
        private readonly BootstrapperApplication application;

        internal Engine(BootstrapperApplication application) => this.application = application;

        public Variables<string> StringVariables { get; } = new Variables<string>();
        public Variables<SecureString> SecureStringVariables { get; } = new Variables<SecureString>();
        public int? ExitCode { get; private set; }

        public void Log(LogLevel level, string message) => Trace.WriteLine($"[{level}] {message}");

        /// <summary>
        /// Raises DetectComplete at once, on the calling thread, with status 0; in Burn the call
        /// returns first and the event later comes from the engine's thread.
        /// </summary>
        public void Detect() => application.RaiseDetectComplete(0);

        /// <summary>
        /// The action is ignored; Burn plans the one given.
        /// </summary>
        public void Plan(LaunchAction action) => application.RaisePlanComplete(0);

        public void Apply(IntPtr hwndParent) => application.RaiseApplyComplete(0);

        /// <summary>
        /// Only keeps the code; in Burn, Quit shuts the engine down with it.
        /// </summary>
        public void Quit(int exitCode) => ExitCode = exitCode;
    }

    public class Variables<T>
    {
        private readonly Dictionary<string, T> values = new Dictionary<string, T>();

        public T this[string name]
        {
            get => values[name];
            set => values[name] = value;
        }

        public bool Contains(string name) => values.ContainsKey(name);
    }

    public class ResultStatusEventArgs : EventArgs
    {
        public ResultStatusEventArgs(int status) => Status = status;

        public int Status { get; }
    }

    public class DetectCompleteEventArgs : ResultStatusEventArgs
    {
        public DetectCompleteEventArgs(int status) : base(status) { }
    }

    public class PlanCompleteEventArgs : ResultStatusEventArgs
    {
        public PlanCompleteEventArgs(int status) : base(status) { }
    }

    public class ApplyCompleteEventArgs : ResultStatusEventArgs
    {
        public ApplyCompleteEventArgs(int status) : base(status) { }
    }
}
