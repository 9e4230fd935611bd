/*
 * Code-behind for an inline lookup editor. Its dependency properties carry the value, display
 * text, tooltip and automation identifiers for XAML bindings, and its handlers drive focus and
 * keyboard commands against a ProfileAttributeViewModel in DataContext. Turning
 * IsAttributeInEditMode on moves focus into InputTextBox, and turning it off pulls focus out of
 * it. Escape cancels input, while Tab and Return either start a lookup through the view model or
 * finish editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.Controls
{
    public partial class LookupEditorTypeAhead
    {
        public LookupEditorTypeAhead()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to false. The change callback moves keyboard focus to match the new mode, so
        /// setting this from a binding has a visible focus effect.
        /// </summary>
        public static readonly DependencyProperty IsAttributeInEditModeProperty = DependencyProperty.Register(
            "IsAttributeInEditMode", typeof(bool), typeof(LookupEditorTypeAhead), new PropertyMetadata(false, OnAttributeIsInEditModeChanged));

        /// <summary>
        /// These properties are registered without metadata, so they default to null and raise no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(LookupEditorTypeAhead));
        public static readonly DependencyProperty ValueInDisplayModeProperty = DependencyProperty.Register("ValueInDisplayMode", typeof(string), typeof(LookupEditorTypeAhead));
        public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.Register("AutomationId", typeof(string), typeof(LookupEditorTypeAhead));
        public static readonly DependencyProperty ValueToolTipProperty = DependencyProperty.Register("ValueToolTip", typeof(string), typeof(LookupEditorTypeAhead));
        public static readonly DependencyProperty AutomationNameProperty = DependencyProperty.Register("AutomationName", typeof(string), typeof(LookupEditorTypeAhead));

        public string AutomationName
        {
            get { return (string) GetValue(AutomationNameProperty); }
            set { SetValue(AutomationNameProperty, value); }
        }

        public bool IsAttributeInEditMode
        {
            get { return (bool) GetValue(IsAttributeInEditModeProperty); }
            set { SetValue(IsAttributeInEditModeProperty, value); }
        }

        public string ValueToolTip
        {
            get { return (string) GetValue(ValueToolTipProperty); }
            set { SetValue(ValueToolTipProperty, value); }
        }

        public string Value
        {
            get { return (string) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string ValueInDisplayMode
        {
            get { return (string) GetValue(ValueInDisplayModeProperty); }
            set { SetValue(ValueInDisplayModeProperty, value); }
        }

        public string AutomationId
        {
            get { return (string) GetValue(AutomationIdProperty); }
            set { SetValue(AutomationIdProperty, value); }
        }

        /// <summary>
        /// On true, focus goes to InputTextBox. On false, focus moves to the enclosing
        /// LookupEditorTypeAhead only if the text box still holds it, so focus held elsewhere is
        /// left alone.
        /// </summary>
        private static void OnAttributeIsInEditModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((bool)e.NewValue).NullCheck(value =>
            {
                var lookupEditorValueControl = sender as LookupEditorTypeAhead;
                if (lookupEditorValueControl == null) return;

                if (value)
                {
                    lookupEditorValueControl.InputTextBox.Focus();
                }
                else if (lookupEditorValueControl.InputTextBox.IsFocused)
                    lookupEditorValueControl.InputTextBox.GetVisualParent<LookupEditorTypeAhead>().Focus();
            });
        }

        private void LookupEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking Escape handled stops it from travelling further before the view model's
                // CancelInputCommand runs.
                e.Handled = true;
                ((ICommand)((ProfileAttributeViewModel)DataContext).CancelInputCommand).Execute(null);
            }
        }

        private void InputField_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                // Only Return is marked handled. Tab stays unhandled, so default focus navigation
                // still happens after this handler.
                if (e.Key == Key.Return)
                    e.Handled = true;

                var viewModel = DataContext as ProfileAttributeViewModel;
                viewModel.NullCheck(vm =>
                {
                    // The dialog check is evaluated before any focus move below.
                    var openLookupDialog = viewModel.CheckWhetherLookupDialogCanBeOpened();

                    // Return on an empty value moves focus to the next element, wrapping at the
                    // end of the tab order.
                    if (e.Key == Key.Return && string.IsNullOrEmpty(viewModel.AttributeValue))
                    {
                        var next = new TraversalRequest(FocusNavigationDirection.Next) {Wrapped = true};
                        ((TextBox)sender).MoveFocus(next);
                    }

                    // If a lookup can be opened, FindAndApplyAttributeValueCommand runs for either
                    // key. Otherwise only Return ends edit mode, and Tab falls through to normal
                    // navigation.
                    if (openLookupDialog)
                        ((ICommand)vm.FindAndApplyAttributeValueCommand).Execute(null);
                    else if (e.Key == Key.Return)
                        viewModel.IsInEditMode = false;
                });
            }
        }

        private void HideDropDownIfScrolled(object sender, EventArgs e)
        {
            (sender as Popup).NullCheck(popup => popup.IsOpen = false, false);
        }

        private void FocusInputFieldOnClick(object sender, MouseButtonEventArgs e)
        {
            InputTextBox.Focus();
            // Handling the click keeps it from reaching other handlers after the text box takes
            // focus.
            e.Handled = true;
        }
    }
}
