/*
 * A view model that reports errors through IDataErrorInfo and registers child validated view
 * models. It exposes overall validity and a switch for displaying errors.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public interface IValidatedViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        void RegisterChildValidatedViewModels(IEnumerable<IValidatedViewModel> viewModels);
        bool IsValid { get; }
        bool DisplayErrors { get; set; }
    }
}
