/*
 * Wraps one attachment model as a checkable item. InitializeData must run first: it stores the
 * model and builds the displayed name by joining name and extension with a dot, for example
 * "report" and "pdf" give "report.pdf".
 */
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels;

public class AttachmentToZipViewModel : ReactiveObject
{
	private AttachmentModel attachmentModel;
	private bool            isChecked;

	public void InitializeData(AttachmentModel attachmentModel)
	{
		this.attachmentModel = attachmentModel;
		FullAttachmentName   = string.Join(".", attachmentModel.AttachmentNameWithoutExtension, attachmentModel.AttachmentExtension);
	}

	public AttachmentModel AttachmentModel => attachmentModel;

	public string FullAttachmentName { get; private set; }

	public bool IsChecked
	{
		get => isChecked;
		set => this.RaiseAndSetIfChanged(ref isChecked, value);
	}
}
