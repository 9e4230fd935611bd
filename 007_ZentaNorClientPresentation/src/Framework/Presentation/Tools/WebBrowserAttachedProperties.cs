/*
 * Attached string property that lets a WebBrowser's Source be set from a binding. On each change
 * the string is turned into a Uri and assigned to the browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class WebBrowserAttachedProperties
    {
        public static string GetBrowserSource(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BrowserSourceProperty);
        }

        public static void SetBrowserSource(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(BrowserSourceProperty, value);
        }

        public static readonly DependencyProperty BrowserSourceProperty = DependencyProperty.RegisterAttached(
            "BrowserSource", 
            typeof(string), 
            typeof(WebBrowserAttachedProperties), 
            new UIPropertyMetadata(null, BrowserSourcePropertyChanged));
        
        /// <summary>
        /// Objects that are not a WebBrowser are ignored. Null or empty text sets Source to null.
        /// Any other text goes to new Uri, which throws UriFormatException for a relative or
        /// malformed string such as a bare file name.
        /// </summary>
        public static void BrowserSourcePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var webBrowser = dependencyObject as WebBrowser;
            if (webBrowser != null)
            {
                var uriString = args.NewValue as string;
                webBrowser.Source = string.IsNullOrEmpty(uriString) ? null : new Uri(uriString);
            }
        }
    }
}
