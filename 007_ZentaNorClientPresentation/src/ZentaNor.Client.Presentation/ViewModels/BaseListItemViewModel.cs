/*
 * Base for list item view models that tracks check, selection, focus and multi-check state. The
 * constructor fixes whether the item's extension fits the document type filter, and the commands
 * toggle check state only for supported items. Setters cascade: IsChecked drives IsSelected, and
 * clearing IsSelected clears IsFocused.
 */
using System;
using System.Linq;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public abstract class BaseListItemViewModel : ViewModelReactiveObject
  {
    private bool isChecked;
    private bool isSelected;
    private bool isFocused;
    private bool isMultiChecked;

    public abstract string Extension { get; }

    public abstract string AutomationId { get; }

    protected BaseListItemViewModel(string documentTypeFilter, string extension)
    {
      // A blank filter supports everything. Otherwise entries are split on commas and compared
      // case-insensitively without trimming, so filter "docx,xlsx" accepts extension "DOCX", while
      // "docx, xlsx" holds " xlsx" and does not match "xlsx".
      IsCurrentAppSupported = string.IsNullOrWhiteSpace(documentTypeFilter) ||
                              documentTypeFilter.Split(',').Any(ext => extension.Equals(ext, StringComparison.OrdinalIgnoreCase));

      ShiftClickCommand = ReactiveCommand.Create().OnExecuteCompleted<object>(
        _ =>
        {
          if (IsCurrentAppSupported) IsMultiChecked = !IsMultiChecked;
        });

      // The item is always selected first. The check then toggles for a null or boxed true
      // parameter, while false only selects. Unchecking sets IsSelected back to false through the
      // IsChecked setter.
      ReverseCheckedStateCommand = ReactiveCommand.Create().OnExecuteCompleted<object>(checkUncheckOnDouble =>
                                                                                       {
                                                                                         IsSelected = true;
                                                                                         if (checkUncheckOnDouble is null || checkUncheckOnDouble is true)
                                                                                         {
                                                                                           if (IsCurrentAppSupported) IsChecked = !IsChecked;
                                                                                         }
                                                                                       });
    }

    /// <summary>
    /// Determines that Item should be checked in items list
    /// </summary>
    public bool IsChecked
    {
      get => isChecked;
      set
      {
        this.RaiseAndSetIfChanged(ref isChecked, value);
        // Selection follows the check even when the value is unchanged; for example, IsChecked =
        // false also sets IsSelected and IsFocused to false.
        IsSelected = value;
      }
    }

    /// <summary>
    /// Determines that Item should be selected in items list
    /// </summary>
    public bool IsSelected
    {
      get => isSelected;
      set
      {
        this.RaiseAndSetIfChanged(ref isSelected, value);
        if (value is false)
          IsFocused = false;
      }
    }

    /// <summary>
    /// Determines that Item should be Focused in items list
    /// </summary>
    public bool IsFocused
    {
      get => isFocused;
      set => this.RaiseAndSetIfChanged(ref isFocused, value);
    }

    public bool IsMultiChecked
    {
      get => isMultiChecked;
      set => this.RaiseAndSetIfChanged(ref isMultiChecked, value);
    }

    public IReactiveCommand<object> ShiftClickCommand { get; private set; }
    public IReactiveCommand<object> ReverseCheckedStateCommand { get; private set; }
    public IReactiveCommand<object> ShowVersionInfoCommand { get; set; }

    public bool IsCurrentAppSupported { get; private set; }
  }
}
