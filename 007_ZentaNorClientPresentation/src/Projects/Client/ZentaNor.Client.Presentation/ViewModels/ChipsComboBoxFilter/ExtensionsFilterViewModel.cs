/*
 * Builds the menu for the file-extension chip filter from fixed extension lists, sorting them into
 * exclusive entries and plain value entries. Initialize(bool) must run before BuildMenuItems,
 * because the flag it stores decides which extended entries are added.
 * ShowCollaborationSpacesFilter works only after BuildMenuItems, because that method is what
 * assigns the entry it toggles. Once the menu is built, ExclusiveFiltersMenuItems holds just the
 * entries of the exclusive type, in menu order.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter;

public class ExtensionsFilterViewModel : BaseChipsComboBoxFilterViewModel
{
    /// <summary>
    /// These containers, combined with emailsOnlyFilter, make up the six values of the
    /// documents-only entry.
    /// </summary>
    private readonly List<string> containersOnlyFilter = new() { "ndsq", "ndfld", "ndcs", "ndflt" };
    private readonly List<string> emailsOnlyFilter = new() { "msg", "eml" };
    private readonly List<string> folderssOnlyFilter = new() { "ndfld" };
    private readonly List<string> collaborationSpacesFilter = new() { "ndcs" };
    private readonly List<string> wordDocumentsOnlyFilter = new() { "doc", "docx", "rtf" };
    private readonly List<string> excelDocumentsOnlyFilter = new() { "xls", "xlsx" };
    private readonly List<string> powerPointDocumentsOnlyFilter = new() { "ppt", "pptx" };
    private readonly List<string> wordPerfectDocumentsOnlyFilter = new() { "wpd" };
    private readonly List<string> imagesOnlyFilter = new() { "bmp", "gif", "jpg", "jpeg", "png", "tif", "tiff" };
    private readonly List<string> savedSearchesOnlyFilter = new() { "ndsq" };
    private readonly List<string> emailsAndHtmlFilter = new() { "msg", "eml", "htm" };
    private readonly List<string> portableDocumentsOnlyFilter = new() { "pdf" };
    /// <summary>
    /// Set by Initialize and read by BuildMenuItems.
    /// </summary>
    private bool showExtendedDocumentTypesFilters;
    /// <summary>
    /// Stays null until BuildMenuItems runs, and is kept so the ShowCollaborationSpacesFilter
    /// setter can reach that entry later.
    /// </summary>
    private ChipsComboBoxFilterMenuItem collaborationSpacesExtensionsFilterMenuItem;

    public ExtensionsFilterViewModel(IExceptionLogger logger) : base(logger)
    {
        AllowCustomFilterItems = true;
    }

    public void Initialize(bool extendedDocumentTypesFilters)
    {
        // The base initialization runs first, and only after it is the flag stored for the later
        // build.
        Initialize();
        showExtendedDocumentTypesFilters = extendedDocumentTypesFilters;

        // WhenAnyValue emits the current caption as soon as it is subscribed, so the dropdown is
        // also closed at once during Initialize. Exceptions go to ExceptionLogger, and the
        // subscription is disposed along with this view model.
        NewFilterItem.WhenAnyValue(i => i.FilterItemCaption)
            .SubscribeUISafe(_ =>
            {
                IsDropDownOpened = false; // if we checked filter item, then we should hide The menu
            }, ExceptionLogger)
            .DisposeWith(this);
    }

    /// <summary>
    /// if we use Building in constructor, then "DependencyProperty triggers DLL initialization, which causes exception.
    /// </summary>
    public void BuildMenuItems()
    {
        // Each call replaces the whole list, and the order of the Add calls sets the order of the
        // menu.
        FilterMenuItems = new List<ChipsComboBoxFilterMenuItem>();

        // This is the only entry that passes true for both flags; the other exclusive entries pass
        // false and true.
        FilterMenuItems.Add(CreateFilterMenuItem(Resources.DocumentsOnlyMenuCaption,
            FilterMenuItemType.ExclusiveValuesFilterMenuItem,
            Resources.DocumentsOnlyFilterCaption,
            true,
            true,
            containersOnlyFilter.Concat(emailsOnlyFilter).ToList())
        );

        // With the flag set, the menu has 13 entries: documents, emails only, folders,
        // collaboration spaces, the separator, five document types, saved searches, emails and
        // PDF. Without it, only 5 remain.
        if (showExtendedDocumentTypesFilters)
        {
            FilterMenuItems.Add(CreateFilterMenuItem(Resources.EmailsOnlyMenuCaption,
                FilterMenuItemType.ExclusiveValuesFilterMenuItem,
                Resources.EmailsOnlyFilterCaption,
                false,
                true,
                emailsOnlyFilter)
            );
        }

        FilterMenuItems.Add(CreateFilterMenuItem(Resources.FoldersOnlyMenuCaption,
            FilterMenuItemType.ExclusiveValuesFilterMenuItem,
            Resources.FoldersOnlyMenuCaption,
            false,
            true,
            folderssOnlyFilter)
        );

        // Kept in the field before it is added, so the visibility setter can toggle it later.
        collaborationSpacesExtensionsFilterMenuItem = CreateFilterMenuItem(Resources.CollaborationSpacesOnlyMenuCaption,
            FilterMenuItemType.ExclusiveValuesFilterMenuItem,
            Resources.CollaborationSpacesOnlyMenuCaption,
            false,
            true,
            collaborationSpacesFilter);

        FilterMenuItems.Add(collaborationSpacesExtensionsFilterMenuItem);

        // The SeparatorMenuItem type makes the menu item's constructor start it disabled, and it
        // carries an empty value list.
        FilterMenuItems.Add(CreateFilterMenuItem(Resources.OtherCaption,
            FilterMenuItemType.SeparatorMenuItem,
            new List<string>())
        );

        if (showExtendedDocumentTypesFilters)
        {
            FilterMenuItems.Add(CreateFilterMenuItem(Resources.WordDocumentsMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                wordDocumentsOnlyFilter));

            FilterMenuItems.Add(CreateFilterMenuItem(Resources.ExcelDocumentsMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                excelDocumentsOnlyFilter));

            FilterMenuItems.Add(CreateFilterMenuItem(Resources.PowerPointDocumentsMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                powerPointDocumentsOnlyFilter));

            FilterMenuItems.Add(CreateFilterMenuItem(Resources.WordPerfectMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                wordPerfectDocumentsOnlyFilter));

            FilterMenuItems.Add(CreateFilterMenuItem(Resources.ImageFilesMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                imagesOnlyFilter));
        }

        // Saved searches are always added, and they sit between the two extended blocks.
        FilterMenuItems.Add(CreateFilterMenuItem(Resources.SavedSearchesMenuCaption,
            FilterMenuItemType.ValuesFilterMenuItem,
            savedSearchesOnlyFilter));

        if (showExtendedDocumentTypesFilters)
        {
            FilterMenuItems.Add(CreateFilterMenuItem(Resources.EmailsMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                emailsAndHtmlFilter));

            FilterMenuItems.Add(CreateFilterMenuItem(Resources.PortableDocumentsMenuCaption,
                FilterMenuItemType.ValuesFilterMenuItem,
                portableDocumentsOnlyFilter));
        }

        // This collects 3 exclusive entries, or 4 when the emails-only entry is included.
        ExclusiveFiltersMenuItems = FilterMenuItems.Where(i => i.FilterMenuItemType == FilterMenuItemType.ExclusiveValuesFilterMenuItem).ToList();
    }

    /// <summary>
    /// Write-only. Set it only after BuildMenuItems, because the setter dereferences
    /// collaborationSpacesExtensionsFilterMenuItem.
    /// </summary>
    public bool ShowCollaborationSpacesFilter
    {
        set => collaborationSpacesExtensionsFilterMenuItem.IsVisible = value;
    }
}
