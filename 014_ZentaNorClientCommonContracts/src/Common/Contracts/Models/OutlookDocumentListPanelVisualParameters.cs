/*
 * Holds the document list panel's column sizes keyed by standard attribute name, plus a search
 * criteria value. A new instance starts with a fixed size for each of six columns.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class OutlookDocumentListPanelVisualParameters
    {
        public Dictionary<string, int> AttributesColumnSizes { get; set; }

        public int SearchCriteria { get; set; }

        public OutlookDocumentListPanelVisualParameters()
        {
            // Keys are the enum member names produced by ToString, so "Name" maps to 320. A lookup
            // for any column must use that exact spelling.
            AttributesColumnSizes = new Dictionary<string, int>
            {
                {StandartProfileAttributeType.Name.ToString(), 320},
                {StandartProfileAttributeType.Path.ToString(), 100},
                {StandartProfileAttributeType.Versions.ToString(), 44},
                {StandartProfileAttributeType.ModifiedDate.ToString(), 103},
                {StandartProfileAttributeType.DocId.ToString(), 100},
                {StandartProfileAttributeType.DocumentType.ToString(), 100}
            };
        }

        /// <summary>
        /// Each read builds a fresh instance, so changing a returned dictionary never alters later
        /// defaults.
        /// </summary>
        public static OutlookDocumentListPanelVisualParameters DefaultParameters =>
            new OutlookDocumentListPanelVisualParameters();
    }
}
