/*
 * Holds the state of one entry in the disabled add-ins list: which Office application it is, the
 * reasons it is disabled, and whether the user may enable it. ProcessAddinStateMessage fills the
 * entry from an incoming message and sets the tooltip and the enable permission. The ActivateAddin
 * command marks the entry as being enabled and pushes an Enable AddinStateMessage onto the event
 * stream.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DisabledAddinViewModel : ReactiveObject
    {
        private readonly IEventStream eventStream;

        private bool addinEnableInitialized;
        private string enableTooltip;
        private bool allowEnableAddin;

        public DisabledAddinViewModel(IEventStream eventStream)
        {
            this.eventStream = eventStream;
            this.DisablingTypesForAddin = new List<AddinDisabledType>();
            // EnableAddin is wired to the command through OnExecuteCompleted, so activating the
            // add-in needs no handler in the view.
            this.ActivateAddin = ReactiveCommand.Create().OnExecuteCompleted(_ => EnableAddin());
            // Until a message arrives, the entry allows enabling and shows the standard tooltip.
            AllowEnableAddin = true;
            EnableTooltip = Resources.EnableTooltipMessage;
        }

        private void EnableAddin()
        {
            // The flag is set before the message is pushed. The dialog view model reads it to
            // ignore later messages for this entry and to drop the entry when the window closes.
            AddinEnableInitialized = true;
            var outlookImplementationActivationEvent = new AddinStateMessage()
            {
                Action = AddinStateAction.Enable,
                OfficeApplicationType = this.OfficeApplicationType
            };
            eventStream.Push(outlookImplementationActivationEvent);
        }

        public OfficeApplicationType OfficeApplicationType { get; set; }

        public bool AddinEnableInitialized
        {
            get { return addinEnableInitialized; }
            set { this.RaiseAndSetIfChanged(ref addinEnableInitialized, value); }
        }

        public List<AddinDisabledType>       DisablingTypesForAddin { get; set; }
        public string                        AddinName { get; set; }
        public ReactiveCommand<object>       ActivateAddin { get; set; }

        public string EnableTooltip
        {
            get { return enableTooltip; }
            set { this.RaiseAndSetIfChanged(ref enableTooltip, value); }
        }

        public bool AllowEnableAddin
        {
            get { return allowEnableAddin; }
            set { this.RaiseAndSetIfChanged(ref allowEnableAddin, value); }
        }

        public void ProcessAddinStateMessage(AddinStateMessage addinStateMessage)
        {
            this.OfficeApplicationType = addinStateMessage.OfficeApplicationType;
            this.AddinName = OfficeApplicationType.ToString();
            // The reason is appended without a duplicate check. The dialog view model does its own
            // checks before it adds further reasons.
            DisablingTypesForAddin.Add(addinStateMessage.AddinDisablingType);
            // Only DisabledByPolicy blocks enabling, and only this message's reason is tested, not
            // the accumulated list. Any other reason re-enables the button and restores the
            // standard tooltip.
            if (IsPolicyDisabled(addinStateMessage))
            {
                AllowEnableAddin = false;
                EnableTooltip = Resources.WarningPolicyTooltip;
            }
            else
            {
                EnableTooltip = Resources.EnableTooltipMessage;
                AllowEnableAddin = true;
            }
        }

        private bool IsPolicyDisabled(AddinStateMessage message)
        {
            return message.AddinDisablingType == AddinDisabledType.DisabledByPolicy;
        }
    }
}
