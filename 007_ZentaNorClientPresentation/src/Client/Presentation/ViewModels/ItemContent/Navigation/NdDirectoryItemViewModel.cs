/*
 * Directory entry in navigation: icons come from NdImageProvider by the model's item type, and the
 * name comes from the model read as FileNameInfo.
 */
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation {
    public class NdDirectoryItemViewModel : ItemViewModel {
        public NdDirectoryItemViewModel() :
            base(true, false) {
        }

        protected override BitmapSource CreateImage(bool smallIcon) {
            return NdImageProvider.GetImage(Model.ItemType, smallIcon);
        }

        [NotNull]
        public override string Name { get { return ((FileNameInfo)Model).Name; } }

        public override bool AllowSearchWithinContainer { get { return true; } }

        #region Object Overrides
        private const string STRING_REPRESENTATION = "{0}{1}";
        /// <summary>
        /// Joins item type and name with no separator, so a type Dir with name Docs gives DirDocs.
        /// </summary>
        public override string ToString() {
            return string.Format(
                         STRING_REPRESENTATION,
                         Model.ItemType,
                         Name);
        }
        #endregion
    }
}
