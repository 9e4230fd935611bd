/*
 * Holds the captions, text, title and layout state for a confirmation window, with default
 * captions and title taken from localized resources. Two boolean switches drive read-only derived
 * properties: ShowCancelButtonFirst swaps the grid columns of the two buttons, and IsResizable
 * picks the window's ResizeMode. Each switch sets its derived values before raising its own
 * change, so a view reacting to the switch already sees the new layout.
 */
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ConfirmationWindowViewModel : ViewModelReactiveObject
    {
        public ConfirmationWindowViewModel()
        {
            ConfirmButtonCaption = Resources.ContinueButtonCaption;
            CancelButtonCaption = Resources.CancelButtonCaption;
            Title = Resources.ConfirmationWindowTitle;
            // Going through the property rather than the field is what assigns the initial
            // columns, confirm in column 1 and cancel in column 2. Writing only the field would
            // leave both columns at 0.
            ShowCancelButtonFirst = false;
        }

        public string AutomationIdBasePart { get; set; }

        public string ConfirmButtonCaption { get; set; }
        public string CancelButtonCaption { get; set; }

        public string Text { get; set; }
        public string Title { get; set; }

        private bool showCancelButtonFirst;

        public bool ShowCancelButtonFirst
        {
            get => showCancelButtonFirst;
            set
            {
                // True gives confirm 2 and cancel 1, and false gives confirm 1 and cancel 2, so
                // the two buttons never share a column.
                ConfirmButtonColumn = value ? 2 : 1;
                CancelButtonColumn = value ? 1 : 2;
                this.RaiseAndSetIfChanged(ref showCancelButtonFirst, value);
            }
        }

        private int confirmButtonColumn;

        public int ConfirmButtonColumn
        {
            get => confirmButtonColumn;
            private set => this.RaiseAndSetIfChanged(ref confirmButtonColumn, value);
        }

        private int cancelButtonColumn;

        public int CancelButtonColumn
        {
            get => cancelButtonColumn;
            private set => this.RaiseAndSetIfChanged(ref cancelButtonColumn, value);
        }

        private ResizeMode resizeMode;
        private bool isResizable;

        public bool IsResizable
        {
            get => isResizable;
            set
            {
                // A resizable window gets a resize grip; otherwise resizing is turned off
                // entirely.
                ResizeMode = value ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
                this.RaiseAndSetIfChanged(ref isResizable, value);
            }
        }

        public ResizeMode ResizeMode
        {
            get => resizeMode;
            private set => this.RaiseAndSetIfChanged(ref resizeMode, value);
        }
    }
}
