/*
 * Keeps a summary text of how many of a document's versions and attachments are checked. Assigning
 * Versions or Attachments through their properties fires the constructor's subscriptions, which
 * hook the IsChecked change of each item in the new collection. Every check toggle then rebuilds
 * the summary text and marks the toggled item focused and selected.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class DocumentVersionsAndAttachmentsViewModel : ReactiveObject
	{
		private FileItemViewModel document;
		private string selectedVersionsAndAttachmentsText;
		private MultiCheckedCollectionViewModel versions;
		private MultiCheckedCollectionViewModel attachments;

		public FileItemViewModel Document
		{
			get => document;
			set => this.RaiseAndSetIfChanged(ref document, value);
		}

		public MultiCheckedCollectionViewModel Versions
		{
			get => versions;
			set => this.RaiseAndSetIfChanged(ref versions, value);
		}

		public MultiCheckedCollectionViewModel Attachments
		{
			get => attachments;
			set => this.RaiseAndSetIfChanged(ref attachments, value);
		}

		public string SelectedVersionsAndAttachmentsText
		{
			get => selectedVersionsAndAttachmentsText;
			set => this.RaiseAndSetIfChanged(ref selectedVersionsAndAttachmentsText, value);
		}

		public string AutomationId => Document.Identifier + "_DocumentItem";

		public DocumentVersionsAndAttachmentsViewModel(FileItemViewModel document, IExceptionLogger exceptionLogger)
		{
			// Assigned to the field directly, so no property change is raised while constructing.
			this.document = document;

			// Only items present when the collection is assigned are hooked; assigning the backing
			// fields directly would skip this wiring.
			this.ObservableForProperty(i => i.Versions)
				.Select(versions => versions.Value)
				.SubscribeUISafe((versions) =>
				{
					RegisterChecking(versions.Items, exceptionLogger);
				}, exceptionLogger);

			this.ObservableForProperty(i => i.Attachments)
				.Select(attachments => attachments.Value)
				.SubscribeUISafe((attachments) =>
				{
					RegisterChecking(attachments.Items, exceptionLogger);
				}, exceptionLogger);
		}

		private void SetSelectedVersionsAndAttachmentsText()
		{
			// A null collection is counted as 0 through the fallback argument.
			var versionsCount = Versions.NullCheck(v => v.Items.Count(ver => ver.IsChecked), 0);
			var attachmentsCount = Attachments.NullCheck(a => a.Items.Count(attach => attach.IsChecked), 0);

			// With nothing checked, the summary is cleared rather than formatted.
			if (versionsCount == 0 && attachmentsCount == 0)
			{
				SelectedVersionsAndAttachmentsText = string.Empty;
				return;
			}

			// For example, 2 checked versions pass 2 and PluralEnd to VersionsCountFormat, while 1
			// passes an empty suffix.
			var versionsFormattedText = versionsCount == 0
				? string.Empty
				: string.Format(Resources.VersionsCountFormat, versionsCount, versionsCount > 1 ? Resources.PluralEnd : string.Empty);

			var attachmentsFormattedText = attachmentsCount == 0
				? string.Empty
				: string.Format(Resources.AttachmentsCountFormat, attachmentsCount, attachmentsCount > 1 ? Resources.PluralEnd : string.Empty);

			// The ampersand separator appears only when both counts are non-zero, so a single part
			// never gets a dangling joiner.
			SelectedVersionsAndAttachmentsText = string.Format(
					Resources.SelectedVersionsAndAttachmentsCountFormat,
			versionsFormattedText,
			versionsCount != 0 && attachmentsCount != 0 ? Resources.AmpersandWithSpaces : string.Empty,
			attachmentsFormattedText);
		}

		private void RegisterChecking(IEnumerable<BaseListItemViewModel> items, IExceptionLogger exceptionLogger)
		{
			foreach (var item in items)
			{
				item
				.ObservableForProperty(i => i.IsChecked)
				.SubscribeUISafe(change =>
				{
					// The text is recomputed from all items, not just the one that changed.
					SetSelectedVersionsAndAttachmentsText();

					change.Sender.IsFocused = true;
					change.Sender.IsSelected = true;
				}, exceptionLogger);
			}
		}
	}
}
