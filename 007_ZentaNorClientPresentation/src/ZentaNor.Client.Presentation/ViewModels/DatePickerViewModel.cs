/*
 * Validates a nullable date against an optional lower and upper bound and exposes the outcome as
 * HasError and ErrorMessage for binding. The constructor watches Date, DateTimeStart and
 * DateTimeEnd, and every emission reruns Validate, so changing any one of them re-checks all
 * three. Because ReactiveUI's WhenAnyValue also emits the current value on subscription, Validate
 * runs right away during construction.
 */
using System;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// View model for DatePickrt user control
    /// </summary>
    public class DatePickerViewModel : ViewModelReactiveObject
    {
        private bool hasError;
        private string errorMessage;
        private DateTime? date;
        private DateTime? dateTimeEnd;
        private DateTime? dateTimeStart;

        /// <summary>
        /// Create Instance of the <see cref="DatePickerViewModel"/>
        /// </summary>
        /// <param name="exceptionLogger">logs exceptions</param>
        public DatePickerViewModel(IExceptionLogger exceptionLogger)
        {
            // The three subscriptions are tied to this view model through DisposeWith(this), and
            // the logger is handed to SubscribeUISafe.
            this.WhenAnyValue(viewModel => viewModel.Date).SubscribeUISafe((_) => { Validate(); }, exceptionLogger).DisposeWith(this);
            this.WhenAnyValue(viewModel => viewModel.DateTimeEnd).SubscribeUISafe((_) => { Validate(); }, exceptionLogger).DisposeWith(this);
            this.WhenAnyValue(viewModel => viewModel.DateTimeStart).SubscribeUISafe((_) => { Validate(); }, exceptionLogger).DisposeWith(this);
        }

        private void Validate()
        {
            // A null Date always passes, whatever the bounds are.
            if (Date != null)
            {
                // The start bound is checked before the end bound, so when Start is later than
                // End, a Date below Start gets the past-date message.
                if (DateTimeStart != null && Date < DateTimeStart)
                {
                    HasError = true;
                    ErrorMessage = Resources.ExpirationDateCannotBeInThePast;
                    return;
                }

                if (DateTimeEnd != null && Date > DateTimeEnd)
                {
                    HasError = true;
                    // In a custom format string, "/" is the culture's date separator, so the shown
                    // bound can differ from slashes outside invariant-like cultures.
                    ErrorMessage = string.Format(Resources.ExpirationDateExceedMaxDateFormat,
                        DateTimeEnd.Value.ToString("MM/dd/yyyy"));
                    return;
                }
            }

            // ErrorMessage keeps its last text here; only HasError is reset, so views should rely
            // on HasError.
            HasError = false;
        }

        /// <summary>
        /// Is true if we have validation error
        /// </summary>
        public bool HasError
        {
            get => hasError;
            // RaiseAndSetIfChanged notifies only when the value actually differs.
            set => this.RaiseAndSetIfChanged(ref hasError, value);
        }

        /// <summary>
        /// Error message to display
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            set => this.RaiseAndSetIfChanged(ref errorMessage, value);
        }

        /// <summary>
        /// Backing storage for <see cref="Date"/>
        /// </summary>
        public DateTime? Date
        {
            get { return date; }
            // Setting Date triggers Validate through the constructor's subscription.
            set { this.RaiseAndSetIfChanged(ref date, value); }
        }

        /// <summary>
        /// Backing storage for <see cref="DateTimeEnd"/>
        /// </summary>
        public DateTime? DateTimeEnd
        {
            get { return dateTimeEnd; }
            set { this.RaiseAndSetIfChanged(ref dateTimeEnd, value); }
        }

        /// <summary>
        /// Backing storage for <see cref="DateTimeStart"/>
        /// </summary>
        public DateTime? DateTimeStart
        {
            get { return dateTimeStart; }
            set { this.RaiseAndSetIfChanged(ref dateTimeStart, value); }
        }
    }
}
