/*
 * Window that steps through images in a selector from event handlers and fades the displayed image
 * when one image replaces another.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZentaNor.Client.Presentation.Views
{
    public partial class WhatIsNewWindow : Window
    {
        public WhatIsNewWindow()
        {
            InitializeComponent();
        }

        private void SelectPreviousImage(object sender, EventArgs e)
        {
            ImagesSelector.SelectedIndex--;
        }

        private void SelectNextImage(object sender, EventArgs e)
        {
            ImagesSelector.SelectedIndex++;
        }

        private void ApplySelectionImageChangedAnimation(object sender, SelectionChangedEventArgs e)
        {
            // Animates only when exactly one item replaces another, so a first or cleared
            // selection changes without a fade.
            if (e.RemovedItems.Count == 1 && e.AddedItems.Count == 1)
            {
                // Each storyboard is cloned from the window resources before it begins.
                var outAnimation = ((Storyboard)Resources["FadeOut"]).Clone();
                outAnimation.Begin(WhatIsNewImage);

                var inAnimation = ((Storyboard)Resources["FadeIn"]).Clone();
                inAnimation.Begin(WhatIsNewImage);
            }
        }
    }
}
