/*
 * Holds the attribute values kept from a suggested recent location and derives two read-only
 * properties from them on the main-thread scheduler: whether the attributes panel is enabled, and
 * a tooltip listing one attribute per line. The filing view model writes the values, the suggested
 * location and the template flag. It reads DoesCabinetHaveOnlyWorkspaceBasedAttributes to suppress
 * suggestions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels {
    public class WorkspaceRetainedAttributesViewModel : ReactiveObject {
        #region Private fields

        private List<ProfileAttributeValue> retainedAttributeValues;
        private readonly ObservableAsPropertyHelper<bool> isAttributesPanelEnabled;
        private bool isEditTemplateEnabled;
        private readonly ObservableAsPropertyHelper<string> retainedAttributesTooltip;
        private bool doesCabinethasOnlyWorkspaceBasedAttributes;
        #endregion

        #region CstorOverlord
        public WorkspaceRetainedAttributesViewModel() {
            RetainedAttributeValues = new List<ProfileAttributeValue>();
            // True only for a non-null, non-empty list; it starts false because the constructor
            // first sets an empty list.
            isAttributesPanelEnabled = this.WhenAnyValue(vm => vm.RetainedAttributeValues)
                .Select(values => values?.Any()==true).ToProperty(this, vm => vm.IsAttributesPanelEnabled, scheduler: RxApp.MainThreadScheduler);

            // Null or empty lists are filtered out, so the tooltip keeps its last text; before any
            // values arrive it is null.
            retainedAttributesTooltip = this.WhenAnyValue(vm => vm.RetainedAttributeValues)
                .Where(values => values?.Any() == true)
                .Select(values =>
                    string.Join(Environment.NewLine, RetainedAttributeValues.Select(attribute => attribute.GetTextRepresentation(true))))
                .ToProperty(this, vm => vm.RetainedAttributesTooltip, scheduler: RxApp.MainThreadScheduler);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// A change is detected by reference, so edits to the same list instance update neither
        /// derived property; assign a new list instead.
        /// </summary>
        public List<ProfileAttributeValue> RetainedAttributeValues {
            get => retainedAttributeValues;
            set => this.RaiseAndSetIfChanged(ref retainedAttributeValues, value);
        }
        public bool IsAttributesPanelEnabled => isAttributesPanelEnabled.Value;
        /// <summary>
        /// Plain property that raises no change notification.
        /// </summary>
        public RecentLocationStorageInfo? RetainedRecentLocationStorageInfo { get; set; }

        public bool IsEditTemplateEnabled {
            get => isEditTemplateEnabled;
            set => this.RaiseAndSetIfChanged(ref isEditTemplateEnabled, value);
        }

        public string RetainedAttributesTooltip => retainedAttributesTooltip.Value;
        public bool DoesCabinetHaveOnlyWorkspaceBasedAttributes {
            get => doesCabinethasOnlyWorkspaceBasedAttributes;
            set => this.RaiseAndSetIfChanged(ref doesCabinethasOnlyWorkspaceBasedAttributes, value);
        }
        #endregion
    }
}
