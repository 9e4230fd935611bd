namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums
{
    public enum DocumentLocationType
    {
        Folder,
        Workspace,
        ShareSpace,
        CollaborationSpace,

        // A collaboration space as the cabinet changes name it (the "ndcs" extension).
        Case = CollaborationSpace
    }
}
