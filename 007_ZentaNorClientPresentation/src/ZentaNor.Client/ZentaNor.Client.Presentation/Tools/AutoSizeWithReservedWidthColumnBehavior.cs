/*
 * Keeps a grid column at Auto width until the grid's width minus ReservedWidth becomes smaller
 * than the column's current width. From then on it pins the column to that pixel width. It
 * recalculates when the parent grid loads and whenever the grid is resized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZentaNor.Client.Presentation.Tools
{
	public class AutoSizeWithReservedWidthColumnBehavior : Behavior<ColumnDefinition>
	{
		public double ReservedWidth
		{
			get;
			set;
		}

		private ColumnDefinition columnDefinition;
		private FrameworkElement parentGrid;

		protected override void OnAttached()
		{
			base.OnAttached();
			columnDefinition = AssociatedObject;
			// Assumes the column's parent is a FrameworkElement; its events drive every update.
			parentGrid = (FrameworkElement)columnDefinition.Parent;
			parentGrid.SizeChanged += GridSizeChanged;
			parentGrid.Loaded += GridLoaded;
		}

		/// <inheritdoc />
		protected override void OnDetaching()
		{
			base.OnDetaching();
			if (parentGrid != null)
			{
				parentGrid.SizeChanged -= GridSizeChanged;
				parentGrid.Loaded -= GridLoaded;
			}
		}

		private void GridLoaded(object sender, RoutedEventArgs e)
		{
			UpdateColumnSize();
		}

		private void GridSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateColumnSize();
		}

		private void UpdateColumnSize()
		{
			var fillingWidth = parentGrid.ActualWidth - ReservedWidth;
			// Example: grid 500 and reserved 120 give 380; a column currently 450 wide is fixed at
			// 380, while one 300 wide stays Auto.
			columnDefinition.Width = fillingWidth <= columnDefinition.ActualWidth
				? new GridLength(fillingWidth, GridUnitType.Pixel)
				: GridLength.Auto;
		}
	}
}
