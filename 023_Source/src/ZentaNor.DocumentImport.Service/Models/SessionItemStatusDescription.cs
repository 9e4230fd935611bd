/*
 * Groups an import session item's state with its error code and failure details; all are settable
 * and none is validated here.
 */
namespace ZentaNor.DocumentImport.Models
{
    using ZentaNor.DocumentImport.Contracts.Enumerations;
    using ZentaNor.DocumentImport.Contracts.Models;
    
    internal class SessionItemStatusDescription
    {
        public ImportSessionItemState State { get; set; }

        public ErrorCode ErrorCode { get; set; }
        
        public ImportFailureDetails ImportFailureDetails { get; set; }
    }
}
