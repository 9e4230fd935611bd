/*
 * Behavior for AccessText that keeps a read-only attached flag telling whether the text is wider
 * than the space the element received. On each SizeChanged the text is re-measured with
 * FormattedText, using the element's font settings and the current thread culture. The result is
 * stored through the property key. Bindings and triggers can read IsTextTrimmed, but only code
 * holding the key can set it.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Tools
{
    //This behavior is required to add icon decorator only for widows with trimmed text. It should not be applied for another cases, because it may influence on target window layout orchestration
    public class AccessTextTrimmingHelper : Behavior<AccessText>
    {
        /// <summary>
        /// The flag defaults to false and stays false until the first SizeChanged after the
        /// behavior is attached.
        /// </summary>
        public static readonly DependencyPropertyKey IsTextTrimmedKey = DependencyProperty.RegisterAttachedReadOnly("IsTextTrimmed", typeof(bool), typeof(AccessTextTrimmingHelper), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTextTrimmedProperty = IsTextTrimmedKey.DependencyProperty;
        private AccessText textElement;

        protected override void OnAttached()
        {
            base.OnAttached();
            textElement = this.AssociatedObject;

            if (textElement == null)
                return;

            textElement.SizeChanged += OnTextElementSizeChanged;
        }

        protected override void OnDetaching()
        {
            if (textElement != null)
                textElement.SizeChanged -= OnTextElementSizeChanged;
            base.OnDetaching();
        }

        [AttachedPropertyBrowsableForType(typeof(AccessText))]
        public static bool GetIsTextTrimmed(AccessText target)
        {
            return (bool)target.GetValue(IsTextTrimmedProperty);
        }

        private void OnTextElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            textElement.SetValue(IsTextTrimmedKey, CheckIsTextTrimmed());
        }

        private bool CheckIsTextTrimmed()
        {
            // When arrange is not valid, ActualWidth may be out of date, so the previous flag is
            // kept instead of comparing against it.
            if (!textElement.IsArrangeValid)
                return GetIsTextTrimmed(textElement);

            Typeface typeface = new Typeface(textElement.FontFamily, textElement.FontStyle, textElement.FontWeight, textElement.FontStretch);
            var formattedText = new FormattedText(textElement.Text, Thread.CurrentThread.CurrentCulture, textElement.FlowDirection, typeface, textElement.FontSize, textElement.Foreground);
            double width = formattedText.Width;

            // When layout snaps to whole pixels, the measured width is rounded the same way. For
            // example, a measured 100.4 becomes 100, so with an ActualWidth of 100 the text does
            // not count as trimmed.
            if (textElement.UseLayoutRounding || TextOptions.GetTextFormattingMode(textElement) == TextFormattingMode.Display)
                width = System.Math.Round(width);

            // The comparison is strictly greater-than, so text exactly as wide as the element
            // counts as fitting.
            return width > textElement.ActualWidth;
        }
    }
}
