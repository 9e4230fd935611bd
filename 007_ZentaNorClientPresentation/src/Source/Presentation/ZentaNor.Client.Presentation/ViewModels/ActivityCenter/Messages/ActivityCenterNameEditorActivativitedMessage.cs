using ZentaNor.Client.Presentation.ViewModels.Renaming;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.RenameingMessages
{
    /// <summary>
    /// Запрос на переименование документа 
    /// </summary>
    public class ActivityCenterNameEditorActivativitedMessage
    {
        /// <summary>
        /// вьюмодель редактирования имени
        /// </summary>
        public EntryNameViewModel NameEditorViewModel { get; set; }
    }
}
