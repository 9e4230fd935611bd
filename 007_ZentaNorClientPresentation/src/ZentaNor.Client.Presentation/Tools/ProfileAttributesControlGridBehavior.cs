/*
 * Caps the first column of a Grid so that the second column's MinWidth plus MarginCorrection still
 * fits inside the parent's width, recalculated on every resize of the parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZentaNor.Client.Presentation.Tools
{
    public class ProfileAttributesControlGridBehavior : Behavior<Grid>
    {
        public Grid Grid { get; set; }
        public float MarginCorrection { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            Grid = AssociatedObject;
            ((FrameworkElement)Grid.Parent).SizeChanged += GridSizeChanged;
        }

        private void GridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var parentWidth = ((FrameworkElement)Grid.Parent).ActualWidth;
            // Parent width 500, MinWidth 150 and correction 20 give a MaxWidth of 330; a narrower
            // parent is clamped to 0.
            Grid.ColumnDefinitions[0].MaxWidth = new GridLength(System.Math.Max(0.0, parentWidth - Grid.ColumnDefinitions[1].MinWidth - MarginCorrection)).Value;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if(Grid != null)
                ((FrameworkElement)Grid.Parent).SizeChanged -= GridSizeChanged;
        }
    }
}
