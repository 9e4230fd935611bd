/*
 * Wraps the document currently open in the client as a single tree node. When children are
 * requested, it fetches the document's details on a background task, using the id and version from
 * the DocumentEchoInfo. It stores the result in CurrentDocumentInfo, derives checkout and short
 * profile attribute data, and returns that one item as the only child. The displayed name starts
 * as a localized title and can be changed later through SetName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Client;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class CurrentDocumentItemViewModel : ItemViewModel
    {
        private const string ID = "CurrentDocumentItemViewModel";
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly DocumentEchoInfo documentEchoInfo;
        private string name = Resources.CurrentDocumentTitle;

        public CurrentDocumentItemViewModel(IUnityContainer container, INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper, DocumentEchoInfo documentEchoInfo, bool ignoreDocumentExtensionForSaveType = false)
            : base(container, adapter, null, null, false)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
            this.documentEchoInfo = documentEchoInfo;

            IgnoreDocumentExtensionForSaveType = ignoreDocumentExtensionForSaveType;
        }

        protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
        {
            return taskFactoryHelper.StartNew(() =>
            {
                CurrentDocumentInfo = adapter.GetDocumentInfo(documentEchoInfo.Id, documentEchoInfo.Version).ToResult(null);
                // If the lookup gives no result, the task yields null instead of an empty list,
                // and CurrentDocumentInfo is left null for callers to check.
                if (CurrentDocumentInfo == null)
                {
                    return null;
                }

                // Marks the document as checked out by the current user only when the echo info's
                // user id equals the checkout user id.
                CurrentDocumentInfo.SelfCheckedout = documentEchoInfo.UserId == CurrentDocumentInfo.CheckedoutByUserId;
                CurrentDocumentInfo.ProfileAttributesShort = CurrentDocumentInfo.ProfileAttributes.Select(attribute => new ProfileAttributeShort
                {
                    Id = attribute.Id,
                    Value = attribute.LookupValue.NullCheck(lookupValue => lookupValue.Key) ?? attribute.Value,
                    Description = attribute.LookupValue.NullCheck(lookupValue => lookupValue.Description)
                }).ToList();

                return new List<StorageItemInfo> { CurrentDocumentInfo };
            });
        }

        protected override System.Windows.Media.Imaging.BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Id => ID;
        public override string Name => name;
        public void SetName(string value)
        {
            this.RaiseAndSetIfChanged(ref name, value, nameof(Name));
        }

        public DocumentInfo CurrentDocumentInfo { get; private set; }
        public bool IgnoreDocumentExtensionForSaveType { get; set; }
    }
}
