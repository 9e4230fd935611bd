/*
 * Supplies 16x16 status icons for document states by loading them from application pack resources.
 * Each icon is built on first request and cached under the state's name, so later calls for that
 * state get the same bitmap instance.
 */
using System;
using System.Collections.Concurrent;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;

namespace ZentaNor.Client.Presentation.Tools
{
    public class DocumentStateImageProvider : IDocumentStateImageProvider
    {
        private const string SELF_CHECKED_OUT_URI = @"pack://application:,,,/ZentaNor;component/Images/16x16/selfcheckedout.png";
        private const string CHECKED_OUT_URI = @"pack://application:,,,/ZentaNor;component/Images/16x16/checkedout.png";
        private const string DOCUMENT_LOCKED_URI  = @"pack://application:,,,/ZentaNor;component/Images/16x16/lockDocument.png";

        /// <summary>
        /// Keyed by the enum's ToString(). If two threads race, GetOrAdd can run CreateImage more
        /// than once for a state, but only one of the results is stored and returned.
        /// </summary>
        private readonly ConcurrentDictionary<string, BitmapSource> cache = new ConcurrentDictionary<string, BitmapSource>();

        private BitmapSource CreateImage(DocumentState state)
        {
            BitmapSource image = null;

            // Any state without a case here leaves image null.
            switch (state)
            {
                case DocumentState.CheckedOut:
                    image = new BitmapImage(new Uri(CHECKED_OUT_URI));
                    break;
                case DocumentState.SelfCheckedOut:
                    image = new BitmapImage(new Uri(SELF_CHECKED_OUT_URI));
                    break;
                case DocumentState.DocumentLocked:
                    image = new BitmapImage(new Uri(DOCUMENT_LOCKED_URI));
                    break;
            }


            // Freezing makes the bitmap immutable, which lets one cached instance be shared across
            // threads and by many UI elements.
            image.NullCheck(b => b.Freeze());

            return image;

        }

        public BitmapSource GetImage(DocumentState state)
        {
            return cache.GetOrAdd(state.ToString(), _ => CreateImage(state));
        }
    }
}
