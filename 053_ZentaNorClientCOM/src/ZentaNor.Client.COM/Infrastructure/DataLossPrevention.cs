/*
 * Gives COM clients the rules for a document, looked up by its id through the implementation
 * object. This wrapper has no event source and is given no sign-in context.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("2A4E3030-7D2D-45E2-8EFC-979A4F25EFDB")]
    [ProgId("ZentaNor.DataLossPrevention")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DataLossPrevention : StandardOleMarshalObject, IDataLossPrevention
    {
        [ComVisible(false)]
        public IDataLossPreventionImpl DataLossPreventionImpl { get; set; }

        public DataLossPrevention(IDataLossPreventionImpl dataLossPreventionImpl)
        {
            DataLossPreventionImpl = dataLossPreventionImpl;
        }

        /// <summary>
        /// The document id goes on unchanged; empty or unknown ids are left to the implementation.
        /// </summary>
        public IDlpRules GetRules(string documentId)
        {
            return DataLossPreventionImpl.GetRules(documentId);
        }
    }
}
