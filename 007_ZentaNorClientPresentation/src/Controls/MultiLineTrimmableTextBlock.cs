/*
 * A text block that builds its Text from MainText, SplitterText and EndText, and shortens MainText
 * until the result fits within MaxHeight at the current width. The property-change callbacks only
 * copy new values into the Changed* properties, which act as pending markers. The real work waits
 * for LayoutUpdated, when ActualWidth and ActualHeight are known. RecalculateText clears the
 * markers, then repeatedly formats and measures the text, dropping one trailing character of
 * MainText per pass and switching the joiner to an ellipsis once anything has been cut.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls
{
    public class MultiLineTrimmableTextBlock : TextBlock
    {
        public MultiLineTrimmableTextBlock()
        {
            this.LayoutUpdated += new EventHandler(MultiLineTrimmableTextBlock_LayoutUpdated);
        }

        void MultiLineTrimmableTextBlock_LayoutUpdated(object sender, EventArgs e)
        {
            // Layouts are skipped until the control has a size, because measuring needs a real
            // ActualWidth for wrapping.
            if (this.ActualHeight > 0 && this.ActualWidth > 0)
            {
                RecalculateText(this);
            }
        }

        /// <summary>
        /// The format joins main text, joiner and end text in that order. A null EndText formats as
        /// empty.
        /// </summary>
        static string SHOWN_STRING_FORMATTER = "{0}{1}{2}";
        static string STRING_ELLIPSIS = "...";
        //недостаток этого компонента в том, что он требует, чтобы ActualWidth и ActualHeight были уже с установленными размерами.


        public string ChangedMainText
        {
            get;
            set;
        }
        public string ChangedEndText
        {
            get;
            set;
        }
        public string ChangedSplitterString
        {
            get;
            set;
        }

        public string MainText
        {
            get { return (string) GetValue(MainTextProperty); }
            set { SetValue(MainTextProperty, value); }
        }

        public string EndText
        {
            get { return (string) GetValue(EndTextProperty); }
            set { SetValue(EndTextProperty, value); }
        }

        public string SplitterText
        {
            get { return (string) GetValue(SplitterTextProperty); }
            set { SetValue(SplitterTextProperty, value); }
        }

        public static readonly DependencyProperty MainTextProperty = DependencyProperty.Register("MainText", typeof(string), typeof(MultiLineTrimmableTextBlock), new UIPropertyMetadata(null, MainTextPropertyChanged));
        public static readonly DependencyProperty EndTextProperty = DependencyProperty.Register("EndText", typeof(string), typeof(MultiLineTrimmableTextBlock), new UIPropertyMetadata(null, EndTextPropertyChanged));
        public static readonly DependencyProperty SplitterTextProperty = DependencyProperty.Register("SplitterText", typeof(string), typeof(MultiLineTrimmableTextBlock), new UIPropertyMetadata(null, SplitterTextPropertyChanged));


        /// <summary>
        /// Each callback stores only the new value. A change to null leaves the marker null, so
        /// that change alone triggers no recalculation.
        /// </summary>
        private static void EndTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as MultiLineTrimmableTextBlock)).ChangedEndText = e.NewValue as string;
        }

        private static void SplitterTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as MultiLineTrimmableTextBlock)).ChangedSplitterString = e.NewValue as string;
        }

        private static void MainTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as MultiLineTrimmableTextBlock)).ChangedMainText = e.NewValue as string;
        }

        void RecalculateText(DependencyObject dependencyObject)
        {
            var textBlock = dependencyObject as MultiLineTrimmableTextBlock;
            if (textBlock.ChangedMainText != null || textBlock.ChangedEndText != null || textBlock.ChangedSplitterString != null)
            {
                // The markers are cleared before Text is set, so the layout pass caused by the new
                // Text finds nothing pending and does not repeat the work.
                textBlock.ChangedMainText = null;
                textBlock.ChangedEndText = null;
                textBlock.ChangedSplitterString = null;

                bool isTextTrimmed = false;
                string mainTextBlock = textBlock.MainText;
                string shownText = string.Empty;

                //цикл пересчета видимого текста 
                do
                {
                    shownText = CombineShownText(mainTextBlock, isTextTrimmed);
                    var desiredHeight = MeasureDesiredTextHeight(shownText);
                    // Example: MaxHeight fits two lines, MainText is abcdef and EndText is (2).
                    // Each pass that measures too tall drops one character, giving abcde...(2),
                    // then abcd...(2), and so on until the text fits. An empty MainText ends the
                    // loop even if the text is still too tall. The default infinite MaxHeight
                    // never trims.
                    if (textBlock.MaxHeight < desiredHeight && !string.IsNullOrEmpty(mainTextBlock))
                    {
                        mainTextBlock = mainTextBlock.Remove(mainTextBlock.Length - 1);
                        isTextTrimmed = true;
                    }
                    else
                    {
                        break;
                    }
                } while (true);

                textBlock.Text = shownText;
            }
        }

        private string CombineShownText(string mainTextBlock, bool isTextTrimmed)
        {
            // The splitter appears only while nothing has been cut. Trimmed text gets the ellipsis
            // instead.
            string dots = isTextTrimmed ? STRING_ELLIPSIS : SplitterText ?? string.Empty;
            return string.Format(SHOWN_STRING_FORMATTER, mainTextBlock, dots, EndText);
        }

        private double MeasureDesiredTextHeight(string text)
        {
            var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                this.FontSize,
                System.Windows.Media.Brushes.Black);

            //устанавливать размер доступного места для текста
            formattedText.MaxTextWidth = this.ActualWidth;
            formattedText.Trimming = TextTrimming.None;
            // This is the height of the text wrapped at the control's width in its own font. The
            // brush does not affect the size.
            return formattedText.Height;
        }
    }
}
