/*
 * Behavior for a TextBlock that keeps a read-only attached IsTextTrimmed flag up to date. On each
 * size change it measures the block's text with FormattedText in the block's own font. It then
 * rounds that width to device pixels where layout does the same, and compares it with the block's
 * actual width.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Tools
{
    public class TextTrimmingHelper : Behavior<TextBlock>
    {
        /// <summary>
        /// The property is registered read-only, so it can be written only through this key, which
        /// the size-change handler uses.
        /// </summary>
        public static readonly DependencyPropertyKey IsTextTrimmedKey =
            DependencyProperty.RegisterAttachedReadOnly("IsTextTrimmed", typeof(bool), typeof(TextTrimmingHelper), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextTrimmedProperty = IsTextTrimmedKey.DependencyProperty;

        /// <summary>
        /// Kept so OnDetaching can unhook the same handler it attached.
        /// </summary>
        private TextBlock textBlock;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.textBlock = this.AssociatedObject;

            if (this.textBlock == null)
            {
                return;
            }

            this.textBlock.SizeChanged += this.OnTextBlockSizeChanged;
        }

        protected override void OnDetaching()
        {
            if (this.textBlock != null)
            {
                this.textBlock.SizeChanged -= this.OnTextBlockSizeChanged;
            }
            base.OnDetaching();
        }

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static bool GetIsTextTrimmed(TextBlock target)
        {
            return (bool)target.GetValue(IsTextTrimmedProperty);
        }

        private void OnTextBlockSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The flag is recomputed only on SizeChanged, so a change to Text that does not resize
            // the block leaves the flag as it was.
            this.textBlock.SetValue(IsTextTrimmedKey, this.CheckIsTextTrimmed());
        }

        private bool CheckIsTextTrimmed()
        {
            // Until arrange is valid, ActualWidth may be stale, so the previous flag value is
            // kept.
            if (!this.textBlock.IsArrangeValid)
            {
                return GetIsTextTrimmed(this.textBlock);
            }

            var typeface = new Typeface(this.textBlock.FontFamily, this.textBlock.FontStyle, this.textBlock.FontWeight, this.textBlock.FontStretch);
            // Measures the text as one unconstrained line in the block's typeface, size, flow
            // direction and current culture.
            var formattedText = new FormattedText(this.textBlock.Text, Thread.CurrentThread.CurrentCulture, this.textBlock.FlowDirection, typeface, this.textBlock.FontSize, this.textBlock.Foreground);

            var width = formattedText.Width;

            // Layout rounding and Display formatting snap sizes to device pixels, so the measured
            // width is snapped the same way. Otherwise a fraction of a pixel could mark text that
            // fits as trimmed.
            if (this.textBlock.UseLayoutRounding || TextOptions.GetTextFormattingMode(this.textBlock) == TextFormattingMode.Display)
            {
                width = this.RoundWidthtValue(width);
            }

            // The test is strict, so text exactly as wide as the block does not count as trimmed.
            return width > this.textBlock.ActualWidth;
        }

        private double RoundWidthtValue(double value)
        {
            // Rounds to whole device pixels. At scale 1.5 a width of 100.3 becomes 150.45, which
            // rounds to 150, then 150 / 1.5 = 100.
            var dpiScaleX = VisualTreeHelper.GetDpi(this.textBlock).DpiScaleX;
            double roundedValue;

            if (dpiScaleX != 1.0)
            {
                roundedValue = Math.Round(value * dpiScaleX) / dpiScaleX;
                // Falls back to the raw width if scaling produced infinity or NaN.
                if (Double.IsInfinity(roundedValue) || Double.IsNaN(roundedValue) || dpiScaleX == Double.MaxValue)
                {
                    roundedValue = value;
                }
            }
            else
            {
                // At scale 1.0, one device pixel is one unit, so a plain round is enough.
                roundedValue = Math.Round(value);
            }

            return roundedValue;
        }
    }
}
