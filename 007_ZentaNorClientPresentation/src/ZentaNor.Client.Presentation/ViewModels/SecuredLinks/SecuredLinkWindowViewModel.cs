/*
 * Backs the secured-link dialog. The constructor builds the options view model through the factory
 * and gives it a callback that executes CloseDialogCommand with the supplied parameter. The
 * child's disposal is tied to this dialog. Initialize passes the links to that child and returns
 * its task.
 */
namespace ZentaNor.Client.Presentation.ViewModels.SecuredLinks
{
	using ZentaNor.Client.Common.Extensions;
	using ZentaNor.Client.Presentation.Properties;
	using ReactiveUI;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public class SecuredLinkWindowViewModel : DialogReactiveObject
	{
		private readonly SecuredLinkOptionsViewModel securedLinkOptionsViewModel;
		private string dialogTitle;

		public SecuredLinkWindowViewModel(ViewModelFactory viewModelFactory)
		{
			securedLinkOptionsViewModel = viewModelFactory.CreateSecuredLinkOptionsViewModel(parameter => CloseDialogCommand.Execute(parameter))
				.DisposeWith(this);

			DialogTitle = Resources.SecuredLinkDialogTitle;
		}

		public Task Initialize(List<Common.Contracts.Models.DocumentLinkInfo> links)
		{
			return SecuredLinkOptionsViewModel.SetLinks(links);
		}

		public string DialogTitle
		{
			get => dialogTitle;
			set => this.RaiseAndSetIfChanged(ref dialogTitle, value);
		}

		public SecuredLinkOptionsViewModel SecuredLinkOptionsViewModel => securedLinkOptionsViewModel;
	}
}
