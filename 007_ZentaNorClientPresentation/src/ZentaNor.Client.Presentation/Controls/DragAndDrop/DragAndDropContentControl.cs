/*
 * A content control that accepts drops and checks dragged data on each drag event through a
 * pluggable IDataValidator. On a drop it converts the data with an IDataProvider and hands the
 * result to DropCommand. DragEnter and DragOver both set the cursor effect to ExpectedEffects for
 * valid data, or None otherwise, and keep IsInDragAndDropState in step. DragLeave and a completed
 * drop clear that flag. With no validator set, every drag counts as invalid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Controls.DragAndDrop
{
  public class DragAndDropContentControl: ContentControl
  {
    /// <summary>
    /// Defaults to None, so even valid data shows no drop effect until this is set.
    /// </summary>
    public static readonly DependencyProperty ExpectedEffectsProperty = DependencyProperty.Register("ExpectedEffects", typeof(DragDropEffects), typeof(DragAndDropContentControl), new PropertyMetadata(DragDropEffects.None));

    public static readonly DependencyProperty DataProviderProperty = DependencyProperty.Register("DataProvider", typeof(IDataProvider), typeof(DragAndDropContentControl), new PropertyMetadata(null));

    public static readonly DependencyProperty DataValidatorProperty = DependencyProperty.Register("DataValidator", typeof(IDataValidator), typeof(DragAndDropContentControl), new PropertyMetadata(null));

    /// <summary>
    /// Settable only from inside the class; it mirrors whether the current drag carries valid data.
    /// </summary>
    public static readonly DependencyProperty IsInDragAndDropStateProperty = DependencyProperty.Register("IsInDragAndDropState", typeof(bool), typeof(DragAndDropContentControl), new PropertyMetadata(false));

    public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register("DropCommand", typeof(ICommand), typeof(DragAndDropContentControl), new PropertyMetadata(null));

    public DragAndDropContentControl()
    {
      // WPF raises drag events on this element only while AllowDrop is true.
      AllowDrop = true;

      DragEnter += OnDragEnter;
      DragOver += OnDragOver;
      Drop += OnDrop;
      DragLeave += OnDragLeave;
    }

    public DragDropEffects ExpectedEffects
    {
      get => (DragDropEffects) GetValue(ExpectedEffectsProperty);
      set => SetValue(ExpectedEffectsProperty, value);
    }

    public IDataProvider DataProvider
    {
      get => (IDataProvider) GetValue(DataProviderProperty);
      set => SetValue(DataProviderProperty, value);
    }

    public IDataValidator DataValidator
    {
      get => (IDataValidator) GetValue(DataValidatorProperty);
      set => SetValue(DataValidatorProperty, value);
    }

    public bool IsInDragAndDropState
    {
      get => (bool) GetValue(IsInDragAndDropStateProperty);
      private set => SetValue(IsInDragAndDropStateProperty, value);
    }

    public ICommand DropCommand
    {
      get => (ICommand) GetValue(DropCommandProperty);
      set => SetValue(DropCommandProperty, value);
    }

    private void OnDragEnter(object sender, DragEventArgs e)
    {
      // A null validator counts as invalid data. Effects None gives the no-drop cursor.
      var isValidData = DataValidator?.IsValid(e.Data) ?? false;
      IsInDragAndDropState = isValidData;
      e.Effects            = isValidData ? ExpectedEffects : DragDropEffects.None;
      e.Handled            = true;
    }

    private void OnDragLeave(object sender, DragEventArgs e)
    {
      IsInDragAndDropState = false;
    }

    private void OnDragOver(object sender, DragEventArgs e)
    {
      // Checked again on every DragOver, because the effects set here replace those chosen in
      // DragEnter.
      var isValidData = DataValidator?.IsValid(e.Data) ?? false;
      IsInDragAndDropState = isValidData;
      e.Effects            = isValidData ? ExpectedEffects : DragDropEffects.None;
      e.Handled            = true;
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
      // A drop needs all three collaborators set and valid data. Otherwise the event is left
      // unhandled and the flag unchanged. If CanExecute refuses the converted data, the flag is
      // still cleared and the event still handled.
      if (DropCommand != null && DataValidator != null && DataProvider != null && DataValidator.IsValid(e.Data))
      {
        object data = DataProvider.GetData(e.Data);
        if (DropCommand.CanExecute(data))
        {
          DropCommand.Execute(data);
        }

        IsInDragAndDropState = false;
        e.Handled            = true;
      }
    }
  }
}
