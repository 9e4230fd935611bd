/*
 * One profile attribute held in a session's ProfileAttributes list, with its name, display
 * strings, typed value and attribute type. It also carries flags and limits (MaxLength,
 * ForceUppercase, DefaultToCurrentDate, AppendLocalPath, SendToServer) for handling the value.
 * This class checks none of them, including MaxLength against ValueString.
 */
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class DocumentImportProfileAttribute
    {
        public string ValueString { get; set; }

        public string DescriptionString { get; set; }

        public string Name { get; set; }

        public NdDocumentAttribute Value { get; set; }

        public bool AppendLocalPath { get; set; }

        public bool SendToServer { get; set; }

        public NdAttributeType Type { get; set; }

        public bool DefaultToCurrentDate { get; set; }

        public int MaxLength { get; set; }

        public bool ForceUppercase { get; set; }
    }
}
