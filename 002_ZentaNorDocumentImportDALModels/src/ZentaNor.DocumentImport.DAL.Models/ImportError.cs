/*
 * Plain record of a failure, copying an exception's message, stack trace and source into strings.
 */
using System;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class ImportError
    {
        public ImportError()
        {
            
        }
        /// <summary>
        /// Reads ex directly, so a null ex throws.
        /// </summary>
        public ImportError(Exception ex)
        {
            Message = ex.Message;
            StackTrace = ex.StackTrace;
            Source = ex.Source;
        }
        public string Message { get; set; }

        public string Source { get; set; }

        public string StackTrace { get; set; }
    }
}
