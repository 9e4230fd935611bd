namespace ZentaNor.Client.WordAddIn
{
    public partial class Ribbon
    {
        private static readonly global::System.Lazy<global::ZentaNor.Decorators.Contract.ITraceLogCallDecorator> ITraceLogCallDecorator;

        /// <summary>The Word add-in, which ThisAddIn hands to its ribbon.</summary>
        public WordAddIn AddIn { get; set; }

        /// <summary>
        /// The ids of the Word ribbon's own controls (WordAddIn invalidates them by the same names).
        /// </summary>
        internal static class RibbonConstants
        {
            internal const string NdCompareGroupId = "NdGroupCompare";
            internal const string NdCompareButtonId = "NdCompareButton";
            internal const string NdSaveAsAttachmentButtonId = "NdSaveDocumentAsAttachment";
            internal const string LoadingLabelId = "LoadingLabel";
        }
    }
}
