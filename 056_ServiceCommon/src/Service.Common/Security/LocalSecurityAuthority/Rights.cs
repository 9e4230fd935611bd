namespace ZentaNor.LDService.Common.Security.LocalSecurityAuthority
{
    /// <summary>
    /// Account rights and privileges that can be granted through the Local Security Authority, by their Windows names.
    /// </summary>
    public enum Rights
    {
        SeServiceLogonRight,
        SeBatchLogonRight,
        SeInteractiveLogonRight,
        SeNetworkLogonRight,
        SeRemoteInteractiveLogonRight,
        SeAssignPrimaryTokenPrivilege,
        SeAuditPrivilege,
        SeBackupPrivilege,
        SeChangeNotifyPrivilege,
        SeCreateGlobalPrivilege,
        SeImpersonatePrivilege,
        SeIncreaseQuotaPrivilege,
        SeRestorePrivilege,
        SeSecurityPrivilege,
        SeTcbPrivilege
    }
}
