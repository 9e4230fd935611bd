/*
 * Builds a serializable exception summary holding the type name, the HResult as text and the stack
 * trace. Inner exceptions are nested recursively, and the exception message text is not copied.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class ExceptionInfo
    {
        public ExceptionInfo()
        {
        }

        /// <summary>
        /// Follows the InnerException chain to any depth, and a null ex throws at the first line.
        /// HResult becomes a decimal string; for example, -5 becomes "-5".
        /// </summary>
        public ExceptionInfo(Exception ex)
        {
            this.ExceptionType = ex.GetType().ToString();
            this.HResult = ex.HResult.ToString();
            this.StackTrace = ex.StackTrace;
            if(ex.InnerException != null)
            {
                this.InnerException = new ExceptionInfo(ex.InnerException);
            }
        }

        [DataMember(Name ="ExceptionType")]
        public string ExceptionType { get; set; }

        [DataMember(Name = "HResult")]
        public string HResult { get; set; }

        [DataMember(Name = "StackTrace")]
        public string StackTrace { get; set; }

        [DataMember(Name = "InnerException")]
        public ExceptionInfo InnerException { get; set; }
    }
}
