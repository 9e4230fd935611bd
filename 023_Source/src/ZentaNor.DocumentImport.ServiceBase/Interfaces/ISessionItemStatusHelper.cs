/*
 * Contract that turns an import session item's state, error code and error list into one status
 * description, taking into account its parent item, its session and whether it was explicitly
 * canceled.
 */
using System.Collections.Generic;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface ISessionItemStatusHelper
    {
        /// <summary>
        /// The parent state and error code are nullable, so a call can omit parent values.
        /// </summary>
        SessionItemStatusDescription GetSessionItemStatusDescription(ImportEntryState importSessionItemState, ErrorCode importSessionItemErrorCode, IList<ImportError> importSessionItemErrors,
            ImportSessionItemState? parentSessionItemState, ErrorCode? parentSessionItemErrorCode, SessionState sessionState, bool isExplicitlyCanceled);
    }
}
