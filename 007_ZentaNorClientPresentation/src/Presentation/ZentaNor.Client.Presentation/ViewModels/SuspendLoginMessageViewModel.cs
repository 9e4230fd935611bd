/*
 * Supplies a dialog that asks about suspending login: a shared warning icon, a resource message, a
 * don't-ask-again flag, and a choice of 1, 6, 12 or 24 hours with 24 preselected. Executing
 * LinkCommand closes the dialog with a true result.
 */
using System;
using System.Windows.Media.Imaging;
using ReactiveUI;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Common.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SuspendLoginMessageViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Created on first use and then frozen, so one immutable bitmap is shared by every
        /// instance and can be used from any thread.
        /// </summary>
        private static readonly Lazy<BitmapImage> messageIcon = new Lazy<BitmapImage>(() =>
        {
            var messageIcon = new BitmapImage(new Uri("pack://application:,,,/ZentaNor;component/Images/Warning48.png"));
            messageIcon.Freeze();

            return messageIcon;
        });
        
        private const string NOTIFICATION_STATUS_WARNING_URI = "pack://application:,,,/ZentaNor;" +
                                                                   "component/Images/Warning48.png";
        
        public SuspendLoginMessageViewModel()
        {
            // Once the command completes, the dialog is closed by passing true to
            // CloseDialogCommand.
            LinkCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => CloseDialogCommand.Execute(true)).DisposeWith(this);

            TimeItems = new List<TimeComboboxItem>
            {
                new TimeComboboxItem { Name = $"1 {Resources.HourShort}",   Value = 1 },
                new TimeComboboxItem { Name = $"6 {Resources.HoursShort}",  Value = 6 },
                new TimeComboboxItem { Name = $"12 {Resources.HoursShort}", Value = 12 },
                new TimeComboboxItem { Name = $"24 {Resources.HoursShort}", Value = 24 },
            };

            // Preselects the last entry, 24 hours.
            SelectedTimeItem = TimeItems.Last();
        }

        public IReactiveCommand<object> LinkCommand { get; private set; }  
        public BitmapSource MessageIcon => messageIcon.Value;
        public string Message => Resources.SuspendLoginConfirmationMessage;
        
        private bool isDontAskChecked;
        public bool IsDontAskChecked { get => isDontAskChecked; set => this.RaiseAndSetIfChanged(ref isDontAskChecked, value); }

        public List<TimeComboboxItem> TimeItems { get; private set; }
        public TimeComboboxItem SelectedTimeItem { get; set; }
    }

    /// <summary>
    /// Name is the display text, and Value is the number of hours it stands for.
    /// </summary>
    public class TimeComboboxItem
    {
        public string Name { get; set; }
        public int Value { get; set; }
    }
}
