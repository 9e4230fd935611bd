/*
 * Lists one choice per FolderContentViewStyle value, titled with the value's name, and keeps the
 * chosen one. The first listed value is selected at start, and SetSelectedViewStyle only moves the
 * selection to a value found in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The choice of how a location's content is shown (details, small or large icons).
    /// </summary>
    public class ViewStyleSelectorViewModel : ReactiveObject
    {
        private ViewStyleItemViewModel selectedViewStyle;

        public ViewStyleSelectorViewModel()
        {
            // Enum.GetValues returns the values sorted by their numeric value, so the list follows
            // that order, not declaration order.
            ViewStyles = Enum.GetValues(typeof(FolderContentViewStyle)).Cast<FolderContentViewStyle>()
                .Select(style => new ViewStyleItemViewModel { ViewStyle = style, Title = style.ToString() })
                .ToList();
            selectedViewStyle = ViewStyles.First();
        }

        public List<ViewStyleItemViewModel> ViewStyles { get; }

        public ViewStyleItemViewModel SelectedViewStyle
        {
            get => selectedViewStyle;
            set => this.RaiseAndSetIfChanged(ref selectedViewStyle, value);
        }

        public void SetSelectedViewStyle(FolderContentViewStyle viewStyle)
        {
            // A value with no item keeps the current selection instead of clearing it.
            SelectedViewStyle = ViewStyles.FirstOrDefault(item => item.ViewStyle == viewStyle) ?? SelectedViewStyle;
        }
    }
}
