/*
 * Returns a shared, frozen bitmap icon for a container type in a 32x32 or 16x16 size. Each size
 * has a static map from type to pack URI and a static concurrent cache. GetImage picks both by the
 * smallIcon flag and loads a bitmap only the first time a type is requested. A type with no URI
 * yields null, and that null is cached too, so later calls return null without checking the map
 * again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    public class NdContainerImageProvider : INdContainerImageProvider
    {
        public BitmapImage GetImage(NdSyncContainerType containerType, bool smallIcon)
        {
            var imageCache = GetImageCache(smallIcon);
            var imageUris = GetImageUris(smallIcon);

            // Under concurrent first requests GetOrAdd may run the factory more than once, but
            // only one result is stored and every caller gets that stored value.
            return imageCache.GetOrAdd(containerType, (type) =>
            {
                if (!imageUris.TryGetValue(type, out var imageUri))
                {
                    return null;
                }

                var image = new BitmapImage(new Uri(imageUri));
                image.Freeze(); // related to cross thread background images https://stackoverflow.com/questions/9947815/bitmapimage-thrown-a-exception-calling-thethreadhascalled
                return image;
            });
        }

        /// <summary>
        /// True selects the 16x16 cache and false the 32x32 cache. GetImageUris applies the same
        /// rule, so a cache is only ever filled from URIs of its own size.
        /// </summary>
        private ConcurrentDictionary<NdSyncContainerType, BitmapImage> GetImageCache(bool smallIcon)
        {
            if (!smallIcon)
            {
                return imageCache;
            }

            return smallImageCache;
        }

        private Dictionary<NdSyncContainerType, string> GetImageUris(bool smallIcon)
        {
            if (!smallIcon)
            {
                return imageUris;
            }

            return smallImageUris;
        }
            
        /// <summary>
        /// URIs for the 32x32 icons. Any container type missing from this map gets a null image.
        /// </summary>
        private static readonly Dictionary<NdSyncContainerType, string> imageUris = new Dictionary<NdSyncContainerType, string>
        {
            {NdSyncContainerType.Repository, @"pack://application:,,,/ZentaNor;component/Images/Containers/32x32/cabinet.png"},
            {NdSyncContainerType.Filter, @"pack://application:,,,/ZentaNor;component/Images/Containers/32x32/filter.png"},
            {NdSyncContainerType.Folder, @"pack://application:,,,/ZentaNor;component/Images/Containers/32x32/folder.png"},
            {NdSyncContainerType.Cabinet, @"pack://application:,,,/ZentaNor;component/Images/Containers/32x32/repository.png"},
            {NdSyncContainerType.Workspace, @"pack://application:,,,/ZentaNor;component/Images/Containers/32x32/workspace.png"},
            {NdSyncContainerType.CollaborationSpace, @"pack://application:,,,/ZentaNor;component/Images/Containers/32x32/collaboration space.png"}
        };

        private static readonly Dictionary<NdSyncContainerType, string> smallImageUris = new Dictionary<NdSyncContainerType, string>
        {
            {NdSyncContainerType.Repository, @"pack://application:,,,/ZentaNor;component/Images/Containers/16x16/cabinet.png"},
            {NdSyncContainerType.Filter, @"pack://application:,,,/ZentaNor;component/Images/Containers/16x16/filter.png"},
            {NdSyncContainerType.Folder, @"pack://application:,,,/ZentaNor;component/Images/Containers/16x16/folder.png"},
            {NdSyncContainerType.Cabinet, @"pack://application:,,,/ZentaNor;component/Images/Containers/16x16/repository.png"},
            {NdSyncContainerType.Workspace, @"pack://application:,,,/ZentaNor;component/Images/Containers/16x16/workspace.png"},
            {NdSyncContainerType.CollaborationSpace, @"pack://application:,,,/ZentaNor;component/Images/Containers/16x16/collaboration space.png"}
        };

        /// <summary>
        /// Static caches, so every provider instance shares the loaded images for the life of the
        /// process.
        /// </summary>
        private static readonly ConcurrentDictionary<NdSyncContainerType, BitmapImage> imageCache = new ConcurrentDictionary<NdSyncContainerType, BitmapImage>();
        private static readonly ConcurrentDictionary<NdSyncContainerType, BitmapImage> smallImageCache = new ConcurrentDictionary<NdSyncContainerType, BitmapImage>();
    }
}
