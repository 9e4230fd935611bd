/*
 * Represents one node of a document's locations tree as a row in a flat list. The row's nesting
 * level is counted from its parent chain, and its automation id joins the ids along that chain
 * with '>'.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentLocation
{
    public class DocumentLocationItemViewModel : ViewModelReactiveObject
    {
        private LocationsTree model;
        private DocumentLocationItemViewModel parent;
        private readonly Lazy<BitmapSource> image;
        
        public DocumentLocationItemViewModel()
        {
            // The image is resolved once, on first read, from the model type at that time, so
            // Initialize must run before Image is read.
            image = new Lazy<BitmapSource>(() => NdImageProvider.GetImage(model.Type));
        }

        public virtual void Initialize(LocationsTree model, DocumentLocationItemViewModel parent)
        {
            this.model = model;
            this.parent = parent;
        }

        public LocationsTree Model
        {
            get => model;
            set => model = value;
        }

        public string Name => model?.Name;
        public string ToolTipText => model?.Name;
        public BitmapSource Image => image.Value;
        /// <summary>
        /// Each read walks up the parent chain; for example, a root is level 0 and its grandchild
        /// is level 2.
        /// </summary>
        public int Level => parent != null ? parent.Level + 1 : 0;
        public int Indent => 19;
        /// <summary>
        /// Repository nodes and rows without a model are shown disabled.
        /// </summary>
        public bool Enabled => model != null && model.Type != StorageItemType.Repository;

        public string AutomationId => parent == null ? Model?.Id : $"{parent.AutomationId}>{Model?.Id}";
    }
}
