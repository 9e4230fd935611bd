using System.ComponentModel;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// The column a document list is sorted by: its bound property, the server's sort field for it and the direction.
    /// </summary>
    public class GridViewSortСolumnInfo
    {
        public GridViewSortСolumnInfo(string propertyName, int? sortField, ListSortDirection sortDirection)
        {
            PropertyName = propertyName;
            SortField = sortField;
            SortDirection = sortDirection;
        }

        public string PropertyName { get; }

        public int? SortField { get; }

        public ListSortDirection SortDirection { get; }
    }
}
