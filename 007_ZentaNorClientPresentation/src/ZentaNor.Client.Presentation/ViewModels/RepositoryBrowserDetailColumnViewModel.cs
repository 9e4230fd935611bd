using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// A column of the document list's detail view: a profile attribute or standard column, the server's sort field for
    /// it, and its width (kept by column name between sessions).
    /// </summary>
    public class RepositoryBrowserDetailColumnViewModel : ReactiveObject
    {
        public const double DefaultWidth = 120;

        private double width;

        public RepositoryBrowserDetailColumnViewModel(CustomProfileColumnInfo columnInfo, IDictionary<string, int> columnSizes)
        {
            ColumnInfo = columnInfo;
            width = columnSizes != null && columnSizes.TryGetValue(Key, out var savedWidth) && savedWidth > 0 ? savedWidth : DefaultWidth;
        }

        public CustomProfileColumnInfo ColumnInfo { get; }

        /// <summary>Gets the name the column's width is kept under.</summary>
        public string Key => ColumnInfo.CustomProfileAttrbiuteId?.ToString() ?? ColumnInfo.StandartProfileAttributeType?.ToString() ?? ColumnInfo.DisplayName;

        public string Header => ColumnInfo.DisplayName;

        public int? SortField => ColumnInfo.SortingField;

        public double Width
        {
            get { return width; }
            set { this.RaiseAndSetIfChanged(ref width, value); }
        }
    }
}
