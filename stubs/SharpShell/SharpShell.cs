// Stand-in for SharpShell, the framework through which Explorer (the host) loads the ndSync shell extensions: the bases of
// the icon overlay and context menu handlers, the attributes the handlers carry, and the entry points through which Explorer
// calls a handler (each hands on to the handler's own members). Explorer is not here: nothing registers the handlers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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

    [Flags]
    public enum ISIOI : uint
    {
        ISIOI_ICONFILE = 0x1,
        ISIOI_ICONINDEX = 0x2
    }

    /// <summary>What Explorer asks an icon overlay handler: is an item a member of the overlay (S_OK 0, else S_FALSE 1),
    /// which icon file shows it, with what priority (0 highest to 100).</summary>
    public interface IShellIconOverlayIdentifier
    {
        int IsMemberOf(string pwszPath, FILE_ATTRIBUTE dwAttrib);

        int GetOverlayInfo(out string iconFile, out int pIndex, out ISIOI pdwFlags);

        int GetPriority(out int pPriority);
    }

    /// <summary>How Explorer hands a shell extension the selected items: a data object holding their paths as a file drop.</summary>
    public interface IShellExtInit
    {
        int Initialize(IntPtr pidlFolder, IDataObject pDataObj);
    }

    /// <summary>How Explorer asks a context menu handler for its items: it adds them to Explorer's menu at indexMenu and
    /// returns how many it added (0: no menu).</summary>
    public interface IContextMenu
    {
        int QueryContextMenu(ToolStrip hMenu, int indexMenu);
    }
}

namespace SharpShell.SharpIconOverlayHandler
{
    /// <summary>An icon overlay handler: Explorer asks it whether to draw its overlay on an item, and with what priority.</summary>
    public abstract class SharpIconOverlayHandler : Interop.IShellIconOverlayIdentifier
    {
        int Interop.IShellIconOverlayIdentifier.IsMemberOf(string pwszPath, Interop.FILE_ATTRIBUTE dwAttrib) =>
            CanShowOverlay(pwszPath, dwAttrib) ? 0 : 1;

        int Interop.IShellIconOverlayIdentifier.GetOverlayInfo(out string iconFile, out int pIndex, out Interop.ISIOI pdwFlags)
        {
            // Explorer takes the overlay from an icon file: the handler's icon is written to one in the temp folder.
            iconFile = Path.Combine(Path.GetTempPath(), GetType().FullName + ".ico");
            using (var file = File.Create(iconFile))
            {
                GetOverlayIcon().Save(file);
            }
            pIndex = 0;
            pdwFlags = Interop.ISIOI.ISIOI_ICONFILE;
            return 0;
        }

        int Interop.IShellIconOverlayIdentifier.GetPriority(out int pPriority)
        {
            pPriority = Math.Max(0, Math.Min(100, GetPriority()));
            return 0;
        }

        protected abstract bool CanShowOverlay(string path, Interop.FILE_ATTRIBUTE attributes);

        protected abstract Icon GetOverlayIcon();

        protected abstract int GetPriority();
    }
}

namespace SharpShell.SharpContextMenu
{
    /// <summary>A context menu handler: Explorer gives it the selected items and shows the menu it makes.</summary>
    public abstract class SharpContextMenu : Interop.IShellExtInit, Interop.IContextMenu
    {
        public IEnumerable<string> SelectedItemPaths { get; private set; } = new string[0];

        int Interop.IShellExtInit.Initialize(IntPtr pidlFolder, IDataObject pDataObj)
        {
            SelectedItemPaths = (string[])pDataObj?.GetData(DataFormats.FileDrop) ?? new string[0];
            return 0;
        }

        int Interop.IContextMenu.QueryContextMenu(ToolStrip hMenu, int indexMenu)
        {
            if (!CanShowMenu())
            {
                return 0;
            }
            var items = CreateMenu().Items.Cast<ToolStripItem>().ToArray();
            for (var i = 0; i < items.Length; i++)
            {
                hMenu.Items.Insert(indexMenu + i, items[i]);
            }
            return items.Length;
        }

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();
    }
}
