/*
 * Wraps a DocumentAttachment for display in a directory list, exposing its name, extension and
 * description. Checking or unchecking the item also focuses and selects it.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class AttachmentItemViewModel : BaseListItemViewModel
	{
		private readonly DocumentAttachment attachmentItem;

		public string FileItemId { get; set; }

		public string FileItemIdentifier { get; set; }

		public DocumentAttachment AttachmentItem => attachmentItem;

		public string Description => attachmentItem.Description;

		public override string Extension => attachmentItem.Ext;

		public string Title => string.Format(Resources.AttachmentTitleFormat, attachmentItem.Name, attachmentItem.Ext);

		/// <summary>
		/// A null FileItemIdentifier becomes an empty string in the concatenation. For example,
		/// identifier F1 and attachment ID 7 give "AttachmentItem_F1_7".
		/// </summary>
		public override string AutomationId => "AttachmentItem_" + FileItemIdentifier + "_" + AttachmentItem.Id;

		public AttachmentItemViewModel(DocumentAttachment model, IExceptionLogger exceptionLogger, string documentTypeFilter)
			: base(documentTypeFilter, model.Ext)
		{
			attachmentItem = model;
			// Skip(1) drops the value WhenAnyValue emits on subscription, so only later changes to
			// IsChecked move focus and selection. The exceptionLogger is passed along for failures
			// in the handler.
			this.WhenAnyValue((AttachmentItemViewModel i) => i.IsChecked).Skip(1).SubscribeUISafe(delegate
			{
				IsFocused = true;
				IsSelected = true;
			}, exceptionLogger);
		}
	}
}
