/*
 * Base for the installer's page view models. It holds the shared Model and the UI service, and
 * gives subclasses helpers to log, show errors, open owned dialogs and impersonate the service
 * account. Validate runs ValidateViewmodel on a thread pool thread, so property notifications and
 * dialogs are routed back to the UI thread through the service.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using JetBrains.Annotations;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SimpleImpersonation;

namespace ZentaNor.LDService.InstallerUI.ViewModels {
    public abstract class BaseViewModel : PropertyNotifyBase {
        protected BaseViewModel(Model model, IUiInteractionService uiInteractionService) {
            Model = model;
            UiInteractionService = uiInteractionService;
        }

        protected Model Model { get; }
        protected IUiInteractionService UiInteractionService { get; }

        public virtual async Task<bool> Validate() {
            return await Task.Run(() => ValidateViewmodel());
        }

        protected virtual bool ValidateViewmodel() {
            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected override void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
            UiInteractionService.RunOnUiThread(() => base.RaisePropertyChanged(propertyName), false);
        }

        /// <summary>
        /// Returns null for the local system account, so callers must allow for null; otherwise the
        /// caller owns the returned impersonation and ends it by disposing it.
        /// </summary>
        protected Impersonation ImpersonateServiceUser() {
            if (Model.IsLocalSystemServiceLogonUser) {
                return null;
            }

            // Splits at the first backslash only, then reverses so the user name comes first.
            // "CORP\svc" gives user "svc" on domain "CORP", while "svc" alone gives a one-item
            // list and the domain falls back to "." for the local machine.
            var parts = Model.ServiceLogonUser
                .Split(new[] {'\\'}, 2)
                .AsEnumerable()
                .Reverse()
                .ToList();
            var userName = parts.First();

            return Impersonation.LogonUser(parts.Skip(1).FirstOrDefault() ?? ".", userName,
                Model.ServiceLogonUserPassword, LogonType.Interactive);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected void LogVerbose(string message) {
            Model.Engine.Log(LogLevel.Verbose, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected void ShowError(string logFormatter, params object[] args) {
            // A null args array shows the text as is; any other array, even an empty one, goes
            // through string.Format.
            var msg = args != null ? string.Format(logFormatter, args) : logFormatter;
            UiInteractionService.ShowMessageBox(msg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ShowAndLogError(Exception exception, string logFormatter, params string[] args) {
            var msg = args != null ? string.Format(logFormatter, args) : logFormatter;
            Model.Engine.Log(LogLevel.Verbose, $"{msg}:\n{exception}");
            UiInteractionService.ShowMessageBox(msg, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        [CanBeNull]
        protected bool? ShowDialog<T>(object datacontext, T dialog = null) where T : Window, new() {
            // result is read right after the call, so it is only set if the delegate has already
            // run on the UI thread when RunOnUiThread returns; otherwise null comes back.
            bool? result = null;
            UiInteractionService.RunOnUiThread(() => { result = ShowDialog(dialog ?? new T(), datacontext); }, true);
            return result;
        }

        private bool? ShowDialog(Window dialog, object datacontext) {
            dialog.DataContext = datacontext;
            // Setting the owner to the main window handle keeps the modal dialog above the
            // installer's main window.
            WindowInteropHelper helper = new WindowInteropHelper(dialog);
            helper.Owner = UiInteractionService.MainWindowHandle;
            return dialog.ShowDialog();
        }
    }
}
