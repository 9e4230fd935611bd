/*
 * Presents a cabinet node in navigation: its icon comes from the model's item type, its name is
 * read from the model, and search within it is allowed.
 */
using System.Windows.Media.Imaging;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class CabinetItemViewModel : NdContainerItemViewModel
    {
        private const string STRING_REPRESENTATION = "{0}{1}";

        public CabinetItemViewModel()
            : base(true) { }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return NdImageProvider.GetImage(Model.ItemType, smallIcon);
        }
        
        /// <summary>
        /// Model must be a FileNameInfo; any other model type throws InvalidCastException here.
        /// </summary>
        public override string Name => ((FileNameInfo)this.Model).Name;

        public override bool AllowSearchWithinContainer => true;

        /// <summary>
        /// Joins item type and name with no separator, so an item type whose string form is "X" and
        /// the name "Legal" give "XLegal".
        /// </summary>
        public override string ToString()
        {
            return string.Format(STRING_REPRESENTATION, Model.ItemType, Name);
        }
    }
}
