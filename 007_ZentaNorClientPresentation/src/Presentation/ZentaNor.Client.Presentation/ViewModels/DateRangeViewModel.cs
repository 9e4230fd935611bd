/*
 * Keeps a date range in two synchronized forms for a WPF view: two editable date strings, and a
 * single Value string of the form "from-to" where each end is an OLE Automation day number and 0
 * marks a missing end. Editing either date clamps it to the allowed window, copies it into the
 * other end when that one is blank, and rebuilds Value. Setting Value from outside splits it back
 * into the two date strings. The cycle settles because RaiseAndSetIfChanged notifies only when a
 * value really changes. ValidaDateRange must be called to fill the results that IsValid and the
 * IDataErrorInfo indexer report.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using ZentaNor.Client.Common.Extensions;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DateRangeViewModel : ViewModelReactiveObject, IDataErrorInfo
    {
        /// <summary>
        /// Marker used in Value for an absent end; SetFromToDate turns it back into an empty date
        /// string.
        /// </summary>
        private const string DATE_NULL_VALUE = "0";
        private const char RANGE_SPLITTER = '-';
        private const string DATE_RANGE_FORMAT = "{0}-{1}";
        private const string VALUE_PROPERTY = "Value";
        public DateRangeViewModel(IExceptionLogger exceptionLogger)
        {
            // A non-blank start date is clamped first, and writing a corrected value back
            // re-enters this handler once with the now stable value. Example: entering 01/02/2020
            // while the end is empty also sets the end to 01/02/2020, and Value becomes
            // 43832-43832.
            this.ObservableForProperty(m => m.DateFromValue)
                .SubscribeUISafe(dateFrom =>
                                 {
                                     if (!string.IsNullOrWhiteSpace(dateFrom.Value))
                                     {
                                         var correctedValue = PutDateInAllowedRange(DateFromValue);
                                         if (DateFromValue != correctedValue)
                                         {
                                             DateFromValue = correctedValue;
                                         }
                                         if(string.IsNullOrWhiteSpace(DateToValue))
                                         {
                                             DateToValue = DateFromValue;
                                         }
                                     }
                                     
                                     // Runs even when the start date was cleared. A cleared start
                                     // is then written as 0, for example 0-43832, and Value
                                     // becomes null when both ends are cleared.
                                     CombineInODateDateRange();
                                 }, exceptionLogger).DisposeWith(this);

            // Mirror of the start-date handler: clamps the end date and fills a blank start with
            // it.
            this.ObservableForProperty(m => m.DateToValue)
                 .SubscribeUISafe(dateTo =>
                                  {
                                      if (!string.IsNullOrWhiteSpace(dateTo.Value))
                                      {
                                          var correctedValue = PutDateInAllowedRange(DateToValue);
                                          if (DateToValue != correctedValue)
                                          {
                                              DateToValue = correctedValue;
                                          }
                                          if(string.IsNullOrWhiteSpace(DateFromValue))
                                          {
                                              DateFromValue = DateToValue;
                                          }
                                      }

                                     CombineInODateDateRange();
                                 }, exceptionLogger).DisposeWith(this);

            // External writes to Value, such as loading a stored range, are pushed back into the
            // two date strings.
            this.ObservableForProperty(m => m.Value)
                .SubscribeUISafe(change => SetFromToDate(change.Value), exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Inclusive bounds for PutDateInAllowedRange, parsed with the current culture.
        /// </summary>
        private readonly DateTime minDate = Convert.ToDateTime("01/01/1900");
        private readonly DateTime maxDate = Convert.ToDateTime("01/01/2051");

        private string dateFromValue;
        public string DateFromValue
        {
            get => dateFromValue;
            set => this.RaiseAndSetIfChanged(ref dateFromValue, value);
        }

        private string dateToValue;
        public string DateToValue
        {
            get => dateToValue;
            set => this.RaiseAndSetIfChanged(ref dateToValue, value);
        }

        private string rangeValue;

        /// <summary>
        /// Notifications use VALUE_PROPERTY, the same key that validation results are stored under
        /// and that the indexer is queried with.
        /// </summary>
        public string Value
        {
            get => rangeValue;
            set => this.RaiseAndSetIfChanged(ref rangeValue, value, VALUE_PROPERTY);
        }

        /// <summary>
        /// True until ValidaDateRange has run once, and afterwards only when its last run recorded
        /// no result.
        /// </summary>
        public bool IsValid => currentValidationResults == null || !currentValidationResults.Any();

        /// <summary>
        /// Replaces earlier results on every call. An empty Value or a single part counts as valid;
        /// otherwise both parts are parsed as whole day numbers and checked separately, so one
        /// range can collect both errors. Example: 0-43832 yields the missing-value error, and
        /// 43832-43831 yields the order error.
        /// </summary>
        public bool ValidaDateRange()
        {
            var isValid = true;
            currentValidationResults = new ValidationResults();

            if (string.IsNullOrEmpty(Value))
            {
                isValid = true;
            }
            else
            {
                var datesArray = Value.Split(RANGE_SPLITTER);

                if (datesArray.Length == 1)
                {
                    isValid = true;
                }
                else
                {
                    var from = int.Parse(datesArray[0]);
                    var to = int.Parse(datesArray[1]);

                    if (from == 0 || to == 0)
                    {
                        currentValidationResults.AddResult(
                            GenerateValidationResult(Resources.BothDateInRangeMustHaveValuesCaption));
                        isValid = false;
                    }

                    if (from > to)
                    {
                        currentValidationResults.AddResult(
                            GenerateValidationResult(Resources.FirstDateIsBiggerThanSecondCaption));
                        isValid = false;
                    }
                }
            }

            // Raising Value again makes WPF query the indexer, so new or cleared errors are shown
            // even though Value itself did not change.
            this.RaisePropertyChanged(i => i.Value);

            return isValid;
        }

        /// <summary>
        /// Value is cleared first, and its handler returns on empty input. Clearing the two dates
        /// then rebuilds Value through CombineInODateDateRange, ending as null once both ends are
        /// empty.
        /// </summary>
        public void ClearValueData()
        {
            Value = string.Empty;
            DateFromValue = string.Empty;
            DateToValue = string.Empty;
        }

        /// <summary>
        /// Only a string with at least two parts is applied; a single part leaves both dates
        /// untouched. Each non-zero part is converted from an OLE Automation number to an
        /// invariant-culture date string.
        /// </summary>
        private void SetFromToDate(string dateRangeString)
        {
            if (string.IsNullOrEmpty(dateRangeString))
            {
                return;
            }

            var dateArray = dateRangeString.Split(RANGE_SPLITTER);

            if (dateArray.Length > 1)
            {
                DateFromValue = dateArray[0] == DATE_NULL_VALUE
                    ? string.Empty
                    : FromOAstringToDateString(dateArray[0]);

                DateToValue = dateArray[1] == DATE_NULL_VALUE
                    ? string.Empty
                    : FromOAstringToDateString(dateArray[1]);
            }
        }

        /// <summary>
        /// Blank or unparseable date strings leave TryParse's default DateTime, whose ToOADate is
        /// 0, so they appear as the 0 marker. Value is cleared to null only when both ends are 0,
        /// compared as whole days. Otherwise the full values, including any time fraction, are
        /// written.
        /// </summary>
        private void CombineInODateDateRange()
        {
            DateTime.TryParse(DateFromValue, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeLocal, out var dateFrom);

            DateTime.TryParse(DateToValue, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeLocal, out var dateTo);

            var fromNumber = dateFrom.ToOADate();
            var toNumber = dateTo.ToOADate();
            
            if ((int)fromNumber == (int)toNumber && (int)toNumber == 0)
            {
                Value = null;
                return;
            }

            Value = string.Format(DATE_RANGE_FORMAT, dateFrom.ToOADate(), dateTo.ToOADate());
        }

        /// <summary>
        /// Callers pass only non-blank strings. An unparseable string parses to the default
        /// DateTime, which lies below minDate and is therefore replaced by today, as is any date
        /// outside the bounds. Today is returned in invariant-culture form, which
        /// CombineInODateDateRange parses back with the same culture.
        /// </summary>
        private string PutDateInAllowedRange(string date)
        {
            DateTime.TryParse(date, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeLocal, out var dateToCheck);

            if (dateToCheck == minDate || dateToCheck == maxDate)
            {
                return date;
            }

            var today = DateTime.Today;

            if (dateToCheck < minDate || dateToCheck > maxDate)
            {
                return today.ToString(CultureInfo.InvariantCulture);
            }

            return date;
        }

        private string FromOAstringToDateString(string oaDate)
        {
            return DateTime.FromOADate(Convert.ToDouble(oaDate)).ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Every error is keyed to VALUE_PROPERTY, so the indexer reports errors only for that
        /// column.
        /// </summary>
        private ValidationResult GenerateValidationResult(string message)
        {
            return new ValidationResult(message, this, VALUE_PROPERTY, null, null);
        }
        
        /// <summary>
        /// Null until the first ValidaDateRange call; IsValid and the indexer treat null as no
        /// errors.
        /// </summary>
        private ValidationResults currentValidationResults;

        #region IDataErrorInfo Support

        private string error;
        /// <summary>
        /// implements IDataErrorInfo support to prvide UI validation using WPF standard validation API
        /// </summary>       
        public string Error => error;

        /// IDataErrorInfo support
        public string this[string columnName]
        {
            // Returns the message of the first result whose key matches the requested column, or
            // an empty string. The message is also stored in the field behind Error, so Error
            // reflects the latest lookup.
            get
            {
                error = string.Empty;

                if (currentValidationResults is null)
                {
                    return error;
                }

                var foundValidationResult =
                    currentValidationResults.FirstOrDefault(i => i.Key.Equals(columnName));

                if (foundValidationResult != null)
                {
                    error = foundValidationResult.Message;
                }

                return error;
            }
        }

        #endregion
    }
}
