// Stand-in for Add-in Express for Outlook under its ObroVik names, the framework that hosts the Outlook add-in's panes
// (forms regions) in Outlook's explorers. Outlook is not here: the form items keep what is set on them and hold the forms
// added for an explorer; no pane is shown. Part 043 holds the source of ADXOlFormsManager (with the rest of that class in
// its ADXOlFormsManager.StandIn.cs, since a partial class cannot span assemblies): it is not declared here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.OL
{
    public enum ADXOlExplorerLayout
    {
        Unknown = 0, FolderView = 1, BottomSubpane = 2, LeftSubpane = 3, RightSubpane = 4, TopSubpane = 5, WebViewPane = 6,
        ReadingPane = 7, BottomNavigationPane = 8, BottomReadingPane = 9, LeftReadingPane = 10, RightReadingPane = 11,
        TopReadingPane = 12, BottomTodoBar = 13, WindowNone = 14, WindowHorizontally = 15, WindowVertically = 16,
        NavigationPane = 17, NormalWide = 18, NormalTask = 19, DockLeft = 100, DockRight = 101, DockTop = 102, DockBottom = 103
    }

    public enum ADXOlInspectorLayout { Unknown, InspectorRegion, BottomSubpane, LeftSubpane, RightSubpane, TopSubpane, CompleteReplacement }

    [Flags]
    public enum ADXOlExplorerItemTypes
    {
        None = 0, olMailItem = 1, olAppointmentItem = 2, olContactItem = 4, olTaskItem = 8, olJournalItem = 16, olNoteItem = 32,
        olPostItem = 64, olDistributionListItem = 128, AllItems = 255
    }

    [Flags]
    public enum ADXOlInspectorItemTypes { None = 0, olMail = 1, olAppointment = 2, olContact = 4, olTask = 8, olJournal = 16, olPost = 32 }

    public enum ADXOlMailPostInspectorType { Unknown, Mail, Post }

    [Flags]
    public enum ADXOlExplorerAllowedDropRegions
    {
        Unknown = 0, FolderView = 1, BottomSubpane = 2, LeftSubpane = 4, RightSubpane = 8, TopSubpane = 16, ReadingPane = 32,
        LeftReadingPane = 64, RightReadingPane = 128, TopReadingPane = 256, BottomReadingPane = 512, BottomNavigationPane = 1024,
        BottomTodoBar = 2048, DockLeft = 4096, DockRight = 8192, DockTop = 16384, DockBottom = 32768
    }

    [Flags]
    public enum ADXOlInspectorAllowedDropRegions { Unknown = 0, InspectorRegion = 1, BottomSubpane = 2, LeftSubpane = 4, RightSubpane = 8, TopSubpane = 16 }

    public enum ADXOlInspectorMode { Compose = 0, Read = 1, Editor = 2 }

    public enum ADXRegionState { Normal = 0, Minimized = 1, Hidden = 2, StateNormal = Normal, StateMinimized = Minimized }

    public enum ADXOlCachingStrategy { None = 0, PerExplorer = 1, OneInstanceForAllFolders = 2 }

    public enum ADXOutlookVersion { Unknown = 0, v2000 = 9, v2002 = 10, v2003 = 11, v2007 = 12, v2010 = 14, v2013 = 15, v2016 = 16 }

    public enum ADXOlReadingPaneLayout { None, Right, Bottom }

    /// <summary>A pane (form region) that Add-in Express shows in an Outlook window.</summary>
    public class ADXOlForm : Form
    {
        public ADXRegionState RegionState { get; set; }
        public bool Active => ContainsFocus;
        public bool IsStandardPaneActive { get; private set; }

        /// <summary>Gives the focus back to Outlook's own pane.</summary>
        public void ActivateStandardPane() => IsStandardPaneActive = true;
    }

    /// <summary>Says where and how the form of a class is shown; holds the forms made for each Outlook explorer.</summary>
    public class ADXOlFormsCollectionItem
    {
        private readonly Dictionary<object, ADXOlForm> forms = new Dictionary<object, ADXOlForm>();

        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlInspectorLayout InspectorLayout { get; set; }
        public ADXOlInspectorMode InspectorMode { get; set; }
        public ADXOlExplorerAllowedDropRegions ExplorerAllowedDropRegions { get; set; }
        public ADXOlInspectorAllowedDropRegions InspectorAllowedDropRegions { get; set; }
        public ADXRegionState DefaultRegionState { get; set; }
        public ADXOlCachingStrategy Cached { get; set; }
        public string FormClassName { get; set; }
        public bool AlwaysShowHeader { get; set; }
        public bool IsDragDropAllowed { get; set; }
        public bool UseOfficeThemeForBackground { get; set; }
        public bool IsMinimizedStateAllowed { get; set; }
        public bool IsHiddenStateAllowed { get; set; }
        public bool IsNormalStateAllowed { get; set; }
        public bool Enabled { get; set; } = true;

        /// <summary>The form shown in the explorer given, or null.</summary>
        public ADXOlForm GetForm(object explorer) => explorer != null && forms.TryGetValue(explorer, out var form) ? form : null;

        public void AddForm(object explorer, ADXOlForm form) => forms[explorer] = form;

    }

    public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem> { }

    public class ADXOlExplorerArguments
    {
        public ADXOlExplorerItemTypes ExplorerItemType { get; set; }
        public IntPtr ExplorerWindowHandle { get; set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception) => Exception = exception;

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public class NavigationPaneShowEventArgs : EventArgs
    {
        public NavigationPaneShowEventArgs(IntPtr explorerWindowHandle) => ExplorerWindowHandle = explorerWindowHandle;

        public IntPtr ExplorerWindowHandle { get; }
    }

    /// <summary>The service an add-in hands to Office for ICustomTaskPaneConsumer, through which Office's task panes are made.</summary>
    public sealed class CTPFactoryGettingTaskPane
    {
        public static CTPFactoryGettingTaskPane Instance { get; } = new CTPFactoryGettingTaskPane();

        private CTPFactoryGettingTaskPane() { }

        /// <summary>The factory Office hands over (an ICTPFactory), once it has.</summary>
        public object Factory { get; set; }
    }
}

namespace ObroVik.Extensions
{
    public enum AdxItemType
    {
        OlUnknown, OfficeTaskPane, Ol10651066, Ol1067, OlAppointment, OlAppointmentInspector, OlContact, OlContactInspector,
        OlDefaultInspector, OlDistributionListInspector, OlFolderList, OlJournal, OlJournalInspector, OlMail, OlMailInspector,
        OlMeetingInspector, OlMobileInspector, OlNavigationPane, OlNote, OlOutlookBar, OlReadingPane, OlReportInspector,
        OlSharingInspector, OlTask, OlTaskInspector, OlTodoBar, OlWebViewPane, OlWordMailInspector
    }

    public enum ADXWindowLayout { Unknown, Client, Left, Right, Top, Bottom, DockLeft, DockRight, DockTop, DockBottom }

    public enum AdxDockPosition { dockLeft, dockTop, dockRight, dockBottom }

    public class DrawArgs : EventArgs
    {
        public DrawArgs(Graphics graphics, Rectangle bounds)
        {
            Graphics = graphics;
            Bounds = bounds;
        }

        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
    }

    public class DrawTextArgs : DrawArgs
    {
        public DrawTextArgs(Graphics graphics, Rectangle bounds, string text) : base(graphics, bounds) => Text = text;

        public string Text { get; set; }
    }

    /// <summary>The control that hosts a pane in an Outlook window, with the pane's header.</summary>
    public class ADXContainerControlOL : Control
    {
        /// <summary>The window (form) the pane is shown in.</summary>
        public Control Owner { get; set; }

        protected virtual void OnInitialized() { }

        protected virtual void OnDrawHeader(DrawArgs e) { }

        protected virtual void OnDrawText(DrawTextArgs e) { }
    }
}

namespace ObroVik.MSO
{
    // Part 043 imports this namespace (Add-in Express's Office core); it uses none of its types.
    internal static class NamespaceOfTheOfficeCore { }
}

namespace ADXEventHelpers
{
    // Part 027 imports this namespace (Add-in Express's event helpers); it uses none of its types.
    internal static class NamespaceOfTheEventHelpers { }
}

namespace ADXOutlookManager
{
    // Part 027 imports this namespace (Add-in Express's Outlook manager); it uses none of its types.
    internal static class NamespaceOfTheOutlookManager { }
}
