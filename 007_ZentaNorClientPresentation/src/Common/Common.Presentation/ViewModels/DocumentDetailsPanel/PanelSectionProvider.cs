/*
 * Builds the ordered list of section view models shown in the details panel, resolving each one
 * through the injection container.
 */
using System.Collections.ObjectModel;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
	public class PanelSectionProvider : IPanelSectionProvider
	{
		private readonly IInjectionContainer injectionContainer;

		public PanelSectionProvider(IInjectionContainer injectionContainer)
		{
			this.injectionContainer = injectionContainer;
		}

		public ObservableCollection<PanelSectionViewModel> GetSections()
		{
			// The order here is the order DetailsPanelViewModel iterates over the sections, and a
			// new collection is built on each call.
			return new ObservableCollection<PanelSectionViewModel>
			{
				(PanelSectionViewModel) injectionContainer.Resolve<ProfileDetailsSectionViewModel>(),
				(PanelSectionViewModel) injectionContainer.Resolve<VersionsSectionViewModel>(),
				(PanelSectionViewModel) injectionContainer.Resolve<DataProtectionSectionViewModel>(),
				(PanelSectionViewModel) injectionContainer.Resolve<DocumentLocationsSectionViewModel>()
			};
		}
	}
}
