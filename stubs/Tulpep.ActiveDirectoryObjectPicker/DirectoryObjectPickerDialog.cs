// Stand-in for Tulpep.ActiveDirectoryObjectPicker, the Windows directory object picker dialog that the installer UI opens.
// The Windows dialog is not here: showing it answers Cancel with nothing selected.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    [Flags]
    public enum ObjectTypes { None = 0, Users = 1, Groups = 2, Computers = 4, Contacts = 8, BuiltInGroups = 16, WellKnownPrincipals = 32, ServiceAccounts = 64, All = 127 }

    [Flags]
    public enum Locations { None = 0, LocalComputer = 1, JoinedDomain = 2, EnterpriseDomain = 4, GlobalCatalog = 8, ExternalDomain = 16, Workgroup = 32, UserEntered = 64, All = 127 }

    public class DirectoryObject
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string SchemaClassName { get; set; }
        public string Upn { get; set; }
        public object[] FetchedAttributes { get; set; } = new object[0];
    }

    public class DirectoryObjectPickerDialog : CommonDialog
    {
        public ObjectTypes AllowedObjectTypes { get; set; } = ObjectTypes.All;
        public Locations AllowedLocations { get; set; } = Locations.All;
        public Locations DefaultLocations { get; set; }
        public bool SkipDomainControllerCheck { get; set; }
        public bool MultiSelect { get; set; }
        public List<string> AttributesToFetch { get; } = new List<string>();
        public DirectoryObject SelectedObject => SelectedObjects.Length > 0 ? SelectedObjects[0] : null;
        public DirectoryObject[] SelectedObjects { get; private set; } = new DirectoryObject[0];

        /// <summary>
        /// Clears only the selection in this stub, unlike the library's Reset, which also sets the
        /// allowed and default locations and types, MultiSelect and the other options back to their
        /// defaults.
        /// </summary>
        public override void Reset() => SelectedObjects = new DirectoryObject[0];

        protected override bool RunDialog(IntPtr hwndOwner) => false;
    }
}
