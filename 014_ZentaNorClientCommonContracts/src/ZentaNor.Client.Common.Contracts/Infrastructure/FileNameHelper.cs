using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    [DataContract]
    public abstract class FileNameInfo
    {
        /// <summary>
        /// Gets or sets the document extension.
        /// </summary>
        /// <value>
        /// The extension.
        /// </value>
        [DataMember]
        public virtual string Extension { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        /// <remarks>
        /// Shouldn't contain the file extension and version label (e.g. v.3), but should contain an identifier (e.g. 1601-5172-0892).
        /// </remarks>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// Gets the full file name.
        /// </summary>
        /// <value>
        /// The name with the extension.
        /// </value>
        [IgnoreDataMember]
        public string FileName
        {
            get
            {
                // Always inserts the dot: Name "Report" with Extension "docx" gives "Report.docx",
                // but an empty Extension leaves a trailing dot, as in "Report.".
                return Name + "." + Extension;
            }
        }
    }
}
