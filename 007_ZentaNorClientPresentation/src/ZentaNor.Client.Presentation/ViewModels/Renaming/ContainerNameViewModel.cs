/*
 * Checks and submits a new name for a storage container. InitializeContainerData stores the
 * container and passes its current name to UpdateOriginalName. ValidateName cleans and checks the
 * edited Name. RenameItem sends ContainerInfo, OriginalName and Name to the echoing service
 * adapter. InitializeContainerData must run before RenameItem, or ContainerInfo is still null.
 */
namespace ZentaNor.Client.Presentation.ViewModels.Renaming
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive.Concurrency;
	using Common.Contracts.Infrastructure;
	using Common.Contracts.Interfaces;
	using Common.Contracts.Models;
	using Properties;
	using Rest.Contracts.Models;

	public class ContainerNameViewModel : EntryNameViewModel
	{
		private const int MAX_FOLDER_LENGTH = 1000;

		private readonly IMessageProvider messageProvider;
		private readonly IEchoingServiceAdapter echoingServiceAdapter;

		public ContainerNameViewModel(
			IEchoingServiceAdapter echoingServiceAdapter,
			IExceptionLogger exceptionLogger,
			IMessageProvider messageProvider,
			IScheduler asyncSchedulerInstance)
			: base(exceptionLogger, asyncSchedulerInstance)
		{
			this.messageProvider = messageProvider;
			this.echoingServiceAdapter = echoingServiceAdapter;
		}

		public void InitializeContainerData(StorageItemInfo containerInfo)
		{
			ContainerInfo = containerInfo;
			UpdateOriginalName(containerInfo.Name);
		}

		protected override bool ValidateName()
		{
			if (string.IsNullOrWhiteSpace(Name))
			{
				return false;
			}

			// Forbidden characters are shown as an error, then removed by splitting on them and
			// joining the pieces, so "a:b*c" becomes "abc". Validation then goes on with the
			// stripped name.
			if (Name.Any(character => NOT_ALLOWED_CHARACTERS.Contains(character)))
			{
				messageProvider.ShowError(Resources.CharactersArentAllowedInFolderName);

				Name = string.Join(string.Empty, Name.Split(NOT_ALLOWED_CHARACTERS.ToArray()));
				if (string.IsNullOrWhiteSpace(Name))
				{
					return false;
				}
			}

			// The length is checked before trimming, so leading and trailing spaces count toward
			// the 1000-character limit.
			if (Name.Length > MAX_FOLDER_LENGTH)
			{
				messageProvider.ShowError(Resources.MaximumFolderLengthCaption);
				return false;
			}

			Name = Name.Trim();

			return !string.IsNullOrWhiteSpace(Name);
		}

		protected override OperationResult<bool> RenameItem()
		{
			return echoingServiceAdapter.RenameContainer(ContainerInfo, OriginalName, Name);
		}

		private readonly List<char> NOT_ALLOWED_CHARACTERS = new List<char>
			{'\\', '/', ':', '*', '?', '"', '<', '>', '|'};

		public StorageItemInfo ContainerInfo { get; private set; }
	}
}
