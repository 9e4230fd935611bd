using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The window that tells which e-mails failed to be filed from Outlook, by location, and why.
    /// </summary>
    public class SaveOutlookErrorViewModel : ViewModelReactiveObject
    {
        public List<UploadErrorModel> UploadErrors { get; private set; } = new List<UploadErrorModel>();

        public int FailedDocumentsCount => UploadErrors.Sum(error => error?.DocumentErrors?.Count ?? 0);

        public void Initialize(List<UploadErrorModel> uploadErrors)
        {
            UploadErrors = uploadErrors ?? new List<UploadErrorModel>();
            this.RaisePropertyChanged(nameof(UploadErrors));
            this.RaisePropertyChanged(nameof(FailedDocumentsCount));
        }
    }
}
