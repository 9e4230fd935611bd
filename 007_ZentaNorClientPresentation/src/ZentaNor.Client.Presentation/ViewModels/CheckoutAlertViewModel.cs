using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The alert shown when the document to open is checked out by another user or its version was checked in meanwhile:
    /// the user picks how to obtain it (CheckoutAction), or cancels.
    /// </summary>
    public class CheckoutAlertViewModel : DialogReactiveObject
    {
        public DocumentInfo Document { get; private set; }

        public UserInfo CheckedOutUser { get; private set; }

        public bool CanForceCheckin { get; set; }

        public bool IsTopMost { get; set; }

        public ObtainDocumentMode? CheckoutAction { get; set; }

        public void Init(DocumentInfo document, UserInfo checkedOutUser)
        {
            Document = document;
            CheckedOutUser = checkedOutUser;
            CheckoutAction = null;
        }
    }
}
