/*
 * Behavior for a Window that commits an in-progress rename by running the active name editor view
 * model's AcceptChangesCommand. This happens when the window is deactivated, hidden or closed, or
 * when a mouse click lands outside the name editor. Setting ActiveNameEditorViewModel to a
 * non-null value installs a low-level mouse hook. Setting it to null, or detaching the behavior,
 * removes the hook. The hook callback inspects each mouse message and then passes it on to the
 * next hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using System.Windows.Interactivity;
using ZentaNor.Client.Common;

namespace ZentaNor.Client.Presentation.Tools
{
    public class WindowWithNameEditorsBehavior : Behavior<Window>
    {
        /// <summary>
        /// The change callback installs or removes the mouse hook, depending on whether the new
        /// view model is null.
        /// </summary>
        public static readonly DependencyProperty ActiveNameEditorViewModelProperty = DependencyProperty.RegisterAttached(
            "ActiveNameEditorViewModel", typeof(EntryNameViewModel), typeof(WindowWithNameEditorsBehavior), 
            new UIPropertyMetadata(null, OnActiveNameEditorViewModelChanged));

        private Window attachedWindow;
        private IntPtr hookID = IntPtr.Zero;
        /// <summary>
        /// The delegate is kept in a field so it is not garbage collected while native code still
        /// holds a pointer to it.
        /// </summary>
        private MouseHookProc mouseHookCallback;

        protected override void OnAttached()
        {
            base.OnAttached();
            attachedWindow = AssociatedObject;
            if (attachedWindow != null)
            {
                attachedWindow.IsVisibleChanged += AttachedWindowIsVisibleChanged;
                attachedWindow.Deactivated += AttachedWindowDeactivated;
                attachedWindow.Closed += AttachedWindowClosed;
            }
        }

        protected override void OnDetaching()
        {
            if (attachedWindow != null)
            {
                attachedWindow.IsVisibleChanged -= AttachedWindowIsVisibleChanged;
                attachedWindow.Deactivated -= AttachedWindowDeactivated;
                attachedWindow.Closed -= AttachedWindowClosed;

                RemoveMouseHook();
            }

            base.OnDetaching();
        }        

        public EntryNameViewModel ActiveNameEditorViewModel
        {
            get { return (EntryNameViewModel) GetValue(ActiveNameEditorViewModelProperty); }
            set { SetValue(ActiveNameEditorViewModelProperty, value); }
        }

        private static void OnActiveNameEditorViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            //execution code can be appear background function and observable. Check type is required
            var target = sender as WindowWithNameEditorsBehavior;
            if (target != null)
            {
                if (e.NewValue != null)
                    target.SetMouseHook();
                else
                    target.RemoveMouseHook();
            }
        }

        private void SetMouseHook()
        {
            // A zero hookID means no hook is installed, so setting the property several times
            // keeps a single hook. Switching from one view model directly to another fires the
            // callback with a non-null value, and nothing changes.
            if (hookID == IntPtr.Zero)
            {
                mouseHookCallback = MouseHookCallback;
                Marshal.GetHINSTANCE(attachedWindow.GetType().Module);
                // WH_MOUSE_LL is installed with no module handle and thread id 0, which makes it a
                // low-level hook for all threads.
                hookID = NativeMethods.SetWindowsHookEx(NativeMethods.WH_MOUSE_LL, mouseHookCallback, IntPtr.Zero, 0);
            }
        }

        private void RemoveMouseHook()
        {
            if (hookID != IntPtr.Zero)
            {
                NativeMethods.UnhookWindowsHookEx(hookID);
                // Resetting the handle to zero lets a later SetMouseHook install a new hook.
                hookID = IntPtr.Zero;
            }
        }

        private void AttachedWindowDeactivated(object sender, EventArgs e)
        {
            // Unlike the other paths, deactivation runs the command whenever a view model is set,
            // without checking IsInEditMode.
            if (ActiveNameEditorViewModel != null)
                ActiveNameEditorViewModel.AcceptChangesCommand?.Execute(null);
        }

        private void AttachedWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                EcecuteAcceptChangesCommand();
        }

        private void AttachedWindowClosed(object sender, EventArgs e)
        {
            EcecuteAcceptChangesCommand();
        }

        private int MouseHookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Only messages whose wParam is one of the click codes count. A click while the
            // pointer is over the name editor is ignored, so clicking inside the editor does not
            // commit the rename.
            if (NativeMethods.MouseClickMessageCodes.Contains(wParam) && !ActiveNameEditorViewModel.NameEditorIsMouseOver)
                EcecuteAcceptChangesCommand();

            // Every message is passed on to the next hook, whether or not the rename was
            // committed.
            return NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
        }

        private void EcecuteAcceptChangesCommand()
        {
            // The command runs only while the editor is in edit mode, so repeated triggers after
            // the rename is accepted do nothing.
            if (ActiveNameEditorViewModel != null && ActiveNameEditorViewModel.IsInEditMode)
                ActiveNameEditorViewModel.AcceptChangesCommand.Execute(null);
        }
    }
}
