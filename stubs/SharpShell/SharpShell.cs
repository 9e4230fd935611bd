// Stand-in for SharpShell, the framework through which Explorer (the host) loads the ndSync shell extensions: the bases of
// the icon overlay and context menu handlers and the attributes the handlers carry. Explorer is not here: nothing registers
// or calls the handlers; a host sets SelectedItemPaths and calls the members the handlers override.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SharpShell.Attributes
{
    /// <summary>The name Explorer shows for a shell extension.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName) => DisplayName = displayName;

        public string DisplayName { get; }
    }

    /// <summary>The kind of shell items a shell extension is registered for.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType, params string[] associations)
        {
            AssociationType = associationType;
            Associations = associations;
        }

        public AssociationType AssociationType { get; }
        public IEnumerable<string> Associations { get; }
    }

    public enum AssociationType { None, FileExtension, ClassOfExtension, Class, AllFiles, Directory, Drive, UnknownFiles, AllFilesAndFolders }
}

namespace SharpShell.Interop
{
    [Flags]
    public enum FILE_ATTRIBUTE : uint
    {
        FILE_ATTRIBUTE_READONLY = 0x1,
        FILE_ATTRIBUTE_HIDDEN = 0x2,
        FILE_ATTRIBUTE_SYSTEM = 0x4,
        FILE_ATTRIBUTE_DIRECTORY = 0x10,
        FILE_ATTRIBUTE_ARCHIVE = 0x20,
        FILE_ATTRIBUTE_NORMAL = 0x80
    }
}

namespace SharpShell.SharpIconOverlayHandler
{
    /// <summary>An icon overlay handler: Explorer asks it whether to draw its overlay on an item, and with what priority.</summary>
    public abstract class SharpIconOverlayHandler
    {
        protected abstract bool CanShowOverlay(string path, Interop.FILE_ATTRIBUTE attributes);

        protected abstract Icon GetOverlayIcon();

        protected abstract int GetPriority();
    }
}

namespace SharpShell.SharpContextMenu
{
    /// <summary>A context menu handler: Explorer gives it the selected items and shows the menu it makes.</summary>
    public abstract class SharpContextMenu
    {
        public IEnumerable<string> SelectedItemPaths { get; set; } = new string[0];

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();
    }
}
