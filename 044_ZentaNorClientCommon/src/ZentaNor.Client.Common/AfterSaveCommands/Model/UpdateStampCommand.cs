/*
 * Data-contract command for a stamp update that carries the file name, echo record and
 * conflict-check flag.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class UpdateStampCommand : BaseAfterSaveCommand
    {
        /// <summary>
        /// This field is neither a DataMember nor set by the parameterless constructor.
        /// IsOpeningMode therefore reads false after default construction and is not kept through
        /// serialization.
        /// </summary>
        private readonly bool isOpeningMode;

        public UpdateStampCommand()
        {
        }

        public UpdateStampCommand(string fullFileName, DocumentEchoInfo documentEchoInfo, bool checkStampLocationConflicts, bool isOpeningMode)
        {
            FullFileName = fullFileName;
            DocumentEchoInfo = documentEchoInfo;
            CheckStampLocationConflicts = checkStampLocationConflicts;
            this.isOpeningMode = isOpeningMode;
        }

        [DataMember]
        public bool CheckStampLocationConflicts { get; private set; }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        [DataMember]
        public string FullFileName { get; set; }

        public bool IsOpeningMode => isOpeningMode;
    }
}
