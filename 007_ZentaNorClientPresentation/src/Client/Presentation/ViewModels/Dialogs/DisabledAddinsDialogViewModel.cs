/*
 * Keeps the dialog's list of disabled add-ins, at most one entry per OfficeApplicationType, and
 * updates it from AddinStateMessage values. A message for an unknown application creates an entry
 * only when its state is None. Messages for a known entry add or remove disabling reasons, and a
 * Disabled message that leaves no reasons removes the entry. Closing the window only hides it, and
 * at that moment the entries the user has started enabling are dropped.
 */
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DisabledAddinsDialogViewModel : DialogReactiveObject
    {
        private readonly IInjectionContainer container;
        private Visibility windowVisibility;

        public DisabledAddinsDialogViewModel(IInjectionContainer container)
        {
            this.container = container;
            // ImmediateScheduler delivers the closing notification synchronously, so Cancel is set
            // while the window's closing event is still running.
            this.DialogClosingCommand = ReactiveCommand.Create(null, ImmediateScheduler.Instance).OnExecuteCompleted(OnViewClosing);
            this.DisabledAddins = new ReactiveList<DisabledAddinViewModel>();
        }

        private void OnViewClosing(object args)
        {
            // The matches are copied with ToList before removal, because RemoveAll changes the
            // list that the Where query enumerates.
            DisabledAddins.RemoveAll(DisabledAddins.Where(item => item.AddinEnableInitialized).ToList());
            ((CancelEventArgs)args).Cancel = true;
            // The close is cancelled and the window is hidden instead, so the same view and list
            // are reused the next time.
            WindowVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns true only when a new entry was added. Removing reasons or removing an entry both
        /// return false.
        /// </summary>
        public bool ProcessAddinStateMessage(AddinStateMessage addinStateMessage)
        {
            var addin = DisabledAddins.FirstOrDefault(item => item.OfficeApplicationType == addinStateMessage.OfficeApplicationType);
            var isListChanged = false;
            if (addin != null)
            {
                // An entry whose enabling has started is frozen. Further messages for it change
                // nothing until it is removed on close.
                if (addin.AddinEnableInitialized)
                {
                    return isListChanged;
                }

                if (addinStateMessage.AddinState == Common.Contracts.Enums.AddinState.Enabled)
                {
                    // An Enabled message only removes its reason. The entry stays in the list even
                    // if no reasons remain.
                    addin.DisablingTypesForAddin.Remove(addinStateMessage.AddinDisablingType);
                }
                else if (addinStateMessage.AddinState == Common.Contracts.Enums.AddinState.Disabled)
                {
                    if (addinStateMessage.AddinDisablingType == Common.Contracts.Enums.AddinDisabledType.DisabledByPolicy)
                    {
                        // A policy-driven Disabled message clears every reason, so the check below
                        // always removes the entry.
                        addin.DisablingTypesForAddin.Clear();
                    }
                    else
                    {
                        addin.DisablingTypesForAddin.Remove(addinStateMessage.AddinDisablingType);
                    }
                    // Example: reasons {A, B} and a Disabled message for A leaves {B}, so the
                    // entry stays. A second message for B empties the list and removes the entry.
                    if (addin.DisablingTypesForAddin.Any() == false)
                    {
                        DisabledAddins.Remove(addin);
                    }
                }
                else if (addin.DisablingTypesForAddin.Any(item => item == addinStateMessage.AddinDisablingType) == false)
                {
                    // For any other state, including None, the reason is added only if it is not
                    // already listed.
                    addin.DisablingTypesForAddin.Add(addinStateMessage.AddinDisablingType);
                }
            }
            else
            {
                if (addinStateMessage.AddinState == Common.Contracts.Enums.AddinState.None)
                {
                    // The entry is resolved from the container so it receives its event stream
                    // dependency, and it is initialised from this message before it joins the
                    // list.
                    addin = container.Resolve<DisabledAddinViewModel>();
                    addin.ProcessAddinStateMessage(addinStateMessage);
                    DisabledAddins.Add(addin);
                    isListChanged = true;
                }
            }
            return isListChanged;
        }

        public ReactiveList<DisabledAddinViewModel> DisabledAddins { get; set; }

        public Visibility WindowVisibility
        {
            get
            {
                return windowVisibility;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref windowVisibility, value);
            }
        }

        public IReactiveCommand<object> DialogClosingCommand { get; set; }
    }
}
