/*
 * Keeps a numeric attribute id and the inherited string Id in step, so setting either updates the
 * other and raises a change for Id.
 */
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    /// <summary>
    /// Profile attribute view model.
    /// </summary>
    public class ProfileDetailsProfileAttributeItemViewModel : ProfileDetailsDocumentAttributeItemViewModel
    {
        private int attributeId;

        public int AttributeId
        {
            get { return attributeId; }
            set
            {
                attributeId = value;
                id = attributeId.ToString();
                this.RaisePropertyChanged(nameof(Id));
            }
        }

        public override string Id
        {
            get { return id; }
            set
            {
                // int.Parse throws on null or non-numeric text before id is assigned, so Id keeps
                // its old value then.
                attributeId = int.Parse(value);
                this.RaiseAndSetIfChanged(ref id, value);
            }
        }
    }
}
