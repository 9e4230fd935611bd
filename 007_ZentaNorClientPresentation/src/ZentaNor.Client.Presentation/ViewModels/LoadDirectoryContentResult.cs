using System;
using System.Collections.Generic;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// What loading a location's content gives the document list: its items and columns, how to ask for access when the
    /// items cannot be seen, or why the loading failed.
    /// </summary>
    public class LoadDirectoryContentResult
    {
        /// <summary>Gets or sets whether the items are the next portion of a list already shown (else a new list).</summary>
        public bool IsResultOfLoadingNewPortionOfItems { get; set; }

        public List<DirectoryContentItemViewModel> ContentItems { get; set; }

        public List<RepositoryBrowserDetailColumnViewModel> ColumnsToShowForDirectory { get; set; }

        public GrantAccessRequestInfo GrantAccessRequestInfo { get; set; }

        public Exception LoadingException { get; set; }
    }
}
