/*
 * Grants a right to a target from the command line, optionally adding the predefined service
 * administrators group first. Arguments are an optional leading flag, then the target, then the
 * right name.
 */
using System;
using System.Linq;
using System.Security.Principal;
using ZentaNor.LDService.Common.Security;
using ZentaNor.LDService.Common.Security.LocalSecurityAuthority;

namespace ZentaNor.valsaLia.AddPrivilege {
	public static class Program {
		public const string AddPredefinedServiceAdministratorsGroupArgument = "--addPredefinedServiceAdministratorsGroup";

		internal static void Main( string[] args ) {
			// With no arguments the tool exits before the administrator check.
			if ( !args.Any() ) {
				return;
			}
			if ( !new WindowsPrincipal( WindowsIdentity.GetCurrent() ).IsInRole( WindowsBuiltInRole.Administrator ) ) {
				throw new NotSupportedException( "Administrator role is expected." );
			}
			if ( args.Length > 3 ) {
				throw new ArgumentException( "Wrong argument count." );
			}
			var argsList = args.ToList();
			// The flag counts only in first position; removing it leaves the target and right at
			// positions 0 and 1 either way.
			if ( argsList.First() == AddPredefinedServiceAdministratorsGroupArgument ) {
				PredefinedGroupNames.AddServiceAdministratorsGroup();
				argsList.RemoveAt( 0 );
			}
			// The flag alone is valid: the group is added and nothing is granted.
			if ( !argsList.Any() ) {
				return;
			}
			if ( argsList.Count != 2 ) {
				throw new ArgumentException( "Wrong argument count." );
			}
			Rights rights;
			if ( !Enum.TryParse( argsList.Last(), out rights ) ) {
				throw new ArgumentException( "Wrong privilege name." );
			}
			// The wrapper is disposed once the single grant finishes.
			using ( var lsa = new LsaWrapper() ) {
				lsa.AddPrivilege( argsList.First(), rights );
			}
		}
	}
}
