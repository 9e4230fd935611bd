using System.Collections.Generic;
using System.Text.RegularExpressions;
using ReactiveUI;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    ///. Home section view model item
    /// </summary>
    public class HomeSectionItemViewModel : DocumentListItem
    {
        private bool isExpanded;
        private string header;

        public HomeSectionItemViewModel()
        {
            // Sections start expanded.
            isExpanded = true;
        }

        /// <summary>
        /// Maps reserved section names to localized titles; any other name passes through
        /// unchanged, and a null name makes Regex.IsMatch throw.
        /// </summary>
        private string CheckDefaultSectionNames(string name)
        {
            // Set from the raw name before translation, so the automation id stays stable across
            // languages.
            AutomationId = name;

            // Matches names like "*W3": an asterisk, W, then at least one digit.
            if (Regex.IsMatch(name, @"^\*W\d+"))
            {
                return Resources.FavoriteWorkspaces;
            }
            else if (name.Equals("*"))
            {
                return Resources.FavoriteItems;
            }

            return name;
        }

        /// <summary>
        /// Home section items
        /// </summary>
        public List<EnvelopeListItemViewModel> Items { get; set; }

        /// <summary>
        /// Expanded or collapsed item
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set => this.RaiseAndSetIfChanged(ref isExpanded, value);
        }

        /// <summary>
        /// Home section items can be displayed in two sections below each to each other.
        /// So, each item have two possible <see cref="TargetColumn"/> with are: 1 or 2.
        /// </summary>
        public int TargetColumn { get; set; }

        /// <summary>
        /// Home section item header
        /// </summary>
        public string Header
        {
            get => header;
            // AutomationId is updated even when the translated header is unchanged.
            set => this.RaiseAndSetIfChanged(ref header, CheckDefaultSectionNames(value));
        }
    }
}
