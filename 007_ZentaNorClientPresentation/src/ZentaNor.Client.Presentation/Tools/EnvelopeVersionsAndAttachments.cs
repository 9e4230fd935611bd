/*
 * Holds a version collection and an attachment collection together as one value; the constructor
 * stores the references as passed, and only it can set them.
 */
namespace ZentaNor.Client.Presentation.Tools
{
	public class EnvelopeVersionsAndAttachments
	{
		public EnvelopeVersionsAndAttachments(MtObservableCollection<ViewModels.VersionItemViewModel> versions,
			MtObservableCollection<ViewModels.AttachmentItemViewModel> attachments)
		{
			Versions = versions;
			Attachments = attachments;
		}

		public MtObservableCollection<ViewModels.VersionItemViewModel> Versions { get; private set; }
		public MtObservableCollection<ViewModels.AttachmentItemViewModel> Attachments { get; private set; }
	}
}
