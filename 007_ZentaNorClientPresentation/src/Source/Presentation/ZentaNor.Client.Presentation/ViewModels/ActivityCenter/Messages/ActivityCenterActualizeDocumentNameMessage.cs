using ZentaNor.Client.Presentation.ViewModels.Renaming;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.RenameingMessages
{
    /// <summary>
    /// Обновление отображаемого имени документа.
    /// Могут быть переименованы разные элементы + документ в разных состояниях, поэтому необходимо 
    /// обновлять все записи
    /// </summary>
    public class ActivityCenterActualizeDocumentNameMessage
    {
        /// <summary>
        /// элемент Id переименовываемого документа
        /// используется после переименования/ восстоновления документа из вне
        /// </summary>
        public string DocumentEnvelopeId { get; set; }

        /// <summary>
        /// Новое имя документа
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// Признак того, что идёт переименование документа
        /// </summary>
        public bool IsRenamingInProgress { get; set; }

        /// <summary>
        /// Признак того, что обновлять нужно не только ориг. имя, но и остальные
        /// </summary>
        public bool UpdateOriginalName { get; set; }
    }
}
