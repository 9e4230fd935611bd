/*
 * Wraps a save model for an Outlook message, exposing its document list with change notification
 * and naming the key under which selected-directory validation errors are filed.
 */
using GalaSoft.MvvmLight;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Tools;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Enterprise Library also runs any self-validation methods declared on this type.
    /// </summary>
    [HasSelfValidation]
    public class SaveOutlookModelObserver : SaveModelBaseObserver<SaveOutlookMessageModel>
    {
        public const string SELECTED_DIRECTORY_PROPERTY_NAME = "SelectedDirectory";
        public SaveOutlookModelObserver(SaveOutlookMessageModel saveDtoModel)
            : base(saveDtoModel)
        {
        }

        protected override string GetSelectedDirectoryKey()
        {
            return SELECTED_DIRECTORY_PROPERTY_NAME;
        }

        public IList<IDocument> Documents
        {
            get
            {
                return SaveDtoModel.Documents;
            }
            set
            {
                // Writes through to the wrapped model before notifying, so listeners read the new
                // list.
                SaveDtoModel.Documents = value;
                RaisePropertyChanged(() => Documents);
            }
        }
    }
}
