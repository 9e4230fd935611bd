/*
 * Loads a fixed set of four images from the application's resources when constructed and exposes
 * them as a list for the view to bind to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Interfaces;
using ReactiveUI;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Media.Imaging;
 

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class WhatIsNewViewModel : ReactiveObject 
    {
        /// <summary>
        /// Pack URIs that point to image resources compiled into the application assembly.
        /// </summary>
        private static readonly List<string> imagesSources = new List<string>
            {
                "pack://application:,,,/ZentaNor;component/Images/WhatIsNew/1.png",
                "pack://application:,,,/ZentaNor;component/Images/WhatIsNew/2.png",
                "pack://application:,,,/ZentaNor;component/Images/WhatIsNew/3.png",
                "pack://application:,,,/ZentaNor;component/Images/WhatIsNew/4.png"
            };

        public WhatIsNewViewModel()
        {
            // Each image is created up front, in list order, so the Images list is complete as
            // soon as the constructor returns.
            Images = imagesSources.Select(source =>
                {
                    var image = new BitmapImage(new Uri(source));
                    // Freezing makes the WPF bitmap read-only, which lets it be shared and used
                    // from other threads.
                    image.Freeze();
                    return image;
                }).ToList();
        }

        public List<BitmapImage> Images { get; private set; }
    }
}
