/*
 * Puts Deny access rules for the World SID on a directory's ACL, takes them off again, and detects
 * the default lock pattern. The rules a lock adds depend on the container type. Unlocking builds
 * the same rules for the same type, so it removes only what a lock of that type added. The lock
 * check recognises only the two-rule default pattern used for a null or unlisted container type.
 */
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using JetBrains.Annotations;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Helpers
{
	public class DirectoryAccessManager
	{
		/// <summary>
		/// Allows to prohibit directory updates/deletes for different roles by adding some restriction rules on directory level.
		/// </summary>
		public static void LockDirectory([NotNull] string fullFolderPath, NdSyncContainerType? containerType = null)
		{
			// The ACL is read, changed in memory and then written back by SetAccessControl at the
			// end, so nothing takes effect before that call.
			var directoryInfo = new System.IO.DirectoryInfo(fullFolderPath);
			var directorySecurity = directoryInfo.GetAccessControl();
			// The World SID is the Everyone group, so the deny applies to every account, the
			// current one included.
			var securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			// Filter and CollaborationSpace block only deleting the folder itself. Workspace
			// denies WriteData, which on a directory is the right to create files in it.
			switch (containerType)
			{
				case NdSyncContainerType.Filter:
					directorySecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.Delete, AccessControlType.Deny));
					break;
				case NdSyncContainerType.Workspace:
					directorySecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.WriteData, AccessControlType.Deny));
					break;
				case NdSyncContainerType.CollaborationSpace:
					directorySecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.Delete, AccessControlType.Deny));
					break;
				// A null or unlisted type denies all write rights on the folder. It also denies
				// deleting the folder or its contents, and immediate children inherit that rule
				// without passing it further down (NoPropagateInherit).
				default:
					directorySecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.Write, AccessControlType.Deny));
					directorySecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.DeleteSubdirectoriesAndFiles | FileSystemRights.Delete, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Deny));
					break;
			}
			directoryInfo.SetAccessControl(directorySecurity);
		}

		/// <summary>
		/// Allows to remove add/delete/updates directory restriction.
		/// </summary>
		public static void UnlockDirectory([NotNull] string fullFolderPath, NdSyncContainerType? containerType = null)
		{
			var directoryInfo = new System.IO.DirectoryInfo(fullFolderPath);
			var directorySecurity = directoryInfo.GetAccessControl();
			var securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			// Each case must build exactly the rule LockDirectory added for that type, or
			// RemoveAccessRule will not match it and the deny stays.
			switch (containerType)
			{
				case NdSyncContainerType.Filter:
					directorySecurity.RemoveAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.Delete, AccessControlType.Deny));
					break;
				case NdSyncContainerType.Workspace:
					directorySecurity.RemoveAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.WriteData, AccessControlType.Deny));
					break;
				case NdSyncContainerType.CollaborationSpace:
					directorySecurity.RemoveAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.Delete, AccessControlType.Deny));
					break;
				default:
					directorySecurity.RemoveAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.Write, AccessControlType.Deny));
					directorySecurity.RemoveAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.DeleteSubdirectoriesAndFiles | FileSystemRights.Delete, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Deny));
					break;
			}
			directoryInfo.SetAccessControl(directorySecurity);
		}

		/// <summary>
		/// Returns true if there is restriction rule for folder delete/update, false otherwise.
		/// </summary>
		public static bool IsFolderLockedByNdSync([NotNull] string folderPath)
		{
			var directoryInfo = new System.IO.DirectoryInfo(folderPath);
			// Reads both explicit and inherited rules, with identities given as SIDs.
			var rules = directoryInfo.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
			var accessRules = new FileSystemAccessRule[rules.Count];
			rules.CopyTo(accessRules, 0);
			// Rights are compared by exact equality, and the identity is not checked. A Deny that
			// combines Write with other rights does not match, and neither do the single-rule
			// Filter, Workspace or CollaborationSpace locks.
			if (accessRules.Any(r =>
				r.AccessControlType == AccessControlType.Deny &&
				r.FileSystemRights == FileSystemRights.Write))
			{
				if (accessRules.Any(r =>
					r.AccessControlType == AccessControlType.Deny &&
					r.FileSystemRights == (FileSystemRights.DeleteSubdirectoriesAndFiles | FileSystemRights.Delete)))
				{
					return true;
				}
			}
			return false;
		}
	}
}
